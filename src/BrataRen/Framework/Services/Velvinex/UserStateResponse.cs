/*
 * Parsed reply to the state query, where State is the only required field and expiry, reason id,
 * incident tag and informed flag are optional. IsInformed is a plain bool, so it reads false when
 * isInformed is absent, while ExpireTimeStamp stays null.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    internal class UserStateResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "state")]
        public string State;

        // This field validation is optional
        [JsonProperty(PropertyName = "expireTimestamp")]
        public long? ExpireTimeStamp;

        // This field validation is optional
        [JsonProperty(PropertyName = "reasonId")]
        public string ReasonId;

        // This field validation is optional
        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        // This field validation is optional
        [JsonProperty(PropertyName = "isInformed")]
        public bool IsInformed;

        #region Constructors

        public UserStateResponse() : base() { }

        #endregion

        public override string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }

        /// <summary>
        /// For example, the mock body with state BANNED gives a non-empty State. A body without
        /// state leaves State null, and this check then returns false whatever base.Validate
        /// returns.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(State);
        }
    }
}
