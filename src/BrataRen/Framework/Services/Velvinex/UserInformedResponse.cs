/*
 * Parsed reply to the informed call, carrying the incident tag, the previous and new state, and an
 * optional expiry timestamp. ExpireTimeStamp is a long?, so a missing or null expireTimestamp
 * stays null instead of becoming 0. The validation string is string.Empty whatever shared value is
 * given.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    internal class UserInformedResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        // This field validation is optional
        [JsonProperty(PropertyName = "previousState")]
        public string PreviousState;

        [JsonProperty(PropertyName = "newState")]
        public string NewState;

        // This field validation is optional
        [JsonProperty(PropertyName = "expireTimestamp")]
        public long? ExpireTimeStamp;

        #region Constructors

        public UserInformedResponse() : base() { }

        #endregion

        public override string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }

        /// <summary>
        /// Only NewState is required here. IncidentTag and PreviousState may be null or empty and
        /// still pass, provided the base checks succeed.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(NewState);
        }
    }
}
