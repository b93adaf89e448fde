/*
 * Request body for a ZID lookup that sends a network number and a list of user IDs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.ID
{
    public class ZIDRequestData
    {
        [JsonProperty(PropertyName = "fromNetwork")]
        public int FromNetwork;

        [JsonProperty(PropertyName = "uids")]
        public List<string> UserIds;
    }
}
