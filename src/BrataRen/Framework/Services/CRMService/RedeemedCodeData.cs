using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// What a redeemed code grants: an amount of a product, for an app and platform.
    /// </summary>
    public class RedeemedCodeData
    {
        [JsonProperty(PropertyName = "code")]
        public string Code;

        [JsonProperty(PropertyName = "product")]
        public string Product;

        [JsonProperty(PropertyName = "amount")]
        public int Amount;

        [JsonProperty(PropertyName = "appId")]
        public string AppID;

        [JsonProperty(PropertyName = "platform")]
        public string Platform;

        public bool Validate()
        {
            return !string.IsNullOrEmpty(Code) && !string.IsNullOrEmpty(Product);
        }
    }

    /// <summary>
    /// One gift the server holds for the player, with its status (WAITING until redeemed).
    /// </summary>
    public class RedeemGiftData
    {
        [JsonProperty(PropertyName = "id")]
        public string ID;

        [JsonProperty(PropertyName = "product")]
        public string Product;

        [JsonProperty(PropertyName = "amount")]
        public int Amount;

        [JsonProperty(PropertyName = "status")]
        public string Status;
    }
}
