/*
 * Stands in for the CRM API adapter. Each of the four calls answers at once through its success
 * handler with a default-constructed response and an empty raw string. The request is never read,
 * and the error handler is never invoked. Callbacks run synchronously before the method returns,
 * so callers see success for any input.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.CRMService.UserSegmentation;

namespace BrataRen.Framework.Services.CRMService
{
    internal class MockCRMServiceAPIAdapter : ICRMServiceAPIAdapter
    {
        public MockCRMServiceAPIAdapter()
        {
        }

        public void RedeemCode(BrataRen.Framework.Services.CRMService.RedeemCodeRESTRequest i_request, CRMServiceConsts.InternalRedeemCodeAPISuccessHandler i_successResponseHandler, BrataRen.Framework.Core.GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // Its RedeemedCode field stays null, so RedeemCodeRESTResponse.Validate on this object
            // returns false.
            i_successResponseHandler.Invoke(new BrataRen.Framework.Services.CRMService.RedeemCodeRESTResponse(), string.Empty);
        }

        public void RedeemGift(BrataRen.Framework.Services.CRMService.RedeemGiftRESTRequest i_request, CRMServiceConsts.InternalRedeemGiftAPISuccessHandler i_successResponseHandler, BrataRen.Framework.Core.GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // Its Gifts list stays null, so its CreateValidationString returns null.
            i_successResponseHandler.Invoke(new BrataRen.Framework.Services.CRMService.RedeemGiftRESTResponse(), string.Empty);
        }

        public void FetchUserSegments(BrataRen.Framework.Services.CRMService.UserSegmentation.FetchUserSegmentsRESTRequest i_request, 
                                      CRMServiceConsts.FetchUserSegmentsAPISuccessHandler i_successResponseHandler, BrataRen.Framework.Core.GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // UserSegments stays null, so if Validate passes, CRMUserSegmentationService caches an
            // empty list.
            i_successResponseHandler.Invoke(new BrataRen.Framework.Services.CRMService.UserSegmentation.FetchUserSegmentsRESTResponse(), string.Empty);
        }

        public void GetUserAttributes(GetUserAttributesRESTRequest i_request, CRMServiceConsts.GetUserAttributesSuccessHandler i_successResponseHandler, BrataRen.Framework.Core.GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // Data stays null, so its validation string uses a count of 0.
            i_successResponseHandler.Invoke(new BrataRen.Framework.Services.CRMService.GetUserAttributesRESTResponse(), string.Empty);   
        }
    }
}
