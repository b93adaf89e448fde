/*
 * Response to a gift redemption that holds the list of gifts. Its validation string joins the
 * timestamp, the gift count and i_sharedS.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemGiftRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "gifts")]
        public List<RedeemGiftData> Gifts;

        public RedeemGiftRESTResponse() { }

        public override string CreateValidationString(string i_sharedS)
        {
            if (Gifts != null)
            {
                var validationString = new StringBuilder();
                validationString.Append(ResponseTimestamp).Append(GGConsts.CHAR_DASH).Append(Gifts.Count).Append(GGConsts.CHAR_DASH).Append(i_sharedS);
                return validationString.ToString();
            }
            // When Gifts is null this returns null, unlike the other responses, which count a
            // missing collection as 0.
            return null;
        }
    }
}
