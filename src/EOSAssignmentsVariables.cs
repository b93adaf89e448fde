using Newtonsoft.Json;

/// <summary>
/// The variables of one assignment: Data for an event experiment, the offer fields for an offer
/// experiment. Items is the offered items as a JSON string.
/// </summary>
public class EOSAssignmentsVariables
{
    [JsonProperty(PropertyName = "data")]
    public string Data;

    [JsonProperty(PropertyName = "id")]
    public string Id;

    [JsonProperty(PropertyName = "offerType")]
    public string OfferType;

    [JsonProperty(PropertyName = "bundleId")]
    public string BundleId;

    [JsonProperty(PropertyName = "name")]
    public string Name;

    [JsonProperty(PropertyName = "description")]
    public string Description;

    /// <summary>
    /// In seconds.
    /// </summary>
    [JsonProperty(PropertyName = "duration")]
    public double Duration;

    [JsonProperty(PropertyName = "price")]
    public int Price;

    [JsonProperty(PropertyName = "savings")]
    public float Savings;

    [JsonProperty(PropertyName = "items")]
    public string Items;

    [JsonProperty(PropertyName = "imageLink")]
    public string ImageLink;

    [JsonProperty(PropertyName = "currency")]
    public string Currency;

    [JsonProperty(PropertyName = "isOneTime")]
    public bool IsOneTime;
}
