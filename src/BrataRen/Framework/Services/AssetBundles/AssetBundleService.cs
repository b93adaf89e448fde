/*
 * Gives access to the asset map and to loaded asset bundles. Start loads the AssetMap, IsReady
 * reports when it is loaded, and _loadedBundleMap caches every bundle obtained so far. Bundle
 * requests add each bundle's listed deps, take bundles that are already cached directly, pass the
 * rest to AssetBundleDownloaderFactory and merge the results into the cache. Asset requests look
 * up each asset's bundle in AssetMap, load those bundles and then pull each asset out with
 * LoadAsset. The synchronous GetAsset only works for bundles already cached, and the single-item
 * async methods wrap the list methods.
 */
using System.Collections.Generic;
using UnityEngine;

using BrataRen.Framework.Services;

namespace BrataRen.Framework.Services.AssetBundles
{
    public class AssetBundleService : AbstractService, IAssetBundleService
    {
        /// <summary>
        /// Bundle name to loaded bundle; filled only by the LoadAssetBundlesAsync callback, and
        /// only with non-null bundles; emptied by the unload methods. AssetBundleDownloader checks
        /// it through IsAssetBundleLoaded.
        /// </summary>
        readonly Dictionary<string, AssetBundle> _loadedBundleMap = new Dictionary<string, AssetBundle>();

        public AssetBundleService() : base(null)
        {
        }
#region IModule
        public void Awake()
        {
        }

        public override void Start()
        {
            AssetMap.Load();
        }

        public void Destroy()
        {
        }

        public bool IsReady()
        {
            return AssetMap.IsLoaded();
        }
#endregion
#region IAssetBundleService

        public bool IsAssetBundleLoaded(string bundleName)
        {
            return _loadedBundleMap.ContainsKey(bundleName);
        }

        public bool IsAssetBundled(string assetName)
        {
            AssetMapBundle bundleInfo;
            return AssetMap.TryGetBundleInfoForAsset(assetName, out bundleInfo);
        }

        public AssetMapBundle GetBundleInfoForAsset(string assetName)
        {
            AssetMapBundle bundleInfo;
            AssetMap.TryGetBundleInfoForAsset(assetName, out bundleInfo);
            return bundleInfo;
        }

        public void LoadAssetBundleAsync(string bundleName, AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent responseCallback)
        {
            // Any error for the whole request, such as a failed dependency, makes this report null
            // even if the requested bundle itself loaded.
            LoadAssetBundlesAsync(new List<string>() { bundleName }, progressCallback, (Dictionary<string, AssetBundle> bundles, string error) =>
            {
                AssetBundle assetBundle = null;
                if (string.IsNullOrEmpty(error))
                {
                    bundles.TryGetValue(bundleName, out assetBundle);
                }

                responseCallback?.Invoke(bundleName, assetBundle);
            });
        }

        public void LoadAssetBundlesAsync(List<string> bundleNames, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            CheckIsServiceReady();

            // Deps come before the bundle that needs them, with duplicates dropped; example: [X]
            // where X lists deps [A, B] gives [A, B, X]. Only the directly listed deps are added,
            // not the deps of those deps.
            List<string> bundlesWithDeps = new List<string>();
            foreach(string bundleName in bundleNames)
            {
                AssetMapBundle requestedInfo = AssetMap.GetBundleInfo(bundleName);
                // An unknown name gets no deps but is still added, so the next loop reports it as
                // unknown.
                string[] bundleDeps = requestedInfo != null ? requestedInfo.deps : new string[0];
                foreach (string dep in bundleDeps)
                {
                    if (!bundlesWithDeps.Contains(dep))
                    {
                        bundlesWithDeps.Add(dep);
                    }
                }

                if (!bundlesWithDeps.Contains(bundleName))
                {
                    bundlesWithDeps.Add(bundleName);
                }
            }

            bool didAnyFail = false;
            Dictionary<string, AssetBundle> cachedBundles = new Dictionary<string, AssetBundle>();
            HashSet<AssetMapBundle> bundleInfos = new HashSet<AssetMapBundle>();
            foreach (string bundleName in bundlesWithDeps)
            {
                AssetBundle cachedBundle;
                // Cached bundles skip downloading altogether; only names found in the asset map go
                // on to the factory.
                if (_loadedBundleMap.TryGetValue(bundleName, out cachedBundle) && cachedBundle != null)
                {
                    cachedBundles[bundleName] = cachedBundle;
                }
                else
                {
                    AssetMapBundle bundleInfo = AssetMap.GetBundleInfo(bundleName);
                    if (bundleInfo != null)
                    {
                        bundleInfos.Add(AssetMap.GetBundleInfo(bundleName));
                    }
                    else
                    {
                        AssetBundleUtility.LogError("Requested unknown asset bundle: " + bundleName);
                        didAnyFail = true;
                    }
                }
            }

            // When everything was cached or unknown, the callback runs synchronously, before this
            // method returns.
            if (bundleInfos.Count == 0)
            {
                responseCallback?.Invoke(cachedBundles, didAnyFail ? "requested unknown bundles" : null);
            }
            else
            {
                AssetBundleDownloaderFactory.RequestAssetBundles(bundleInfos, progressCallback, (Dictionary<string, AssetBundle> bundles, string error) =>
                {
                    if (didAnyFail)
                    {
                        // Example: a download failure plus an unknown name gives "failed to
                        // download one or more asset bundles, requested unknown bundles".
                        error = $"{(string.IsNullOrEmpty(error) ? string.Empty : error + ", ")}requested unknown bundles";
                    }

                    // Only non-null bundles are cached and returned, so a bundle that failed is
                    // simply absent from the result map.
                    foreach (KeyValuePair<string, AssetBundle> pair in bundles)
                    {
                        if (pair.Value != null)
                        {
                            if (!_loadedBundleMap.ContainsKey(pair.Key))
                            {
                                // Logged only the first time a bundle enters the cache.
                                Fabric.Crashlytics.Crashlytics.Log("Loaded asset bundle: " + pair.Key);
                            }

                            cachedBundles[pair.Key] = pair.Value;
                            _loadedBundleMap[pair.Key] = pair.Value;
                        }
                    }

                    responseCallback?.Invoke(cachedBundles, error);
                });
            }
        }

