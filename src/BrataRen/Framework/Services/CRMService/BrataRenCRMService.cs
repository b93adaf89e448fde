using System;
using System.Collections.Generic;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// The CRM service: redeems promo codes through the redeem-code impls that the CRM context holds
    /// by product type, and on start redeems the gifts that the server holds for the player through
    /// the context's gift impl. The context must pass CRMServiceContextDef's checks, or every code
    /// fails and no gift is asked for. The context's use_mock flag puts the mock adapter in place of
    /// the server.
    /// </summary>
    public class BrataRenCRMService : AbstractService, ICRMService
    {
        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        private ICRMServiceAPIAdapter adapter;
        private Dictionary<string, ICRMServiceRedeemCodeImpl> redeemCodeImpls;
        private ICRMServiceRedeemGiftImpl redeemGiftImpl;
        private bool isContextValid;

        public BrataRenCRMService() : base(null) { }

        public override void Awake()
        {
            CRMServiceContextDef contextDef = new CRMServiceContextDef();
            contextDef.Init();
            string reason;
            isContextValid = contextDef.Validate(out reason);
            if (!isContextValid)
            {
                logWriter.Critical("CRM service is disabled: " + reason);
                return;
            }
            Context.Context context = Context.Context.GetInstance();
            redeemCodeImpls = (Dictionary<string, ICRMServiceRedeemCodeImpl>)context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL);
            redeemGiftImpl = context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_GIFT_IMPL) as ICRMServiceRedeemGiftImpl;
            adapter = true.Equals(context.GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_USE_MOCK)) ? (ICRMServiceAPIAdapter)new MockCRMServiceAPIAdapter() : new BrataRenCRMServiceAPIAdapter();
        }

        public override void Start()
        {
            redeemGifts();
        }

        /// <summary>
        /// Succeeds only when the server grants the code and the impl of its product completes it.
        /// </summary>
        public void RedeemPromoCode(string i_code, Action i_successCallback, Action i_errorCallback)
        {
            RedeemCodeRESTRequest request = fillRequest(new RedeemCodeRESTRequest { Code = i_code });
            if (!isContextValid || !request.Validate())
            {
                i_errorCallback();
                return;
            }
            adapter.RedeemCode(request, (i_response, i_rawResponse) =>
            {
                ICRMServiceRedeemCodeImpl impl;
                if (i_response.Validate() && redeemCodeImpls.TryGetValue(i_response.RedeemedCode.Product, out impl) && impl.CompleteRedeem(i_response.RedeemedCode))
                {
                    i_successCallback();
                }
                else
                {
                    i_errorCallback();
                }
            }, (i_errorResponse, i_rawResponse) => i_errorCallback());
        }

        private void redeemGifts()
        {
            if (!isContextValid || redeemGiftImpl == null)
            {
                return;
            }
            adapter.RedeemGift(fillRequest(new RedeemGiftRESTRequest()), (i_response, i_rawResponse) =>
            {
                if (i_response.Validate())
                {
                    redeemGiftImpl.CompleteRedeem(i_response.Gifts);
                }
            }, (i_errorResponse, i_rawResponse) => logWriter.Info("Gifts couldn't be redeemed: " + i_errorResponse.ErrorMessage));
        }

        private T fillRequest<T>(T i_request) where T : GGRESTBaseRequest
        {
            i_request.AppID = GGApp.AppID;
            i_request.AppVersion = GGApp.AppVersion;
            i_request.Header = null;
            i_request.Platform = GGApp.PlatformStr;
            i_request.SDKVersion = CRMServiceConsts.SDK_VERSION;
            i_request.UserID = userService.GetUserID();
            return i_request;
        }
    }
}
