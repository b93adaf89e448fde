/*
 * Uploads and downloads string key-value data through a storage API built on a shared session,
 * refusing work while that session is unauthenticated. The constructor only stores the session,
 * and Awake creates the storage API from it. So Awake must run before any Upload or Download that
 * reaches storage.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Services;
using System.Threading.Tasks;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaCloudService : ICloudService
    {
        GGNakamaSessionApi _sessionApi = null;
        GGNakamaStorageApi _storageApi = null;
       
        bool _isDirty = false;
        Dictionary<string, string> _lastData;

        public GGNakamaCloudService(GGNakamaSessionApi sessionApi)
        {
            _sessionApi = sessionApi;
        }

        public void Awake()
        {
            _storageApi = new GGNakamaStorageApi(_sessionApi);
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public async Task<bool> Upload(Dictionary<string, string> data)
        {
            if (!_sessionApi.isAuthenticated)
                return false;

            if (data == null )
                return false;

            // An empty dictionary reports success without a storage call, while null reports
            // failure.
            if (data.Count == 0)
                return true;

            return await _storageApi.Upload(data); 
        }

        public async Task<Dictionary<string, string>> Download(params string[] keys)
        {
            if (!_sessionApi.isAuthenticated)
                return null;

            // A null or empty key list returns null, the same result as an unauthenticated
            // session.
            if (keys == null || keys.Length == 0)
            {
                return null;
            }

            return await _storageApi.Download(keys);
        }
    }
}
