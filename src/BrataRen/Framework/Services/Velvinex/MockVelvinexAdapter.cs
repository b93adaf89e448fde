/*
 * Implements IVelvinexAdapter with canned replies, and no network request is sent. Each of the
 * three calls builds an HttpResponseMessage with status OK and a fixed JSON body, waits 100 ms,
 * reads the body back as text and deserializes it with Json.NET into the matching response type.
 * Callers therefore get the same parsed result for any request they pass. The constructor still
 * builds an HttpAdapterAsyncImpl with the user timeout from VelvinexServiceConsts.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BrataRen.Framework.Http;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    /// <summary>
    /// This class will help in testing client side without send request to the server and get the real answer back.
    /// </summary>
    internal class MockVelvinexAdapter : IVelvinexAdapter
    {
        private readonly IHttpAdapterAsync httpAdapter;

        public MockVelvinexAdapter()
        {
            httpAdapter = new HttpAdapterAsyncImpl(VelvinexServiceConsts.Config.USER_HTTP_TIME_OUT_LIMIT_SECOND);
        }

        #region Report API

        public async Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request)
        {
            // Task.FromResult yields a task that has already completed, so awaiting it below
            // returns at once. This body carries only the timestamp, header and status fields.
            var responseTask = Task.FromResult(new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Content    = new StringContent("{\"responseTimestamp\": 1546300800000,\"header\": \"<calculated-hash-value>\",\"status\": \"ok\",}")
            });

            // A fixed 100 ms wait comes before the reply is read, so callers see a real
            // asynchronous pause rather than a synchronous completion.
            await Task.Delay(100);

            var response = await responseTask;

            var responseContentText = await response.Content.ReadAsStringAsync();

            // Any field missing from the JSON keeps its default value in the deserialized
            // response.
            return JsonConvert.DeserializeObject<ReportUserResponse>(responseContentText);
        }

        #endregion

        #region StateManager API

        public async Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request)
        {
            // The state body adds state BANNED and an incident tag, so UserStateResponse.Validate,
            // which needs a non-empty State, gets a value to check.
            var responseTask = Task.FromResult(new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Content    = new StringContent("{\"responseTimestamp\": 1546300800000,\"header\": \"<calculated-hash-value>\",\"status\": \"ok\",\"state\": \"BANNED\",\"incidentTag\": \"usfgdjfl\",}")
            });

            await Task.Delay(100);

            var response = await responseTask;

            var responseContentText = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<UserStateResponse>(responseContentText);
        }

        public async Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request)
        {
            // This is the same fixed reply as SubmitReportAsync; only the type it is deserialized
            // into differs.
            var responseTask = Task.FromResult(new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Content    = new StringContent("{\"responseTimestamp\": 1546300800000,\"header\": \"<calculated-hash-value>\",\"status\": \"ok\",}")
            });

            await Task.Delay(100);

            var response = await responseTask;

            var responseContentText = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<UserInformedResponse>(responseContentText);
        }

        #endregion
    }
}
