using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Base of the game's API response bodies: the server's time in epoch milliseconds, its
    /// header and the status.
    /// </summary>
    public class GGBaseAPIResponse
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
