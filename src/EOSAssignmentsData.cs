/*
 * One EOS assignment entry read from JSON: an experiment, its variant, its variables, an event
 * payload string and a per-entry error.
 */
using Newtonsoft.Json;


public class EOSAssignmentsData
{
    [JsonProperty(PropertyName = "experiment")]
    public string Experiment;

    [JsonProperty(PropertyName = "variant")]
    public string Variant;

    [JsonProperty(PropertyName = "variables")]
    public EOSAssignmentsVariables Variables;

    [JsonProperty(PropertyName = "eventPayload")]
    public string PayLoad;

    /// <summary>
    /// Set per entry, so one response can mix successful and failed assignments.
    /// </summary>
    [JsonProperty(PropertyName = "error")]
    public EOSAssignmentsError Error;

    public EOSAssignmentsData() { }
}
