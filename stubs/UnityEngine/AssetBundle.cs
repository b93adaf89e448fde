// Stand-in for the engine's asset bundles, web requests and bundle cache. Not the engine's: a bundle
// file is text, one asset name a line, each the name of a prefab that Resources builds from the view
// data, so LoadAsset gives a real object. UnityWebRequest makes real requests through HttpClient (a
// path without a scheme is read from disk); a bundle fetched over HTTP is kept in the cache under its
// name and version and read from there the next time. The crc is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        HashSet<string> assets;

        /// <summary>The bundle in the bytes; null while a bundle of that name is loaded, as the engine refuses it.</summary>
        internal static AssetBundle Load(string name, byte[] bytes)
        {
            if (loaded.Any(b => b.name == name))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var text = System.Text.Encoding.UTF8.GetString(bytes);
            var bundle = new AssetBundle { name = name, assets = new HashSet<string>(text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)) };
            loaded.Add(bundle);
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.Contains(name) ? Resources.Load<T>(name) : null;
        }

        /// <summary>
        /// The argument is ignored: objects already taken from the bundle stay alive, whereas the
        /// engine destroys them when it is true. Here only the bundle leaves the loaded list, so a
        /// bundle of its name can be loaded again.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var bundle in loaded.ToArray()) bundle.Unload(unloadAllObjects);
        }
    }

    public static class Caching
    {
        internal static string path { get { return Path.Combine(Application.persistentDataPath, "BundleCache"); } }

        /// <summary>
        /// Always returns true. The engine returns false while a cached bundle is in use; this
        /// deletes the whole folder whatever is loaded.
        /// </summary>
        public static bool ClearCache()
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
            return true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get { return request.isDone; } }
    }

    public class DownloadHandler
    {
        internal byte[] data;
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return System.Text.Encoding.UTF8.GetString(www.downloadHandler.data ?? new byte[0]); }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal string name;
        AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle ?? (bundle = data == null ? null : AssetBundle.Load(name, data)); } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        Task task;
        string cacheFile;

        public string url { get; private set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get { return task != null && task.IsCompleted; } }
        /// <summary>
        /// Jumps from 0 to 1 when the task completes, with no values between, unlike the engine,
        /// which reports partial progress during a download.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return isDone ? (ulong)(downloadHandler.data?.Length ?? 0) : 0; } }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest { url = url, downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest GetAssetBundle(string url, uint version, uint crc)
        {
            string name = Path.GetFileName(url);
            return new UnityWebRequest
            {
                url = url,
                downloadHandler = new DownloadHandlerAssetBundle { name = name },
                cacheFile = url.Contains("://") ? Path.Combine(Caching.path, name + "." + version) : null,
            };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Fetch();
            return new UnityWebRequestAsyncOperation { request = this };
        }

        async Task Fetch()
        {
            try
            {
                if (!url.Contains("://") || (cacheFile != null && File.Exists(cacheFile)))
                {
                    downloadHandler.data = File.ReadAllBytes(cacheFile != null && File.Exists(cacheFile) ? cacheFile : url);
                    return;
                }
                using (var cancel = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan))
                using (var response = await client.GetAsync(url, cancel.Token).ConfigureAwait(false))
                {
                    var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    downloadHandler.data = bytes;
                    if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Caching.path);
                        File.WriteAllBytes(cacheFile, bytes);
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
        }

        public void Dispose() { }
    }
}
