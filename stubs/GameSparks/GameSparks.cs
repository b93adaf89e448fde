// Stand-in for the GameSparks backend SDK: only the members the game calls. Not the SDK: each request
// is posted as JSON to the backend server that GS.Url points at (the game sets it from its settings),
// and its answer comes back on the engine's main thread. A server that can't be reached answers
// with an error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public static class GS
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static string url;

        /// <summary>The server's base address; setting it starts a new, unauthenticated session.</summary>
        public static string Url { get { return url; } set { url = value; PlayerId = null; } }

        /// <summary>The player the server gave the last successful authentication.</summary>
        public static string PlayerId { get; internal set; }

        public static bool Authenticated { get { return PlayerId != null; } }

        internal static async void Send(JObject request, Action<JObject> onAnswer)
        {
            JObject answer;
            try
            {
                request["playerId"] = PlayerId;
                var content = new StringContent(request.ToString(Formatting.None), Encoding.UTF8, "application/json");
                using (var response = await client.PostAsync(url + "/gs", content))
                    answer = JObject.Parse(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                answer = new JObject { ["error"] = new JObject { ["error"] = "timeout", ["message"] = e.GetBaseException().Message } };
            }
            onAnswer(answer);
        }
    }

    /// <summary>A JSON object of a request or response.</summary>
    public class GSData
    {
        readonly JObject json;

        public GSData(JObject json) { this.json = json ?? new JObject(); }

        public IDictionary<string, object> BaseData { get { return json.ToObject<Dictionary<string, object>>(); } }

        public string JSON { get { return json.ToString(Formatting.None); } }

        public bool ContainsKey(string key) { return json.ContainsKey(key); }

        public string GetString(string key) { return (string)json[key]; }

        public bool? GetBoolean(string key) { return (bool?)json[key]; }

        public long? GetLong(string key) { return (long?)json[key]; }

        public int? GetInt(string key) { return (int?)json[key]; }

        public List<GSData> GetGSDataList(string key) { return json[key] is JArray list ? list.OfType<JObject>().Select(o => new GSData(o)).ToList() : null; }

        public GSData GetGSData(string key) { return json[key] is JObject o ? new GSData(o) : null; }
    }

    public static class GSJson
    {
        public static string To(object value) { return JsonConvert.SerializeObject(value); }
    }

    /// <summary>A request sent as one JSON object; its answer is read into TResponse.</summary>
    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse, new()
    {
        protected readonly JObject request = new JObject();

        protected GSTypedRequest(string type) { request["@class"] = "." + type; }

        public void Send(Action<TResponse> callback)
        {
            GS.Send(request, answer =>
            {
                var response = new TResponse { answer = answer };
                response.OnAnswer();
                callback?.Invoke(response);
            });
        }
    }

    public abstract class GSTypedResponse
    {
        internal JObject answer;

        public bool HasErrors { get { return answer["error"] != null; } }

        public GSData Errors { get { return HasErrors ? new GSData(answer["error"] as JObject) : null; } }

        public GSData ScriptData { get { return answer["scriptData"] is JObject o ? new GSData(o) : null; } }

        public string JSONString { get { return answer.ToString(Formatting.None); } }

        internal virtual void OnAnswer() { }
    }
}

namespace GameSparks.Api.Responses
{
    using GameSparks.Core;

    public class LogEventResponse : GSTypedResponse { }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId { get { return (string)answer["userId"]; } }

        public string DisplayName { get { return (string)answer["displayName"]; } }

        internal override void OnAnswer()
        {
            if (!HasErrors) GS.PlayerId = UserId;
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api.Responses;
    using GameSparks.Core;

    /// <summary>Runs the server's script for the event key with the given attributes.</summary>
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") { }

        public LogEventRequest SetEventKey(string eventKey) { request["eventKey"] = eventKey; return this; }

        public LogEventRequest SetEventAttribute(string name, string value) { request[name] = value; return this; }

        public LogEventRequest SetEventAttribute(string name, long value) { request[name] = value; return this; }
    }

    /// <summary>Signs the device in: the server answers with the player that the device id belongs to.</summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest") { }

        public DeviceAuthenticationRequest SetDeviceId(string deviceId) { request["deviceId"] = deviceId; return this; }
    }

    /// <summary>
    /// Signs in with the Facebook user of the access token: the server answers with the player that
    /// the Facebook user belongs to, as the options ask (switch to it, or link it to this player).
    /// </summary>
    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest") { }

        public FacebookConnectRequest SetAccessToken(string accessToken) { request["accessToken"] = accessToken; return this; }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value) { request["doNotLinkToCurrentPlayer"] = value; return this; }

        public FacebookConnectRequest SetErrorOnSwitch(bool value) { request["errorOnSwitch"] = value; return this; }

        public FacebookConnectRequest SetSwitchIfPossible(bool value) { request["switchIfPossible"] = value; return this; }

        public FacebookConnectRequest SetSyncDisplayName(bool value) { request["syncDisplayName"] = value; return this; }
    }
}
