/*
 * Base for EOS request bodies. The public fields with JsonProperty become the JSON keys appId,
 * environment, clientId, playerId and zid, while RequestKey and RequestTimestamp are marked
 * JsonIgnore and stay out of the body.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Request
{
    internal abstract class EosBaseRequest
    {
        //========================================
        //  Members
        //========================================

        [JsonProperty(PropertyName = "appId")]
        public string AppID;

        [JsonProperty(PropertyName = "environment")]
        public string Environment;

        [JsonProperty(PropertyName = "clientId")]
        public string ClientId;

        [JsonProperty(PropertyName = "playerId")]
        public string PlayerId;

        [JsonProperty(PropertyName = "zid")]
        public string WellezoId;

        [JsonIgnore]
        public string RequestKey;

        [JsonIgnore]
        public long RequestTimestamp;

        //========================================
        //  Methods
        //========================================

        protected EosBaseRequest() { }

        /// <summary>
        /// Only this constructor fills RequestKey with a new GUID and RequestTimestamp from
        /// TimeUtils.GetEpochTimestamp; the parameterless one leaves them null and zero.
        /// </summary>
        protected EosBaseRequest(string i_appID, string i_environment, string i_clientId, string i_playerID, string i_ZID)
        {
            AppID = i_appID;
            Environment = i_environment;
            ClientId = i_clientId;
            PlayerId = i_playerID;
            WellezoId = i_ZID;
            RequestKey = Guid.NewGuid().ToString();
            RequestTimestamp = TimeUtils.GetEpochTimestamp();
        }
    }
}
