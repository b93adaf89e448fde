/*
 * Request carrying a single incidentTag value. Validate requires the base checks to pass and
 * IncidentTag to be non-null and non-empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    internal class UserInformedRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        #region Constructors

        public UserInformedRequest() { }

        #endregion

        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(IncidentTag);
        }
    }
}
