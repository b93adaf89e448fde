/*
 * Request body for reporting a user, serialized with Json.NET under the keys reportedUserId,
 * reportingReasonId, reportingReason and language.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    internal class ReportUserRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "reportedUserId")]
        public string ReportedUserID;

        [JsonProperty(PropertyName = "reportingReasonId")]
        public string ReportingReasonID;

        [JsonProperty(PropertyName = "reportingReason")]
        public string ReportingReason;

        [JsonProperty(PropertyName = "language")]
        public string Language;

        #region Constructors

        public ReportUserRequest() { }

        #endregion

        /// <summary>
        /// Passes only when the base checks pass and both IDs are non-null and non-empty, while the
        /// free-text reason and language may be empty. The &amp;&amp; short-circuits, so a failing
        /// base check skips the field tests.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(ReportedUserID) &&
                   !string.IsNullOrEmpty(ReportingReasonID);
        }
    }
}
