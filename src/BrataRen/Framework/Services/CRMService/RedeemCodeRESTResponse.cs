/*
 * Response to a code redemption that holds the redeemed code's details. Validate requires a
 * non-null RedeemedCode that itself validates. CreateValidationString joins the timestamp, five
 * code fields and i_sharedS in a fixed order.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemCodeRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "code")]
        public RedeemedCodeData RedeemedCode;

        public RedeemCodeRESTResponse() { }

        public override bool Validate()
        {
            return (base.Validate() && RedeemedCode != null && RedeemedCode.Validate());
        }

        public override string CreateValidationString(string i_sharedS)
        {
            var validationString = new StringBuilder();
            // The field order defines the string, so reordering these appends changes every
            // result. RedeemedCode must be non-null here, so run Validate first.
            validationString.Append(ResponseTimestamp)
                            .Append(GGConsts.CHAR_DASH).Append(RedeemedCode.Amount)
                            .Append(GGConsts.CHAR_DASH).Append(RedeemedCode.AppID)
                            .Append(GGConsts.CHAR_DASH).Append(RedeemedCode.Platform)
                            .Append(GGConsts.CHAR_DASH).Append(RedeemedCode.Product)
                            .Append(GGConsts.CHAR_DASH).Append(RedeemedCode.Code)
                            .Append(GGConsts.CHAR_DASH).Append(i_sharedS);
            return validationString.ToString();
        }
    }
}
