/*
 * Turns each moderation call into one JSON POST. postAsync checks the request, posts it to the
 * base URL plus the endpoint, then parses and checks the typed answer. Three kinds of failure all
 * end in a GGException that carries the call's own error code, with a short message as its
 * argument: an invalid request, a transport or parsing error, and an invalid answer. The base URL
 * is read anew on each call, so a URL set in the context takes effect from the next request.
 */
using System;
using System.Threading.Tasks;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    /// <summary>
    /// Sends each request as JSON to the moderation server's endpoint and reads its answer. Any
    /// failure comes out as a GGException with the call's error code.
    /// </summary>
    internal class VelvinexAdapter : IVelvinexAdapter
    {
        private readonly IHttpAdapterAsync httpAdapter;

        public VelvinexAdapter()
        {
            this.httpAdapter = new HttpAdapterAsyncImpl(VelvinexServiceConsts.Config.USER_HTTP_TIME_OUT_LIMIT_SECOND);
        }

        /// <summary>
        /// The context's URL when set, else the production server.
        /// </summary>
        private string baseUrl
        {
            get
            {
                // The context value is read twice. When it is not null it must be a string, or the
                // cast throws.
                if (global::BrataRen.Framework.Context.Context.GetInstance().GetData(VelvinexServiceConsts.Context.NAME, VelvinexServiceConsts.Context.KEY__URL) != null)
                {
                    return (string)global::BrataRen.Framework.Context.Context.GetInstance().GetData(VelvinexServiceConsts.Context.NAME, VelvinexServiceConsts.Context.KEY__URL);
                }

                return VelvinexServiceConsts.API.PRODUCTION_URL;
            }
        }

        #region IVelvinexAdapter

        /// <summary>
        /// A status other than "ok" is passed on: the service answers it with false.
        /// </summary>
        public Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request)
        {
            // Passing false for the ok check lets a report answer with any status come back, once
            // it validates.
            return this.postAsync<ReportUserResponse>(VelvinexServiceConsts.API.REPORT_ENDPOINT, i_request, VelvinexServiceConsts.Error.VELVINEX__REPORT_IS_NOT_SUBMITTED, false);
        }

        public Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request)
        {
            // The state and informed calls require status "ok". For example, a valid answer with
            // Status "error" throws VELVINEX__USER_STATE_IS_NOT_FETCHED here, while
            // SubmitReportAsync would return such an answer.
            return this.postAsync<UserStateResponse>(VelvinexServiceConsts.API.GET_STATE_ENDPOINT, i_request, VelvinexServiceConsts.Error.VELVINEX__USER_STATE_IS_NOT_FETCHED, true);
        }

        public Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request)
        {
            return this.postAsync<UserInformedResponse>(VelvinexServiceConsts.API.USER_INFORMED_ENDPOINT, i_request, VelvinexServiceConsts.Error.VELVINEX__USER_IS_NOT_INFORMED, true);
        }

        #endregion

        /// <summary>
        /// T is bound to GGRESTBaseResponse so that Validate and Status can be checked on the
        /// parsed answer.
        /// </summary>
        private async Task<T> postAsync<T>(string i_endpoint, GGRESTBaseRequest i_request, int i_errorCode, bool i_isOkRequired) where T : GGRESTBaseResponse
        {
            // This check runs before any network traffic, and its throw is outside the try below,
            // so it is not wrapped a second time.
            if (!i_request.Validate())
            {
                throw GGExceptionHelper.CreateException(i_errorCode, typeof(VelvinexAdapter), new[] { "invalid request" });
            }

            T response;
            // Catches failures from the post (timeout, non-success status, network error) and from
            // parsing. Each is replaced by the call's error code, keeping only the message.
            try
            {
                string responseText = await this.httpAdapter.PostJsonAsync(this.baseUrl + i_endpoint, JsonConvert.SerializeObject(i_request)).ConfigureAwait(false);
                response = JsonConvert.DeserializeObject<T>(responseText);
            }
            catch (Exception e)
            {
                throw GGExceptionHelper.CreateException(i_errorCode, typeof(VelvinexAdapter), new[] { e.Message });
            }

            // A body of JSON null deserializes to null, so it ends here as an invalid response.
            if (response == null || !response.Validate() || (i_isOkRequired && response.Status != "ok"))
            {
                throw GGExceptionHelper.CreateException(i_errorCode, typeof(VelvinexAdapter), new[] { "invalid response" });
            }

            return response;
        }
    }
}
