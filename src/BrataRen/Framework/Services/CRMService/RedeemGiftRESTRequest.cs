/*
 * Request for redeeming gifts that adds nothing to the base request's fields.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemGiftRESTRequest : GGRESTBaseRequest
    {
        public RedeemGiftRESTRequest() { }
    }
}
