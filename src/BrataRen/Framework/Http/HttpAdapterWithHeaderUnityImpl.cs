/*
 * Sends HTTP requests through Unity's WWW class on a coroutine and reports the outcome through a
 * single HttpResponseHandler call, optionally with a copy of the response headers. Post starts the
 * request coroutine on the given coroutine controller. The coroutine polls the request each frame
 * until it completes or the timeout passes, then calls the handler once and disposes the request.
 */
using BrataRen.Framework.CoroutineController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Http
{
    public class HttpAdapterWithHeaderUnityImpl : HttpAdapterUnityImpl, IHttpAdapterWithHeader
    {
        //========================================
        //  Members
        //========================================

        private readonly ICoroutineController _coroutineController;
        /// <summary>
        /// Seconds of accumulated frame time after which a request still in flight is reported as a
        /// timeout.
        /// </summary>
        private readonly float _timeoutValue;

        //========================================
        //  Methods
        //========================================

        public HttpAdapterWithHeaderUnityImpl(
            ICoroutineController i_coroutineController,
            float i_timeoutSeconds = 5.0f) :
                base(i_coroutineController, i_timeoutSeconds)
        {
            _coroutineController = i_coroutineController;
            _timeoutValue = i_timeoutSeconds;
        }

        public void Post(
            string i_url,
            byte[] i_payload,
            HttpResponseHandler i_callback,
            bool i_includeHTTPHeader = false,
            Dictionary<string, string> i_headers = null)
        {
            // Post always asks for the text body as well as the bytes, since i_onlyBytes is passed
            // as false.
            _coroutineController.Start(request(i_url, i_payload, i_callback, false, i_includeHTTPHeader, i_headers));
        }

        private IEnumerator request(
            string i_url,
            byte[] i_payload,
            HttpResponseHandler i_callback,
            bool i_onlyBytes = false,
            bool i_includeHTTPHeader = false,
            Dictionary<string, string> i_headers = null)
        {
            // With no payload WWW issues a GET; passing a payload makes it a POST.
            WWW www;
            if (i_headers != null)
            {
                www = i_payload == null ? new WWW(i_url, null, i_headers) : new WWW(i_url, i_payload, i_headers);
            }
            else
            {
                www = i_payload == null ? new WWW(i_url) : new WWW(i_url, i_payload);
            }

            float timer = 0.0f;
            bool requestFailedTimeout = false;
            // Time.deltaTime is scaled game time. With the default 5 seconds, the request times
            // out on the first frame where more than 5 seconds of scaled time have passed, and
            // while Time.timeScale is 0 the timer does not advance.
            while (!www.isDone) 
            {
                if (timer > _timeoutValue)
                {
                    requestFailedTimeout = true;
                    break;
                }
                timer += Time.deltaTime;
                yield return null;
            }

            if (requestFailedTimeout || !string.IsNullOrEmpty(www.error))
            {
                if (!requestFailedTimeout)
                {
                    i_callback(
                        www.error,
                        HttpError.Client,
                        www.bytes,
                        www.text,
                        i_includeHTTPHeader ? new Dictionary<string, string>(www.responseHeaders) : null);
                }
                else 
                {
                    i_callback(HttpError.Timeout.ToString(), HttpError.Timeout, null, HttpError.Timeout.ToString(), null);
                }
                // Disposing also stops a request that timed out.
                www.Dispose();
                yield break;
            }

            // On success the error payload argument is null, and the text is empty only when
            // i_onlyBytes is set.
            i_callback(
                !i_onlyBytes ? www.text : string.Empty,
                HttpError.None,
                www.bytes,
                null,
                i_includeHTTPHeader ? new Dictionary<string, string>(www.responseHeaders) : null);
            www.Dispose();
        }
    }
}
