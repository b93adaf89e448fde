/*
 * Declares the calls the CRM service makes to its server. Each call takes a typed REST request, a
 * success handler type from CRMServiceConsts, and the error handler type from GGRESTConsts, which
 * all four calls share.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.CRMService.UserSegmentation;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// The CRM server's four calls; exactly one of the two handlers runs for each.
    /// </summary>
    public interface ICRMServiceAPIAdapter
    {
        /// <summary>
        /// The redeem calls take the Internal success handler types, while the two user-data calls
        /// below take handler types without that prefix.
        /// </summary>
        void RedeemCode(RedeemCodeRESTRequest i_request, CRMServiceConsts.InternalRedeemCodeAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);

        void RedeemGift(RedeemGiftRESTRequest i_request, CRMServiceConsts.InternalRedeemGiftAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);

        void FetchUserSegments(FetchUserSegmentsRESTRequest i_request, CRMServiceConsts.FetchUserSegmentsAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);

        void GetUserAttributes(GetUserAttributesRESTRequest i_request, CRMServiceConsts.GetUserAttributesSuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);
    }
}
