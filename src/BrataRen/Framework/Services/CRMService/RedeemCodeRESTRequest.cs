/*
 * Request carrying a code to redeem as JSON "value". It is valid only when the base checks pass
 * and the code is non-empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemCodeRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "value")]
        public string Code;

        public RedeemCodeRESTRequest() { }

        public override bool Validate()
        {
            return (base.Validate() && !string.IsNullOrEmpty(Code));
        }
    }
}
