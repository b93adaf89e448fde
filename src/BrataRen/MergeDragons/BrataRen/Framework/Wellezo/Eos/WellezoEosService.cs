/*
 * Calls the EOS get-assignments endpoint. GetAssignments overwrites the request's identity fields,
 * serializes it as UTF-8 JSON, attaches HMAC-signed headers and posts it through a Unity HTTP
 * adapter, then routes the answer to a success or an error handler. ZID is shared state read both
 * when the body is filled and when the token is signed, so it must be set before GetAssignments
 * runs. The endpoint address comes from the context data when present, else from the production
 * constant.
 */
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Core;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Wrappers;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Request;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using static BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.WellezoEosServiceConsts;


namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos
{
    public class WellezoEosService
    {
        //========================================
        //  Fields
        //========================================

        private readonly string AppId;
        private readonly string ClientId;

        private readonly IHttpAdapterWithHeader httpAdapter;
        private readonly LogWriter logger;

        /// <summary>
        /// Player identity used as both playerId and zid and inside the signed token. A null value
        /// serializes as null and signs as an empty segment.
        /// </summary>
        public string ZID { get; set; }

        //========================================
        //  Methods
        //========================================

        public WellezoEosService(string appId, string clientId, float i_timeoutValue = API.HTTP_TIMEOUT)
        {
            AppId = appId; 
            ClientId = clientId;

            ICoroutineController coroutineController = new CoroutineContollerImpl();
            httpAdapter = new HttpAdapterWithHeaderUnityImpl(coroutineController, i_timeoutValue);
            logger = GGLogger.GetLogWriter(typeof(WellezoEosService));
        }

        /// <summary>
        /// Each response is logged, then tryToParseResponse decides which handler runs. The success
        /// handler receives the parsed object and the raw text; the error handler receives the
        /// error object and the HTTP error payload. Response headers are not requested back, since
        /// the adapter is passed false.
        /// </summary>
        internal void GetAssignments(EosGetAssignmetsRequest i_request, InternalEOSGetAssignmentsSuccessHandler i_successHandler, InternalEOSGetAssignmentsErrorHandler i_errorHandler)
        {
            setRequestBase(i_request);
            string url = getGetAssignmentsURL();
            string requestBody = JsonConvert.SerializeObject(i_request);
            byte[] postBody = !string.IsNullOrEmpty(requestBody) ? Encoding.UTF8.GetBytes(requestBody) : null;
            Dictionary<string, string> headers = createHeaders();
            httpAdapter.Post(url, postBody, (string i_responseAsText, global::BrataRen.Framework.Http.HttpError i_error, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_responseHTTPHeader) =>
            {
                logger.Info(GGApiUtils.CreateResponseLogString("EOS", "get-assignments", url, i_responseAsText, i_error, i_errorPayload));
                EosErrorResponse errorResponse;
                EosGetAssignmentsResponse successRespose;
                if (tryToParseResponse<EosGetAssignmentsResponse>(i_responseAsText, i_error, i_errorPayload, out errorResponse, out successRespose))
                {
                    i_successHandler(successRespose, i_responseAsText);
                }
                else
                {
                    i_errorHandler(errorResponse, i_errorPayload);
                };
            }, false, headers);
        }

        /// <summary>
        /// Returns true only when there was no HTTP error and the body deserialized to a non-null
        /// TResponse, and then errorResponse is null. On an HTTP error, an empty payload gives
        /// GENERIC_EXCEPTION with RequestRejectReason.UNKNOWN, and a payload that throws while
        /// parsing gives GENERIC_EXCEPTION with the response text as message. Without an HTTP
        /// error, an empty, unparsable or null-valued body gives INVALID_JSON.
        /// </summary>
        private bool tryToParseResponse<TResponse>(
            string i_responseText, 
            HttpError i_httpError, 
            string i_errorPayload,
            out EosErrorResponse errorResponse,
            out TResponse successRespose) where TResponse : EosBaseResponse
        {
            bool success = false;
            successRespose = null;
            if (i_httpError != HttpError.None)
            {
                if (string.IsNullOrEmpty(i_errorPayload))
                {
                    errorResponse = new EosErrorResponse() { ErrorCode = GGCoreErrors.GENERIC_EXCEPTION, ErrorMessage = RequestRejectReason.UNKNOWN };
                }
                else
                {
                    try
                    {
                        errorResponse = JsonConvert.DeserializeObject<EosErrorResponse>(i_errorPayload);
                    }
                    catch (Exception)
                    {
                        errorResponse = new EosErrorResponse() { ErrorCode = GGCoreErrors.GENERIC_EXCEPTION, ErrorMessage = i_responseText };
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(i_responseText))
                {
                    errorResponse = new EosErrorResponse() { ErrorCode = GGCoreErrors.GENERIC_EXCEPTION, ErrorMessage = RequestRejectReason.INVALID_JSON };
                }
                else 
                {
                    try
                    {
                        successRespose = JsonConvert.DeserializeObject<TResponse>(i_responseText);
                    }
                    catch (Exception)
                    {
                        // A body that is not valid JSON is an invalid answer, as an empty one is.
                        successRespose = null;
                    }
                    if (successRespose == null)
                    {
                        errorResponse = new EosErrorResponse() { ErrorCode = GGCoreErrors.GENERIC_EXCEPTION, ErrorMessage = RequestRejectReason.INVALID_JSON };
                    }
                    else 
                    {
                        success = true;
                        errorResponse = null;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// The context's EOS address (ctx/eos, url) when set, else the production server.
        /// </summary>
        private string getAPIEndpoint()
        {
            // The context URL becomes a format string with {0} appended, so a URL containing a
            // brace would make string.Format throw. A context URL U yields U directly followed by
            // API.ASSIGMENT_METHODS.
            string url = global::BrataRen.Framework.Context.Context.GetInstance().GetData(CONTEXT_NAME, KEY__URL) as string;
            return url != null ? url + "{0}" : API.PRODUCTION_API_URL;
        }        

        private string getGetAssignmentsURL()
        {
            // The method path lands wherever the endpoint string has its {0} slot.
            return string.Format(getAPIEndpoint(), API.ASSIGMENT_METHODS);
        }

        /// <summary>
        /// PlayerId and WellezoId both take the ZID, and the environment is always production,
        /// whatever the caller set.
        /// </summary>
        private void setRequestBase(EosBaseRequest i_request)
        {
            i_request.AppID = AppId;
            i_request.ClientId = ClientId;
            i_request.WellezoId = ZID;
            i_request.PlayerId = ZID;
            i_request.Environment = "production";
        }

        private Dictionary<string,string> createHeaders()
        {
            // The timestamp is taken one day ahead of local time through the ToUnixTime extension,
            // and it is part of both the signed text and the token.
            long epoc_timestamp_in_milliseconds = ((DateTime.Now + new TimeSpan(24, 0, 0)).ToUnixTime());
            string secret = "YOUR_EOS_API_SECRET";
            string key = "YOUR_EOS_API_KEY";
            string key_secret = key + "|" + secret;
            // The signed text is gram|ZID|AppId|timestamp, and the HMAC key is the API key and
            // secret joined by a pipe.
            string input_to_hmac = "gram" + "|" + ZID + "|" + AppId + "|" + epoc_timestamp_in_milliseconds;
            byte[] b_key_secret = Encoding.UTF8.GetBytes(key_secret);
            byte[] b_input_to_hmac = Encoding.UTF8.GetBytes(input_to_hmac);
            byte[] result = ComputeHMACSHA256Hash(b_key_secret, b_input_to_hmac);
            string str_result = ToHexString(result);
            // ToHexString gives uppercase digits, which ToLower turns to lowercase, so a digest
            // byte 0xAB appears as ab. The 32-byte SHA-256 digest becomes 64 characters, is joined
            // by a pipe to the signed text, and the whole is Base64-encoded as the token that
            // follows the word token.
            string input_for_token = str_result.ToLower() + "|" + input_to_hmac;
            string result_for_auth_header = Base64Encode(input_for_token);
            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { "Authorization", "token " + result_for_auth_header },
                { "app-id", AppId },
                { "auth-type", "user" },
                { "content-type", "application/json" }
            };

            return headers;
        }

        /// <summary>
        /// UTF-8 bytes of the text in standard Base64 with padding.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// The HMACSHA256 instance is disposed once the single digest is computed.
        /// </summary>
        public static byte[] ComputeHMACSHA256Hash(byte[] key, byte[] data)
        {
            byte[] hashBytes;
            using (var hmac = new HMACSHA256(key))
                hashBytes = hmac.ComputeHash(data);
            return hashBytes;
        }

        /// <summary>
        /// Two uppercase hex digits per byte, in order: {0x0F, 0xA0} gives 0FA0, and an empty array
        /// gives an empty string.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            string hexString = string.Empty;
            for (int i = 0; i < bytes.Length; i++)
            {
                hexString += bytes[i].ToString("X2");
            }
            return hexString;
        }
    }
}
