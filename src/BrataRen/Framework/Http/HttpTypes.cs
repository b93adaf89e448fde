using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Http
{
    public enum HttpError
    {
        None,
        Client,
        Timeout
    }

    /// <summary>
    /// Answer to one HTTP call: the response text, the error kind, the raw bytes, the error payload
    /// (null on success) and the response headers when they were asked for.
    /// </summary>
    public delegate void HttpResponseHandler(string i_responseText, HttpError i_httpError, byte[] i_bytes, string i_errorPayload, Dictionary<string, string> i_headers);

    public interface IHttpAdapter
    {
    }

    /// <summary>
    /// The error body that the game's REST servers send.
    /// </summary>
    public class GGErrorAPIResponse
    {
        [JsonProperty("header")]
        public string Header { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }
}