        public void UnloadAssetBundle(string bundleName)
        {
            AssetBundle bundle;
            if (_loadedBundleMap.TryGetValue(bundleName, out bundle))
            {
                // Unload(false) frees the bundle but keeps any assets already loaded from it in
                // memory.
                bundle.Unload(false);
                _loadedBundleMap.Remove(bundleName);
            }
        }

        public void UnloadAllAssetBundles()
        {
            // Unity's UnloadAllAssetBundles(false) unloads every loaded bundle in the process, not
            // only those in the map.
            AssetBundle.UnloadAllAssetBundles(false);
            _loadedBundleMap.Clear();
        }

        /// <summary>
        /// Returns null, after logging, when the asset is not in the map or its bundle is not
        /// cached yet; it never starts a load.
        /// </summary>
        public T GetAsset<T>(string assetName) where T : UnityEngine.Object
        {
            CheckIsServiceReady();

            AssetMapBundle bundleInfo;
            if (!AssetMap.TryGetBundleInfoForAsset(assetName, out bundleInfo))
            {
                AssetBundleUtility.LogError("Asset not found in the asset map: " + assetName);
                return null;
            }

            AssetBundle bundle;
            if (!_loadedBundleMap.TryGetValue(bundleInfo.name, out bundle))
            {
                AssetBundleUtility.LogError($"Tried to load asset={assetName} before loading bundle={bundleInfo.name}");
                return null;
            }

            return LoadAssetFromAssetBundle<T>(assetName, bundle);
        }

        public Dictionary<string, T> GetAssets<T>(List<string> assetNames) where T : UnityEngine.Object
        {
            Dictionary<string, T> assetMap = new Dictionary<string, T>();
            foreach (string assetName in assetNames)
            {
                // Assets that could not be loaded are stored with a null value instead of being
                // left out.
                assetMap[assetName] = GetAsset<T>(assetName);
            }

            return assetMap;
        }

        public void GetAssetAsync<T>(string assetName, AssetBundleProgressEvent progressCallback, System.Action<string, T> responseCallback) where T : UnityEngine.Object
        {
            GetAssetsAsync<T>(new List<string> { assetName }, progressCallback, (Dictionary<string, T> assets, string error) =>
            {
                T asset = null;
                if (string.IsNullOrEmpty(error))
                {
                    // Any error for the request, even about another asset or a dependency, makes
                    // this report null.
                    assets.TryGetValue(assetName, out asset);
                }

                responseCallback?.Invoke(assetName, asset);
            });
        }

        public void GetAssetsAsync<T>(List<string> assetNames, AssetBundleProgressEvent progressCallback, System.Action<Dictionary<string, T>, string> responseCallback) where T : UnityEngine.Object
        {
            CheckIsServiceReady();

            bool didAnyFail = false;
            Dictionary<string, AssetMapBundle> assetMap = new Dictionary<string, AssetMapBundle>();
            List<string> bundleList = new List<string>();
            // Assets are grouped by bundle name without repeats; unknown assets are logged, left
            // out and mark the request as failed.
            foreach (string assetName in assetNames)
            {
                AssetMapBundle bundleInfo;
                if (AssetMap.TryGetBundleInfoForAsset(assetName, out bundleInfo))
                {
                    assetMap[assetName] = bundleInfo;
                    if (!bundleList.Contains(bundleInfo.name))
                    {
                        bundleList.Add(bundleInfo.name);
                    }
                }
                else
                {
                    AssetBundleUtility.LogError("Asset not found in the asset map: " + assetName);
                    didAnyFail = true;
                }
            }

            LoadAssetBundlesAsync(bundleList, progressCallback, (Dictionary<string, AssetBundle> loadedBundles, string error) =>
            {
                if (didAnyFail)
                {
                    error = $"{(string.IsNullOrEmpty(error) ? string.Empty : error + ", ")}requested unknown assets";
                }

                Dictionary<string, T> assetLookup = new Dictionary<string, T>();
                foreach (KeyValuePair<string, AssetMapBundle> pair in assetMap)
                {
                    T asset = null;
                    AssetBundle bundle;
                    // Each known asset gets an entry, with a null value when its bundle is missing
                    // from the result; unknown assets get no entry.
                    if (loadedBundles.TryGetValue(pair.Value.name, out bundle))
                    {
                        asset = LoadAssetFromAssetBundle<T>(pair.Key, bundle);
                    }

                    assetLookup[pair.Key] = asset;
                }

                responseCallback?.Invoke(assetLookup, error);
            });
        }

        /// <summary>
        /// A null bundle returns null without logging; a bundle that lacks the asset logs and
        /// returns null.
        /// </summary>
        T LoadAssetFromAssetBundle<T>(string assetName, AssetBundle bundle) where T : UnityEngine.Object
        {
            if (bundle == null)
            {
                return null;
            }

            T asset = bundle.LoadAsset<T>(assetName);
            if (asset == null)
            {
                AssetBundleUtility.LogError("Asset bundle=" + bundle.name + " appears to have loaded correctly but it failed to load asset=" + assetName);
                return null;
            }

            return asset;
        }

        void CheckIsServiceReady()
        {
        }
#endregion
    }
}
