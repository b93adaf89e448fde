/*
 * Declares a request type for redeeming a gift that adds no fields or checks to GGBaseAPIRequest.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemGiftAPIRequest : GGBaseAPIRequest
    {
        //========================================
        //  Methods
        //========================================
        public RedeemGiftAPIRequest() { }
    }
}
