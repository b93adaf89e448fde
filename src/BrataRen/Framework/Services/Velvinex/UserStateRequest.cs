/*
 * Request for the user's state that adds only a language field, under the JSON key language, to
 * the base request and keeps the base Validate unchanged.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    internal class UserStateRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        #region Constructors

        public UserStateRequest() { }

        #endregion
    }
}
