using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    /// <summary>
    /// Snapshot of a player's moderation state; the state text must match the exact upper-case
    /// values below.
    /// </summary>
    public struct UserStateData
    {
        /// <summary>
        /// Can discover the server entity that responsible to this state
        /// </summary>
        [JsonProperty]
        internal readonly string incidentTag;

        /// <summary>
        /// If the user display state is in informed state or not
        /// </summary>
        [JsonProperty]
        internal readonly bool isInformed;

        /// <summary>
        /// Important to understand expired information (Optional)
        /// </summary>
        [JsonProperty]
        public readonly long? expireTimestamp;

        /// <summary>
        /// Parameter for personal information (Optional)
        /// </summary>
        [JsonProperty]
        internal readonly string reasonId;

        /// <summary>
        /// CLEAR | WARNED | BANNED | BANNED_PERMANENTLY
        /// </summary>
        [JsonProperty]
        internal readonly string state;

        /// <summary>
        /// Json.NET matches JSON names to these parameters by name, so renaming a parameter stops
        /// that field from loading.
        /// </summary>
        [JsonConstructor]
        internal UserStateData(string incidentTag, long? expireTimestamp, string state, string reasonId, bool isInformed)
        {
            this.incidentTag    = incidentTag;
            this.isInformed     = isInformed;
            this.expireTimestamp    = expireTimestamp;
            this.state          = state;
            this.reasonId       = reasonId;
        }

        /// <summary>
        /// Builds a state with nothing else known: not informed, with no incident, expiry or
        /// reason.
        /// </summary>
        internal UserStateData(string state)
        {
            this.incidentTag    = null;
            this.isInformed     = false;
            this.expireTimestamp    = null;
            this.reasonId       = null;
            this.state          = state;
        }

        #region Getter
        
        /// <summary>
        /// Return the <b>state</b> parameter.
        /// </summary>
        /// <returns>true if equal to <code>CLEAR</code>>.</returns>
        public bool IsClear()
        {
            // An exact, case-sensitive comparison, so a null or unknown state matches none of
            // these checks.
            return state == "CLEAR";
        }
        
        /// <summary>
        /// Return the <b>state</b> parameter.
        /// </summary>
        /// <returns>true if equal to <code>WARNED</code>>.</returns>
        public bool IsWarned()
        {
            return state == "WARNED";
        }
        
        /// <summary>
        /// Return the <b>state</b> parameter.
        /// </summary>
        /// <returns>true if equal to <code>BANNED</code>>.</returns>
        public bool IsBanned()
        {
            return state == "BANNED";
        }
        
        /// <summary>
        /// Return the <b>state</b> parameter.
        /// </summary>
        /// <returns>true if equal to <code>BANNED_PERMANENTLY</code>>.</returns>
        public bool IsBannedPermanently()
        {
            return state == "BANNED_PERMANENTLY";
        }

        /// <summary>
        /// Return the <b>isInformed</b> parameter.
        /// </summary>
        /// <returns>true if informed.</returns>
        public bool IsInformed()
        {
            return isInformed;
        }

        #endregion
    }
}
