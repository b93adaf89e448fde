/*
 * Turns failed HTTP answers into GGErrorAPIResponse objects and builds the multi-line log text
 * written before and after a service call. ParseErrorResponse reads the JSON error payload, and
 * any case it cannot read falls back to CreateGenericResponseParseError, so a call that the HTTP
 * layer reports as failed always yields an error object.
 */
using BrataRen.Framework.Http;
using Newtonsoft.Json;
using System;
using System.Text;

namespace BrataRen.Framework.Core
{
    public static class GGApiUtils
    {
        //========================================
        //  Methods
        //========================================

        public static void FixRequestPlatform(GGBaseAPIRequest i_request)
        {
        }

        /// <summary>
        /// Returns null when i_httpError is None, so callers must read a null result as no error.
        /// Otherwise the payload is deserialized as GGErrorAPIResponse. An empty payload, a payload
        /// that deserializes to null (such as the JSON text null) or one that throws all give the
        /// generic error carrying i_responseText.
        /// </summary>
        public static GGErrorAPIResponse ParseErrorResponse(string i_responseText, HttpError i_httpError, string i_errorPayload)
        {
            GGErrorAPIResponse errorResponse = null;
            try
            {
                if (i_httpError != HttpError.None)
                {
                    if (!string.IsNullOrEmpty(i_errorPayload))
                    {
                        errorResponse = (GGErrorAPIResponse)JsonConvert.DeserializeObject(i_errorPayload, typeof(GGErrorAPIResponse));

                        if (errorResponse == null)
                        {
                            errorResponse = CreateGenericResponseParseError(i_responseText);
                        }
                    }
                    else
                    {
                        errorResponse = CreateGenericResponseParseError(i_responseText);
                    }
                }
            }
            catch (Exception)
            {
                errorResponse = CreateGenericResponseParseError(i_responseText);
            }
            return errorResponse;
        }

        /// <summary>
        /// Status is always "error" and ErrorCode is GENERIC_EXCEPTION. The raw response text
        /// becomes the message, and a null or empty text gives the fixed "Cannot parse error
        /// response" message.
        /// </summary>
        public static GGErrorAPIResponse CreateGenericResponseParseError(string i_responseText)
        {
            return new GGErrorAPIResponse()
            {
                Header = null,
                Status = "error",
                ErrorCode = GGCoreErrors.GENERIC_EXCEPTION,
                ErrorMessage = !string.IsNullOrEmpty(i_responseText) ? i_responseText : "Cannot parse error response"
            };
        }

        /// <summary>
        /// Null arguments append nothing. For example, service EOS, method POST and endpoint
        /// get-assignments start the text with Calling EOS service &lt;POST&gt; "get-assignments",
        /// followed by one tab-indented line each for the URL, the request data and the SDK
        /// version.
        /// </summary>
        public static string CreateCallLogString(string i_serviceName, string i_httpMethod, string i_apiEndpoint, string i_endpointURL, string i_requestData, string i_sdkVersion)
        {
            StringBuilder callLogBuilder = new StringBuilder();
            callLogBuilder.Append("Calling ");
            callLogBuilder.Append(i_serviceName);
            callLogBuilder.Append(" service <");
            callLogBuilder.Append(i_httpMethod);
            callLogBuilder.Append("> \"");
            callLogBuilder.Append(i_apiEndpoint);
            callLogBuilder.Append("\" ");
            callLogBuilder.Append("\n\t--EndpointURL: ");
            callLogBuilder.Append(i_endpointURL);
            callLogBuilder.Append("\n\t--RequestData: ");
            callLogBuilder.Append(i_requestData);
            callLogBuilder.Append("\n\t--SDKVersion: ");
            callLogBuilder.Append(i_sdkVersion);

            return callLogBuilder.ToString();
        }

        /// <summary>
        /// Same layout as the call log but without the HTTP method. The HttpError value is appended
        /// through its enum name, so a success prints None.
        /// </summary>
        public static string CreateResponseLogString(string i_serviceName, string i_apiEndpoint, string i_endpointURL, string i_responseData, HttpError i_httpError, string i_errorPayload)
        {
            StringBuilder responseLogBuilder = new StringBuilder();
            responseLogBuilder.Append("Response to ");
            responseLogBuilder.Append(i_serviceName);
            responseLogBuilder.Append(" service \"");
            responseLogBuilder.Append(i_apiEndpoint);
            responseLogBuilder.Append("\" ");
            responseLogBuilder.Append("\n\t--EndpointURL: ");
            responseLogBuilder.Append(i_endpointURL);
            responseLogBuilder.Append("\n\t--ResponseData: ");
            responseLogBuilder.Append(i_responseData);
            responseLogBuilder.Append("\n\t--HTTPError: ");
            responseLogBuilder.Append(i_httpError);
            responseLogBuilder.Append("\n\t--ErrorPayload: ");
            responseLogBuilder.Append(i_errorPayload);    

            return responseLogBuilder.ToString();
        }
    }
}
