/*
 * Response listing the user's segment names. Its validation string joins the timestamp, the
 * segment count and i_sharedS.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    public class FetchUserSegmentsRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "userSegments")]
        public List<string> UserSegments;

        public FetchUserSegmentsRESTResponse() { }

        public override string CreateValidationString(string i_sharedS)
        {
            var validationString = new StringBuilder();
            // A null list counts as 0, so the string stays defined when the segments field is
            // absent.
            validationString.Append(ResponseTimestamp).Append(GGConsts.CHAR_DASH).Append(UserSegments != null ? UserSegments.Count : 0).Append(GGConsts.CHAR_DASH).Append(i_sharedS);
            return validationString.ToString();
        }
    }
}
