/*
 * Chooses and holds the asset map, a list of bundles plus a lookup from asset name to bundle, from
 * up to three sources: the copy in Resources, JSON cached in PlayerPrefs, and a remote server.
 * Load runs once, moving the state from NotLoaded through Loading to Loaded. With bundle download
 * enabled, it starts a coroutine that fetches the remote version, then fetches the remote map only
 * if it is newer than both local copies; otherwise it picks the newer of cache and Resources at
 * once. FinalizeAssetMap alone stores the map, builds the lookup and marks it loaded, and a
 * downloaded map's JSON is written to the cache for later launches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.SceneAttach;
using Fabric.Crashlytics;
using UnityEngine.Networking;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.AssetBundles {
    public static class AssetMap {
        /// <summary>
        /// Loading covers the time the remote coroutine is still running, so a second Load during a
        /// download is refused too.
        /// </summary>
        private enum State {
            NotLoaded,
            Loading,
            Loaded
        }

        private static AssetMapObject _assetMap = null;
        private static Dictionary<string, AssetMapBundle> _assetDictionary;
        private static State _loadState = State.NotLoaded;

        public static bool IsLoaded() {
            return _loadState == State.Loaded;
        }

        public static void Load() {
            // Reload resets the state first, which is how a deliberate second load passes this
            // check.
            if (_loadState != State.NotLoaded) {
                AssetBundleUtility.LogError("Trying to load asset map again! If this was intentional, use Reload() instead. Current state: " + _loadState);
                return;
            }

            _loadState = State.Loading;

            if (AssetBundleUtility.IsAssetBundleDownloadEnabled()) {
                // Returns at once with the state still Loading. IsLoaded turns true only when the
                // coroutine reaches FinalizeAssetMap, on either the remote or the fallback path.
                SceneAttachment.AttachCoroutine(LoadRemoteAssetMap());
            } else {
                Crashlytics.SetKeyValue("network", Application.internetReachability.ToString());
                LoadLocalAssetMap();
            }
        }

        /// <summary>
        /// The PlayerPrefs copy is kept, so a reload can still pick the cached map; ClearCache
        /// removes it.
        /// </summary>
        public static void Reload() {
            _loadState = State.NotLoaded;
            _assetMap = null;
            _assetDictionary = null;
            Load();
        }

        /// <summary>
        /// These accessors read the fields directly, so they need IsLoaded to be true first; before
        /// that the fields are null.
        /// </summary>
        public static long GetVersion() {
            return _assetMap.version;
        }

        public static AssetMapBundle GetBundleInfo(string bundleName) {
            return _assetMap.GetBundleInfo(bundleName);
        }

        public static bool TryGetBundleInfoForAsset(string assetName, out AssetMapBundle bundleItem) {
            return _assetDictionary.TryGetValue(assetName, out bundleItem);
        }

        public static List<string> GetAssetList() {
            return _assetDictionary.Keys.ToList();
        }

        public static List<string> GetAllAssetBundleNames() {
            return _assetMap.bundles.Select(b => b.name).ToList();
        }

        public static void ClearCache() {
            ClearCachedAssetMapJson();
        }

        private static void LoadLocalAssetMap() {
            var cachedMap = GetAssetMapFromCache();
            var localMap = GetAssetMapFromResources();
            LoadLocalAssetMap(cachedMap, localMap);
        }

        private static void LoadLocalAssetMap(AssetMapObject cachedMap, AssetMapObject localMap) {
            // The cache wins ties: cached 12 and local 12 picks the cache, cached 11 and local 12
            // picks Resources, and a missing cache always picks Resources. The C_, L_ and R_
            // prefixes record which source was used.
            if (cachedMap != null && cachedMap.version >= localMap.version) {
                Crashlytics.SetKeyValue("asset_map_version", "C_" + cachedMap.version);
                FinalizeAssetMap(cachedMap);
            } else {
                Crashlytics.SetKeyValue("asset_map_version", "L_" + localMap.version);
                FinalizeAssetMap(localMap);
            }
        }

        private static IEnumerator LoadRemoteAssetMap() {
            long remoteVersion = -1;
            // Yielding the nested enumerator makes this coroutine wait until the version fetch
            // finishes. The value stays -1 if the fetch fails.
            yield return GetAssetMapVersionFromRemote((long v) => { remoteVersion = v; });
            Crashlytics.SetKeyValue("remote_assetmap_version", remoteVersion.ToString());

            var cachedMap = GetAssetMapFromCache();
            var localMap = GetAssetMapFromResources();
            // Remote wins only when its version is positive and newer than both copies: remote 15,
            // cached 14, local 12 picks remote, while cached 15 keeps the cache. A null cache
            // makes the lifted comparison false, so a missing cache does not block the remote map.
            bool shouldPickRemote = (remoteVersion > 0 &&
                !(cachedMap?.version >= remoteVersion) && localMap.version < remoteVersion);
            if (!shouldPickRemote) {
                string logMsg = string.Format("Choose local assetmap over remote: remote={0}, cached={1}, local={2}",
                    remoteVersion, cachedMap?.version, localMap.version);
                Crashlytics.Log(logMsg);
                LoadLocalAssetMap(cachedMap, localMap);
            } else {
                // On success, the raw JSON is cached before the map is finalized. On failure, the
                // cache and Resources are read again and the newer one is used.
                yield return GetAssetMapFromRemote(remoteVersion,
                (string remoteMapJSON, AssetMapObject remoteMap) => {
                    Crashlytics.SetKeyValue("asset_map_version", "R_" + remoteMap.version);
                    SetCachedAssetMapJson(remoteMapJSON);
                    FinalizeAssetMap(remoteMap);
                },
                () => {
                    const string msg = "Failed to load asset map from remote -- fallback to local";
                    AssetBundleUtility.LogError(msg);
                    Crashlytics.Log(msg);
                    LoadLocalAssetMap();
                });
            }
        }

        private static IEnumerator GetAssetMapVersionFromRemote(Action<long> callback) {
            // Version request URL: the endpoint, then "version", then the app version.
            string url = $"{AssetBundleUtility.EndPointUrl}/version/{GGApp.AppVersion}";
            // Starting at 1 means a single attempt: any failure drops the count to 0 and takes the
            // give-up branch, which reports -1 without the half-second retry wait.
            int numTries = 1;
            do {
                string msg = $"Fetching assetmap version, url={url}";
                Crashlytics.Log(msg);
                using (UnityWebRequest uwr = UnityWebRequest.Get(url)) {
                    // The timeout is in seconds: one second here against ten for the map download,
                    // so a slow network quickly leads to the -1 result and the local maps.
                    uwr.timeout = 1;
                    yield return uwr.SendWebRequest();
                    if (uwr.isNetworkError || uwr.isHttpError) {
                        string logMsg = $"Failed to fetch assetmap version, webrequest error: {uwr.error}";
                        AssetBundleUtility.LogError(logMsg);
                        Crashlytics.Log(logMsg);
                        numTries -= 1;
                    } else {
                        string res = DownloadHandlerBuffer.GetContent(uwr);
                        long version = -1;
                        // The body must parse fully as an Int64: "42" gives 42, while an empty
                        // body or "v42" counts as a failed try.
                        if (string.IsNullOrEmpty(res) || !Int64.TryParse(res, out version)) {
                            string logMsg = $"Server returned invalid assetmap version: {res}";
                            AssetBundleUtility.LogError(logMsg);
                            Crashlytics.RecordCustomException("InvalidAssetMapVersion", logMsg, Environment.StackTrace);
                            numTries -= 1;
                        } else {
                            callback(version);
                            yield break;
                        }
                    }
                }
                if (numTries <= 0) {
                    string logMsg = "Failed to fetch assetmap version too many times -- giving up!";
                    AssetBundleUtility.LogError(logMsg);
                    Crashlytics.Log(logMsg);
                    callback(-1);
                    yield break;
                }
                yield return new WaitForSeconds(0.5f);
            } while (numTries > 0);
            AssetBundleUtility.LogError("Failed to fetch assetmap version, reason: unknown error");
            Crashlytics.RecordCustomException("AssetMapDownloadFail", "Failed to fetch assetmap version, reason: unknown error", Environment.StackTrace);
            callback(-1);
        }

        private static IEnumerator GetAssetMapFromRemote(
            long version,
            Action<string, AssetMapObject> successCallback,
            Action failureCallback) {
            // The map is fetched from a folder named after the chosen version, so the file matches
            // the version just compared.
            string url = $"{AssetBundleUtility.EndPointUrl}/{version}/{AssetBundleUtility.GetAssetMapFilename()}";
            int numTries = 1;
            do {
                Crashlytics.Log("Downloading asset map, url=" + url);

                using (UnityWebRequest uwr = UnityWebRequest.Get(url)) {
                    uwr.timeout = 10;
                    yield return uwr.SendWebRequest();
                    if (uwr.isNetworkError || uwr.isHttpError) {
                        AssetBundleUtility.LogError("Failed to download remote asset map, reason: " + uwr.error);
                        Crashlytics.Log("Failed to download remote asset map, reason: " + uwr.error);
                        numTries -= 1;
                    } else {
                        var result = DownloadHandlerBuffer.GetContent(uwr);
                        // Invalid JSON comes back as null rather than as an exception, and is
                        // counted as a failed try.
                        var assetMap = DeserializeAssetMapFromJson(result);

                        if (assetMap != null) {
                            // Passes the raw text as well as the parsed map so the caller can
                            // cache exactly what the server sent.
                            successCallback(result, assetMap);
                            yield break;
                        } else {
                            AssetBundleUtility.LogError("Failed to download remote asset map, reason: received invalid json=" + result);
                            Crashlytics.RecordCustomException("InvalidAssetMapJson", result, Environment.StackTrace);
                            numTries -= 1;
                        }
                    }
                }

                if (numTries <= 0) {
                    AssetBundleUtility.LogError("Failed to download remote asset map too many times -- giving up!");
                    Crashlytics.RecordCustomException("AssetMapDownloadFail", "Failed to download remote asset map", Environment.StackTrace);
                    failureCallback();
                    yield break;
                }

                yield return new WaitForSeconds(0.5f);
            } while (numTries > 0);
            AssetBundleUtility.LogError("Failed to download remote asset map -- unknown error");
            Crashlytics.RecordCustomException("AssetMapDownloadFail", "Failed to download remote asset map -- unknown error", Environment.StackTrace);
            failureCallback();
        }

        private static AssetMapObject GetAssetMapFromCache() {
            // A missing key reads as the empty-string default and yields null, which the selection
            // logic treats as no cache.
            string json = GetCachedAssetMapJson();
            if (!string.IsNullOrEmpty(json)) {
                return DeserializeAssetMapFromJson(json);
            }
            return null;
        }

        public static AssetMapObject GetAssetMapFromResources() {
            // Resources.Load takes the path without its file extension.
            var resourceFile = Resources.Load<TextAsset>(AssetBundleUtility.GetAssetMapFilenameWithoutExtension());
            if (resourceFile != null && !string.IsNullOrEmpty(resourceFile.text)) {
                return DeserializeAssetMapFromJson(resourceFile.text);
            }
            AssetBundleUtility.LogError("Failed to load asset map from resources: file not found.");
            return null;
        }

        private static void FinalizeAssetMap(AssetMapObject map) {
            _assetMap = map;
            // The lookup is built once here, so later lookups by asset name are dictionary reads.
            _assetDictionary = map.CreateAssetLookupTable();
            _loadState = State.Loaded;
        }

        private static string GetAssetMapPersistenceKey() {
            // The platform suffix keeps a separate cached map per build platform.
            return "MD_ASSETMAP_JSON_" + AssetBundleUtility.GetPlatformSuffix();
        }

        private static string GetCachedAssetMapJson() {
            return PlayerPrefs.GetString(GetAssetMapPersistenceKey(), string.Empty);
        }

        private static void SetCachedAssetMapJson(string json) {
            PlayerPrefs.SetString(GetAssetMapPersistenceKey(), json);
            // Save writes PlayerPrefs to storage at once instead of waiting for a normal shutdown.
            PlayerPrefs.Save();
        }

        private static void ClearCachedAssetMapJson() {
            PlayerPrefs.DeleteKey(GetAssetMapPersistenceKey());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Any deserialization exception is logged and reported, then turned into null so callers
        /// treat the JSON as absent.
        /// </summary>
        private static AssetMapObject DeserializeAssetMapFromJson(string json) {
            try {
                return JsonConvert.DeserializeObject<AssetMapObject>(json);
            } catch (Exception e) {
                string msg = string.Format("Failed to deserialize asset map from json, error={0}, json={1}", e, json);
                AssetBundleUtility.LogError(msg);
                Crashlytics.RecordCustomException("CorruptAssetMapJson", msg, Environment.StackTrace);
                return null;
            }
        }
    }
}
