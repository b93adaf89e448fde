using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Http;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.Framework.Wrappers;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// Client of the EOS server: posts an assignments request as JSON and hands the answer, with
    /// the caller's request id, to exactly one of the two handlers. The server URL comes from the
    /// context (CONTEXT_NAME / KEY__URL), else the production server.
    /// </summary>
    public class WellezoEOSAdapter
    {
        public const string CONTEXT_NAME = "ctx/eos";
        public const string KEY__URL = "url";
        private const string PRODUCTION_URL = "https://api.optimize.example/optimize/v3/";
        private const string ASSIGNMENTS_METHOD = "assignments";

        private readonly string appId;
        private readonly string clientId;
        private readonly IHttpAdapterWithHeader httpAdapter;

        public WellezoEOSAdapter(string i_appId, string i_clientId, float i_timeoutSeconds)
        {
            appId = i_appId;
            clientId = i_clientId;
            httpAdapter = new HttpAdapterWithHeaderUnityImpl(new CoroutineContollerImpl(), i_timeoutSeconds);
        }

        private string baseUrl
        {
            get
            {
                return global::BrataRen.Framework.Context.Context.GetInstance().GetData(CONTEXT_NAME, KEY__URL) as string ?? PRODUCTION_URL;
            }
        }

        /// <summary>
        /// The identity fields of the request are set here, with the zid as the player id.
        /// </summary>
        public void GetAssignments(string i_requestId, string i_zid, EOSGetAssignmetsRequest i_request,
            Action<string, EOSGetAssignmentsResponse, string> i_onSuccess,
            Action<string, EOSErrorResponse, string> i_onError)
        {
            i_request.AppID = appId;
            i_request.ClientId = clientId;
            i_request.Environment = "production";
            i_request.PlayerId = i_zid;
            i_request.WellezoId = i_zid;
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(i_request));
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "app-id", appId },
                { "content-type", "application/json" }
            };

            httpAdapter.Post(baseUrl + ASSIGNMENTS_METHOD, body, (i_text, i_error, i_bytes, i_errorPayload, i_headers) =>
            {
                if (i_error == HttpError.None)
                {
                    EOSGetAssignmentsResponse response = null;
                    try
                    {
                        response = JsonConvert.DeserializeObject<EOSGetAssignmentsResponse>(i_text ?? string.Empty);
                    }
                    catch (JsonException)
                    {
                    }
                    if (response != null)
                    {
                        i_onSuccess?.Invoke(i_requestId, response, i_text);
                        return;
                    }
                    i_onError?.Invoke(i_requestId, new EOSErrorResponse { ErrorCode = 10000, ErrorMessage = "INVALID_JSON" }, i_text);
                    return;
                }

                EOSErrorResponse errorResponse = null;
                try
                {
                    errorResponse = JsonConvert.DeserializeObject<EOSErrorResponse>(i_errorPayload ?? string.Empty);
                }
                catch (JsonException)
                {
                }
                i_onError?.Invoke(i_requestId, errorResponse ?? new EOSErrorResponse { ErrorCode = 10000, ErrorMessage = i_error.ToString() }, i_errorPayload);
            }, false, headers);
        }
    }
}
