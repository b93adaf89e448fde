/*
 * Saves and loads string key/value data through the server RPCs "save_upload" and "save_download".
 * It uses the client and current session held by the shared session object and never authenticates
 * itself. Each request is serialized to JSON, and a reply counts as successful only when its
 * status_code is 1.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using Nakama;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaStorageApi
    {
        /// <summary>
        /// Serialized as {"keys":[...]}, listing the keys to fetch.
        /// </summary>
        struct DownloadRequest
        {
            public string[] keys;
        }

        /// <summary>
        /// Serialized as {"data":{...}} with the map passed to Upload.
        /// </summary>
        struct UploadRequest
        {
            public Dictionary<string, string> data;
        }

        GGNakamaSessionApi _sessionApi;

        public GGNakamaStorageApi(GGNakamaSessionApi sessionApi)
        {
            _sessionApi = sessionApi;
        }

        /// <summary>
        /// Returns false on a status other than 1 or on any exception, so callers cannot tell these
        /// cases apart.
        /// </summary>
        public async Task<bool> Upload(Dictionary<string, string> data)
        {
            try
            {
                UploadRequest request = new UploadRequest();
                request.data = data;

                var payload = JsonConvert.SerializeObject(request);
                var result = await _sessionApi.client.RpcAsync(_sessionApi.session, "save_upload", payload);
                var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);
                return response.status_code == 1;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public async Task<Dictionary<string, string>> Download(params string[] keys)
        {
            Dictionary<string, string> ret = null;

            try
            {
                DownloadRequest request = new DownloadRequest();
                request.keys = keys;

                var payload = JsonConvert.SerializeObject(request);
                var result = await _sessionApi.client.RpcAsync(_sessionApi.session, "save_download", payload);
                var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);
                // The reply payload is converted to a dictionary only on status 1. Both a failed
                // status and an exception return null.
                ret = response.status_code == 1 ? response.payload.ToObject<Dictionary<string, string>>() : null;
            }
            catch (Exception)
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Compiled in only when ADHOC is defined.
        /// </summary>
        [Conditional("ADHOC")]
        void Log(string message)
        {
            UnityEngine.Debug.Log($"[Nakama] {message}");
        }
    }
}
