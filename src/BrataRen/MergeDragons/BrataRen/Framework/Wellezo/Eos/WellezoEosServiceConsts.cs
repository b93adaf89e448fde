/*
 * Constants for the EOS assignments client. They cover production and staging URL templates whose
 * {0} takes the method name, the assignments method name, an HTTP timeout of 15, the handler
 * signatures for error and success replies, and the reject-reason codes.
 */
namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos
{
    public static class WellezoEosServiceConsts
    {
        /// <summary>
        /// The context that points the service at an EOS server: ctx/eos, key url (the address
        /// that the method name follows).
        /// </summary>
        public const string CONTEXT_NAME = "ctx/eos";
        public const string KEY__URL = "url";

        internal static class API
        {
            /// <summary>
            /// Pass this to string.Format with ASSIGMENT_METHODS to get the assignments endpoint.
            /// The staging template below works the same way.
            /// </summary>
            internal const string PRODUCTION_API_URL = "https://api.optimize.example/optimize/v3/{0}";
            internal const string DEVELOPMENT_API_URL = "https://staging.api.optimize.example/optimize/v3/{0}";
            internal const string ASSIGMENT_METHODS = "assignments";
            internal const float HTTP_TIMEOUT = 15f;
        }

        /// <summary>
        /// Each handler gets the parsed response together with the raw response string it came
        /// from.
        /// </summary>
        internal delegate void InternalEOSGetAssignmentsErrorHandler(Response.EosErrorResponse i_response, string i_rawResponse);
        internal delegate void InternalEOSGetAssignmentsSuccessHandler(Response.EosGetAssignmentsResponse i_response, string i_rawResponse);

        internal static class RequestRejectReason
        {
            internal const string UNKNOWN = "UNKNOWN";
            internal const string INVALID_JSON = "INVALID_JSON";
        }
    }
}
