/*
 * Request for user attributes that carries a free-form map, serialized under the JSON key
 * "payload".
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService
{
    public class GetUserAttributesRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "payload")]
        public Dictionary<string, object> Payload;
    }
}
