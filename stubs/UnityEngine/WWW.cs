// Stand-in for the engine's WWW class: a real HTTP request made with HttpClient in the background;
// isDone turns true when the answer is in, and a coroutine that yields it waits for that. GET
// without a payload, POST with one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Send(url, postData, headers);
        }

        public string url { get; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes ?? new byte[0]); } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    responseHeaders = response.Headers.Concat(response.Content.Headers)
                        .GroupBy(h => h.Key).ToDictionary(g => g.Key.ToUpperInvariant(), g => string.Join(", ", g.SelectMany(h => h.Value)));
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        public Texture2D texture { get { var t = new Texture2D(0, 0); t.LoadImage(bytes); return t; } }

        /// <summary>
        /// Does nothing, so a running request goes on; Unity's WWW aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
