/*
 * Loads one asset bundle from either the app's streaming-assets copy or the remote endpoint, and
 * reports progress and the result to listeners. Run sets isRunning and starts RequestBundle as a
 * coroutine. RequestBundle tries the preferred source (once for a local file, three times for
 * remote) and then makes a single attempt from the other source. It then sets isDone, plus
 * hasError on failure, stores the bundle and calls the response listeners. Each attempt is a
 * nested RequestBundleFromRemote coroutine that polls a UnityWebRequest, forwards progress and
 * hands the bundle or null back through a callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services.AssetBundles
{
    public class AssetBundleDownloader
    {
        AssetMapBundle _bundleInfo;
        /// <summary>
        /// Raised by OnStartRequest and lowered by OnFinishRequest; isDone becomes true once it
        /// reaches zero or less, or at once through OnFailRequest.
        /// </summary>
        int _activeRequests;
        /// <summary>
        /// Kept so that a response listener added through AddListeners after completion gets the
        /// same result; it stays null after a failure.
        /// </summary>
        AssetBundle _assetBundle;

        public AssetBundleDownloader(AssetMapBundle bundleDef)
        {
            _bundleInfo = bundleDef;
        }

        /// <summary>
        /// Set by Run and never cleared; AssetBundleDownloaderFactory reads it so that a downloader
        /// shared by several requests is started only once.
        /// </summary>
        public bool isRunning { get; private set; }
        public bool isDone { get; private set; }
        public bool hasError { get; private set; }
        public AssetMapBundle BundleInfo
        {
            get { return _bundleInfo; }
        }

        AssetBundleProgressEvent _progressListeners;
        AssetBundleLoadedEvent _downloadListeners;
        /// <summary>
        /// Listeners accumulate on multicast delegates, so several callers sharing one downloader
        /// each receive every event; null callbacks are skipped. A response listener added after
        /// the downloader is done gets its bundle (or null) at once.
        /// </summary>
        public void AddListeners(AssetBundleProgressEvent progressCallback,
                                 AssetBundleLoadedEvent responseCallback)
        {
            if (progressCallback != null)
            {
                _progressListeners += progressCallback;
            }
            
            if (responseCallback != null)
            {
                _downloadListeners += responseCallback;
                if (isDone)
                {
                    responseCallback(_bundleInfo.name, _assetBundle);
                }
            }
        }

        public void Run()
        {
            isRunning = true;
            SceneAttachment.AttachCoroutine(RequestBundle());
        }

        /// <summary>
        /// Returns true when downloading is off (forced off, no network, or both config flags
        /// false) or when the bundle ships with the app with a matching crc; otherwise the remote
        /// source is preferred.
        /// </summary>
        bool ShouldLoadBundleFromLocalFile(AssetMapBundle bundleInfo)
        {
            if (!AssetBundleUtility.IsAssetBundleDownloadEnabled())
            {
                return true;
            }

            if (AssetBundleUtility.IsAssetBundleBaked(bundleInfo))
            {
                return true;
            }

            return false;
        }

        IEnumerator RequestBundle()
        {
            OnStartRequest();
            AssetBundle assetBundle = null;

            _progressListeners?.Invoke(0f, 0, _bundleInfo.name);
            
            bool shouldLoadFromFile = ShouldLoadBundleFromLocalFile(_bundleInfo);
            // Example: when the remote source is preferred, up to three remote attempts are made
            // and then one file attempt, so four requests at most; when the file is preferred, one
            // file attempt is followed by one remote attempt.
            int numTries = shouldLoadFromFile ? 1 : 3;

            do
            {
                bool isRequestDone = false;
                // The lambda writes to locals captured by the closure, and the loop below polls
                // isRequestDone once per frame until the nested coroutine calls back.
                SceneAttachment.AttachCoroutine(RequestBundleFromRemote(_bundleInfo, (AssetBundle bundle) =>
                {
                    assetBundle = bundle;
                    isRequestDone = true;
                }, shouldLoadFromFile));

                while (!isRequestDone)
                {
                    yield return null;
                }

                // The loop ends early as soon as one attempt returns a non-null bundle.
                --numTries;
            } while (numTries > 0 && assetBundle == null);

            // Fallback: flip the source and make exactly one more attempt, with no retries.
            if (assetBundle == null)
            {
                Debug.LogError($"Failed to load bundle={_bundleInfo.name} from {(shouldLoadFromFile ? "file" : "remote")}, will try {(shouldLoadFromFile ? "downloading" : "loading from file")} instead...");
                bool isRequestDone = false;

                SceneAttachment.AttachCoroutine(RequestBundleFromRemote(_bundleInfo, (AssetBundle bundle) =>
                {
                    assetBundle = bundle;
                    isRequestDone = true;
                }, !shouldLoadFromFile));

                while (!isRequestDone)
                {
                    yield return null;
                }
            }

            // Failure goes through OnFailRequest, which also sets hasError; success lowers the
            // request counter, which marks the downloader done.
            if (assetBundle == null)
            {
                AssetBundleUtility.LogError("Request failed for bundle=" + _bundleInfo.name + ", giving up.");
                OnFailRequest();
            }
            else
            {
                OnFinishRequest();
            }

            // isDone is already set here, and no yield happens before the bundle is stored and
            // listeners are called, so all of this happens in the same frame.
            _assetBundle = assetBundle;
            _downloadListeners?.Invoke(_bundleInfo.name, assetBundle);
        }

        /// <summary>
        /// Uses the streaming-assets path when isLocalFile is true and the remote URL otherwise,
        /// and calls callback once at the end with the bundle or null.
        /// </summary>
        IEnumerator RequestBundleFromRemote(AssetMapBundle bundleDef, System.Action<AssetBundle> callback, bool isLocalFile = false)
        {
            string url = isLocalFile ? GetLocalUrl(bundleDef.name) : GetRemoteUrl(bundleDef.name);
            
            AssetBundle bundle = null;
            // Passing version and crc to GetAssetBundle lets Unity cache the bundle per version
            // and reject data whose CRC does not match.
            using (UnityWebRequest uwr = UnityWebRequest.GetAssetBundle(url, bundleDef.version, bundleDef.crc))
            {
                uwr.SendWebRequest();

                // Progress is reported every frame while the request runs, as the fraction done
                // and the bytes received so far.
                while (!uwr.isDone)
                {
                    _progressListeners?.Invoke(uwr.downloadProgress, uwr.downloadedBytes, bundleDef.name);
                    yield return null;
                }

                // On a network or HTTP error, bundle stays null and Crashlytics keys named after
                // the bundle record the crc, the URL and the source.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    string errStr = string.Format("Failed to get asset bundle={0} from url={1}, reason={2}",
                                                    bundleDef.name, url, uwr.error);

                    Fabric.Crashlytics.Crashlytics.SetKeyValue(bundleDef.name + "__crc", bundleDef.crc.ToString());
                    Fabric.Crashlytics.Crashlytics.SetKeyValue(bundleDef.name + "__url", url);
                    Fabric.Crashlytics.Crashlytics.SetKeyValue(bundleDef.name + "__local", isLocalFile.ToString());
                    Fabric.Crashlytics.Crashlytics.RecordCustomException("AssetBundleDownloadError", errStr, System.Environment.StackTrace);
                    AssetBundleUtility.LogError(errStr);
                }
                else if (BrataRen.MergeDragons.GGServices.GetAssetBundleService().IsAssetBundleLoaded(bundleDef.name))
                {
                    // The bundle was already loaded (e.g. as a shared dependency of another bundle) while this request was running.
                    string errStr = string.Format("Downloaded asset bundle but it was already loaded: {0}", bundleDef.name);

                    Fabric.Crashlytics.Crashlytics.RecordCustomException("AssetBundleDownloadConflict", errStr, System.Environment.StackTrace);
                    AssetBundleUtility.LogError(errStr);

                    // Progress is reported as complete, but bundle stays null, so RequestBundle
                    // counts this attempt as failed.
                    _progressListeners?.Invoke(1f, bundleDef.bytes, bundleDef.name);
                }
                else
                {
                    // The handler yields null when the received data cannot be turned into a
                    // bundle, and that case is logged below like an error.
                    bundle = (uwr.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
                    if (bundle == null)
                    {
                        string errStr = string.Format("Failed to get asset bundle={0} from url={1}, reason=internal error",
                                                    bundleDef.name, url);
                        Fabric.Crashlytics.Crashlytics.SetKeyValue(bundleDef.name + "__crc", bundleDef.crc.ToString());
                        Fabric.Crashlytics.Crashlytics.SetKeyValue(bundleDef.name + "__url", url);
                        Fabric.Crashlytics.Crashlytics.SetKeyValue(bundleDef.name + "__local", isLocalFile.ToString());
                        Fabric.Crashlytics.Crashlytics.RecordCustomException("AssetBundleDownloadFail", errStr, System.Environment.StackTrace);
                        AssetBundleUtility.LogError(errStr);
                    }
                    else
                    {
                        _progressListeners?.Invoke(1f, bundleDef.bytes, bundleDef.name);
                    }
                }
            }

            // One analytics event is sent per attempt, with the source and a success flag,
            // including retries and the fallback.
            BrataRen.MergeDragons.GGAnalyticsHelper.SendAssetBundleEvent(bundleDef.name, isLocalFile ? "file" : "remote", bundle != null);
            callback(bundle);
        }

        void OnStartRequest()
        {
            ++_activeRequests;
        }

        void OnFinishRequest()
        {
            --_activeRequests;

            if (_activeRequests <= 0)
            {
                isDone = true;
            }
        }

        void OnFailRequest()
        {
            isDone = true;
            hasError = true;
            _activeRequests = 0;
        }

        /// <summary>
        /// Example: for bundle "x" this builds EndPointUrl + "/" + AssetMap version + "/x", where
        /// EndPointUrl already ends in the platform name.
        /// </summary>
        static string GetRemoteUrl(string bundleName)
        {
            return $"{AssetBundleUtility.EndPointUrl}/{AssetMap.GetVersion()}/{bundleName}";
        }

        static string GetLocalUrl(string bundleName)
        {
            return AssetBundleUtility.GetPathToStreamingAssetsBundle(bundleName);
        }
    }
}
