/*
 * Sends four CRM calls (code redeem, gift redeem, user segments and user attributes) through one
 * generic post helper; each call differs only in its endpoint and response type. For every call
 * the base URL is read fresh from the shared Context, the request is serialized with Json.NET, the
 * call and its response are logged, and the body is posted with a JSON content-type through the
 * header-aware HTTP adapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
using BrataRen.Framework.Wrappers;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Posts each request as JSON to the CRM server's endpoint. An HTTP success whose body parses
    /// goes to the success handler; anything else to the error handler, with the server's error
    /// body when it parses, else code 10000.
    /// </summary>
    internal class BrataRenCRMServiceAPIAdapter : ICRMServiceAPIAdapter
    {
        /// <summary>
        /// Built once per adapter with the CRM timeout of 15 seconds.
        /// </summary>
        private readonly IHttpAdapterWithHeader httpAdapter;
        private readonly LogWriter logger;

        public BrataRenCRMServiceAPIAdapter()
        {
            httpAdapter = new HttpAdapterWithHeaderUnityImpl(new CoroutineContollerImpl(), CRMServiceConsts.API.HTTP_TIMEOUT);
            logger = GGLogger.GetLogWriter(typeof(BrataRenCRMServiceAPIAdapter));
        }

        /// <summary>
        /// The context's URL when set, else the production server.
        /// </summary>
        private string baseUrl
        {
            get
            {
                // Read on every call, so a URL set in the context later still takes effect; a
                // missing or non-string value gives null from "as" and falls back to production.
                return global::BrataRen.Framework.Context.Context.GetInstance().GetData(CRMServiceConsts.CTX_CRM_SERVICE, CRMServiceConsts.CTX_CRM_SVC_KEY_URL) as string ?? CRMServiceConsts.API.PRODUCTION_URL;
            }
        }

        public void RedeemCode(RedeemCodeRESTRequest i_request, CRMServiceConsts.InternalRedeemCodeAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // The lambda only converts the typed success delegate to the Action<T, string> that
            // post expects.
            post<RedeemCodeRESTResponse>(CRMServiceConsts.API.REDEEM_CODE_ENDPOINT, i_request, (r, raw) => i_successResponseHandler(r, raw), i_errorResponseHandler);
        }

        public void RedeemGift(RedeemGiftRESTRequest i_request, CRMServiceConsts.InternalRedeemGiftAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            post<RedeemGiftRESTResponse>(CRMServiceConsts.API.REDEEM_GIFT_ENDPOINT, i_request, (r, raw) => i_successResponseHandler(r, raw), i_errorResponseHandler);
        }

        public void FetchUserSegments(FetchUserSegmentsRESTRequest i_request, CRMServiceConsts.FetchUserSegmentsAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            post<FetchUserSegmentsRESTResponse>(CRMServiceConsts.API.FETCH_USER_SEGMENTS_ENDPOINT, i_request, (r, raw) => i_successResponseHandler(r, raw), i_errorResponseHandler);
        }

        public void GetUserAttributes(GetUserAttributesRESTRequest i_request, CRMServiceConsts.GetUserAttributesSuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            post<GetUserAttributesRESTResponse>(CRMServiceConsts.API.GET_USER_ATTRIBUTES_ENDPOINT, i_request, (r, raw) => i_successResponseHandler(r, raw), i_errorResponseHandler);
        }

        private void post<T>(string i_endpoint, GGRESTBaseRequest i_request, Action<T, string> i_onSuccess, GGRESTConsts.InternalAPIErrorHandler i_onError) where T : GGRESTBaseResponse
        {
            // Plain concatenation: the endpoints start with "/", so the base URL must not end with
            // one, or the path gets "//".
            string url = baseUrl + i_endpoint;
            string body = JsonConvert.SerializeObject(i_request);
            logger.Info(GGApiUtils.CreateCallLogString("CRM", "POST", i_endpoint, url, body, CRMServiceConsts.SDK_VERSION));
            var headers = new Dictionary<string, string> { { "content-type", "application/json" } };
            httpAdapter.Post(url, Encoding.UTF8.GetBytes(body), (i_text, i_error, i_bytes, i_errorPayload, i_headers) =>
            {
                logger.Info(GGApiUtils.CreateResponseLogString("CRM", i_endpoint, url, i_text, i_error, i_errorPayload));
                // On any HTTP error the body is not parsed at all, so the call always takes the
                // error path.
                T response = i_error == HttpError.None ? parse<T>(i_text) : null;
                // A body that fails to parse, is empty, or is the JSON literal null all leave
                // response null and also take the error path.
                if (response != null)
                {
                    i_onSuccess(response, i_text);
                    return;
                }
                // A null or empty error payload, or one that doesn't parse, gives null here.
                GGRESTErrorResponse errorResponse = parse<GGRESTErrorResponse>(i_errorPayload);
                // Fallback message: "INVALID_JSON" when HTTP succeeded but the body didn't parse,
                // else the response text; the raw text passed along is the error payload, or the
                // response text when there is none.
                i_onError(errorResponse ?? new GGRESTErrorResponse { Status = "error", ErrorCode = GGCoreErrors.GENERIC_EXCEPTION, ErrorMessage = i_error == HttpError.None ? "INVALID_JSON" : i_text }, i_errorPayload ?? i_text);
            }, false, headers);
        }

        private static T parse<T>(string i_text) where T : class
        {
            try
            {
                // Null or empty text returns null without calling Json.NET; only JsonException and
                // its subtypes are caught, and any other exception reaches the caller.
                return string.IsNullOrEmpty(i_text) ? null : JsonConvert.DeserializeObject<T>(i_text);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
