/*
 * Response to a user-attributes call that holds the returned data map and builds the string
 * checked against i_sharedS.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class GetUserAttributesRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "data")]
        public Dictionary<string, object> Data;

        public GetUserAttributesRESTResponse() { }

        public override string CreateValidationString(string i_sharedS)
        {
            var validationString = new StringBuilder();
            // The string is the timestamp, the entry count and i_sharedS, joined by CHAR_DASH. A
            // null map counts as 0, so T with 3 entries gives "T", "3" and i_sharedS in that
            // order.
            validationString.Append(ResponseTimestamp).Append(GGConsts.CHAR_DASH).Append(Data != null ? Data.Count : 0).Append(GGConsts.CHAR_DASH).Append(i_sharedS);
            return validationString.ToString();
        }
    }
}
