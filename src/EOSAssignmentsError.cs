using Newtonsoft.Json;

/// <summary>
/// Why one experiment assignment failed, e.g. "PLATFORM_NOT_FOUND".
/// </summary>
public class EOSAssignmentsError
{
    [JsonProperty(PropertyName = "code")]
    public string Code;
}
