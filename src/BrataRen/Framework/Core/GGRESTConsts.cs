using BrataRen.Framework.Http;

namespace BrataRen.Framework.Core
{
    public static class GGRESTConsts
    {
        /// <summary>
        /// Gets the error the server sent, or a generic one, with the raw error payload.
        /// </summary>
        public delegate void InternalAPIErrorHandler(GGRESTErrorResponse i_errorResponse, string i_rawResponse);
    }

    /// <summary>
    /// The error body of the REST servers, under the name the REST services use.
    /// </summary>
    public class GGRESTErrorResponse : GGErrorAPIResponse
    {
    }
}
