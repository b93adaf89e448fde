using Newtonsoft.Json;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Base of the REST request bodies: which app, version, platform, SDK and user is asking.
    /// </summary>
    public class GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "appId")]
        public string AppID;

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion;

        [JsonProperty(PropertyName = "header")]
        public string Header;

        [JsonProperty(PropertyName = "platform")]
        public string Platform;

        [JsonProperty(PropertyName = "sdkVersion")]
        public string SDKVersion;

        [JsonProperty(PropertyName = "userId")]
        public string UserID;

        /// <summary>
        /// The header is not checked; every other field must be set.
        /// </summary>
        public virtual bool Validate()
        {
            return !string.IsNullOrEmpty(this.AppID) && !string.IsNullOrEmpty(this.AppVersion) &&
                   !string.IsNullOrEmpty(this.Platform) && !string.IsNullOrEmpty(this.SDKVersion) &&
                   !string.IsNullOrEmpty(this.UserID);
        }
    }

    /// <summary>
    /// Base of the REST response bodies: the server's time in epoch milliseconds, its header and
    /// the status.
    /// </summary>
    public class GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "responseTimestamp")]
        public long ResponseTimestamp;

        [JsonProperty(PropertyName = "header")]
        public string Header;

        [JsonProperty(PropertyName = "status")]
        public string Status;

        /// <summary>
        /// The text a response's fields add for checking its header; none here.
        /// </summary>
        public virtual string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }

        /// <summary>
        /// A response must carry its timestamp and a status.
        /// </summary>
        public virtual bool Validate()
        {
            return this.ResponseTimestamp > 0 && !string.IsNullOrEmpty(this.Status);
        }
    }
}
