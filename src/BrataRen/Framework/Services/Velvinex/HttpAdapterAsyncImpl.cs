/*
 * Wraps one HttpClient that posts JSON and reads the body back as text. VelvinexAdapter builds one
 * with its timeout setting and sends every moderation call through it.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services.Velvinex
{
    public interface IHttpAdapterAsync
    {
        Task<string> PostJsonAsync(string i_url, string i_json);
    }

    /// <summary>
    /// Posts a JSON body and returns the response text. A non-success status or the timeout
    /// throws.
    /// </summary>
    public class HttpAdapterAsyncImpl : IHttpAdapterAsync
    {
        /// <summary>
        /// One client per adapter, reused for every post, so its timeout applies to each request.
        /// </summary>
        private readonly HttpClient client;

        public HttpAdapterAsyncImpl(long i_timeoutSeconds)
        {
            this.client = new HttpClient();
            // If a post runs longer than this, HttpClient cancels it and the await throws.
            this.client.Timeout = TimeSpan.FromSeconds(i_timeoutSeconds);
        }

        public async Task<string> PostJsonAsync(string i_url, string i_json)
        {
            using (var content = new StringContent(i_json, Encoding.UTF8, "application/json"))
            using (var response = await this.client.PostAsync(i_url, content).ConfigureAwait(false))
            {
                // Throws HttpRequestException for any status outside 200–299, before the body is
                // read.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
