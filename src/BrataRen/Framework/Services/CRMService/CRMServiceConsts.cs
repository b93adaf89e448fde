/*
 * Holds the keys under which the CRM service and its adapter read their setup from the shared
 * Context. It also holds the server endpoints and timeout that the adapter posts to. The four
 * delegates are the success callbacks each adapter call answers with.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.CRMService.UserSegmentation;

namespace BrataRen.Framework.Services.CRMService
{
    public static class CRMServiceConsts
    {
        /// <summary>
        /// Copied into every request's SDKVersion field and logged with each call.
        /// </summary>
        public const string SDK_VERSION = "0.6.4";

        /// <summary>
        /// The CRM context: the SDK version, the redeem-code impls by product type (a
        /// Dictionary&lt;string, ICRMServiceRedeemCodeImpl&gt;), the gift impl, the server's URL and
        /// whether the mock adapter answers instead of the server.
        /// </summary>
        public const string CTX_CRM_SERVICE = "ctx/crm";
        public const string CTX_CRM_SVC_KEY_SDK_VERSION = "sdk_version";
        public const string CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL = "redeem_code_impl";
        public const string CTX_CRM_SVC_KEY_REDEEM_GIFT_IMPL = "redeem_gift_impl";
        /// <summary>
        /// If unset or not a string, the adapter falls back to PRODUCTION_URL.
        /// </summary>
        public const string CTX_CRM_SVC_KEY_URL = "url";
        /// <summary>
        /// Only a boxed boolean true selects the mock adapter; any other value, including the
        /// string "true", selects the server.
        /// </summary>
        public const string CTX_CRM_SVC_KEY_USE_MOCK = "use_mock";

        internal static class API
        {
            /// <summary>
            /// Endpoints below begin with "/", so base URLs here have no trailing slash.
            /// </summary>
            internal const string PRODUCTION_URL = "https://crm.example";
            internal const string REDEEM_CODE_ENDPOINT = "/code/redeem";
            internal const string REDEEM_GIFT_ENDPOINT = "/gift/redeem";
            internal const string FETCH_USER_SEGMENTS_ENDPOINT = "/user/segments";
            internal const string GET_USER_ATTRIBUTES_ENDPOINT = "/user/attributes";
            /// <summary>
            /// Seconds, handed to the HTTP adapter when it is built.
            /// </summary>
            internal const float HTTP_TIMEOUT = 15f;
        }

        /// <summary>
        /// Each success handler receives the parsed response plus the raw response text it came
        /// from.
        /// </summary>
        public delegate void InternalRedeemCodeAPISuccessHandler(RedeemCodeRESTResponse i_response, string i_rawResponse);
        public delegate void InternalRedeemGiftAPISuccessHandler(RedeemGiftRESTResponse i_response, string i_rawResponse);
        public delegate void FetchUserSegmentsAPISuccessHandler(FetchUserSegmentsRESTResponse i_response, string i_rawResponse);
        public delegate void GetUserAttributesSuccessHandler(GetUserAttributesRESTResponse i_response, string i_rawResponse);
    }
}
