/*
 * Static helpers for the asset bundle classes. They build platform-specific file names, paths and
 * the endpoint URL, decide whether downloads are allowed, and check whether a bundle ships with
 * the app with a matching crc. They also sum bundle sizes, clear caches and write tagged log
 * lines. _endpointUrl, _bakedAssetMap and _bakedAssetBundleNames are computed on first use and
 * kept in static fields from then on, so later changes to their sources are not picked up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using BrataRen.Framework.Context;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.AssetBundles
{
    public static class AssetBundleUtility
    {
        static string ASSET_MAP = "assetmap";
        const string ASSET_MAP_EXT = ".json";

        static string _endpointUrl;
        static bool _forceDisableDownloads;

        static AssetMapObject _bakedAssetMap;
        static List<string> _bakedAssetBundleNames;
        const string BakedBundleListFilename = "include_bundles";

        /// <summary>
        /// Example: on Android this gives "assetmap_a.json" and on iOS "assetmap_i.json".
        /// </summary>
        public static string GetAssetMapFilename() { return string.Format("{0}_{1}{2}", ASSET_MAP, GetPlatformSuffix(), ASSET_MAP_EXT); }
        public static string GetAssetMapFilenameWithoutExtension() { return string.Format("{0}_{1}", ASSET_MAP, GetPlatformSuffix()); }

        public static string EndPointUrl
        {
            get
            {
                // Computed once: the endpoint comes from context data, or from a built-in default
                // if that data is missing, and the platform name is appended, e.g.
                // "<endpoint>/Android".
                if (string.IsNullOrEmpty(_endpointUrl))
                {
                    object data = Context.Context.GetInstance().GetData("ctx/assetbundleservice", "endpointurl");
                    
                    string endpoint = data != null ? data as string : "https://assets.example";
                    _endpointUrl = $"{endpoint}/{GetPlatformName()}";
                }
                return _endpointUrl;
            }
        }

        public static string GetPlatformName() { return GetPlatformForAssetBundles(Application.platform); }

        static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            // Any other platform, the Unity editor included, shows an error and returns null, so
            // paths and names built from it lack the platform part.
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    GuiManager.ErrorMessage("Unsupported asset bundle platform: " + platform);
                    return null;
            }
        }

        public static string GetPlatformSuffix() { return GetPlatformSuffixForAssetBundles(Application.platform); }

        static string GetPlatformSuffixForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "a";
                case RuntimePlatform.IPhonePlayer:
                    return "i";
                default:
                    GuiManager.ErrorMessage("Unsupported asset bundle platform: " + platform);
                    return null;
            }
        }

        public static void ForceDisableDownloads(bool force) { _forceDisableDownloads = force; }

        /// <summary>
        /// Forcing downloads off or having no network reachability always disables downloads;
        /// otherwise either config flag enables them.
        /// </summary>
        public static bool IsAssetBundleDownloadEnabled()
        {
            if (_forceDisableDownloads)
            {
                return false;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            return MergeDragonsAppConfig.ASSET_BUNDLE_ENABLED || MergeDragonsAppConfig.IN_BUNDLE_TEST;
        }

        /// <summary>
        /// The service's bundles are unloaded only in play mode; Unity's download cache and the
        /// AssetMap cache are cleared in every case.
        /// </summary>
        public static void ClearCache()
        {
            if (Application.isPlaying)
            {
                GGServices.GetAssetBundleService().UnloadAllAssetBundles();
            }
            
            Caching.ClearCache();
            AssetMap.ClearCache();
        }

        /// <summary>
        /// A name missing from the asset map counts as 0 bytes; example: sizes 100 and 50 plus an
        /// unknown name give 150.
        /// </summary>
        public static ulong GetTotalBytes(IEnumerable<string> bundleNames) { return bundleNames.Aggregate(0UL, (total, next) => total + (AssetMap.GetBundleInfo(next)?.bytes ?? 0)); }
        public static ulong GetTotalBytes(IEnumerable<AssetMapBundle> bundleDefs) { return bundleDefs.Aggregate(0UL, (total, next) => total + (next?.bytes ?? 0)); }

        public static string GetPathToStreamingAssetsBundle(string bundleName)
        {
            return Path.Combine(Application.streamingAssetsPath, GetPlatformName(), bundleName);
        }

        static string GetPathToBakedBundleList()
        {
            // A project-relative path, read only outside play mode.
            return Path.Combine("Assets", "Resources", BakedBundleListFilename + ".txt");
        }

        /// <summary>
        /// Read once and cached. In play mode it comes from a Resources text asset and outside play
        /// mode from the project file. Empty lines and lines starting with '#' are dropped.
        /// </summary>
        public static List<string> GetBakedAssetBundleNames()
        {
            if (_bakedAssetBundleNames == null)
            {
                string[] lines = null;
                if (Application.isPlaying)
                {
                    TextAsset assetText = Resources.Load<TextAsset>(BakedBundleListFilename);
                    if (assetText != null)
                    {
                        // Splitting on all three line-ending styles yields the same list whichever
                        // endings the file uses.
                        lines = assetText.text.Split(new[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
                    }
                }
                else
                {
                    string path = GetPathToBakedBundleList();
                    if (File.Exists(path))
                    {
                        lines = File.ReadAllLines(path);
                    }
                }

                // Use the hard coded list if it doesn't work (e.g. first run)
                if (lines == null)
                {
                    lines = PrefabDB.CoreAssetBundleNames.ToArray();
                }

                _bakedAssetBundleNames = lines.Where((string line) => !string.IsNullOrEmpty(line) && !line.StartsWith("#")).ToList();
            }

            return _bakedAssetBundleNames;
        }

        /// <summary>
        /// A bundle counts as shipped with the app only when the asset map in Resources has an
        /// entry with the same name and crc and the name is also in the shipped bundle list.
        /// </summary>
        public static bool IsAssetBundleBaked(AssetMapBundle bundleInfo)
        {
            if (_bakedAssetMap == null)
            {
                _bakedAssetMap = AssetMap.GetAssetMapFromResources();
            }

            // While the Resources map cannot be loaded, it is looked up again on each call and
            // every bundle counts as not shipped.
            AssetMapBundle bakedBundlInfo = _bakedAssetMap == null ? null : _bakedAssetMap.GetBundleInfo(bundleInfo.name);
            if (bakedBundlInfo != null && bakedBundlInfo.crc == bundleInfo.crc)
            {
                List<string> bakedAssetBundleNames = GetBakedAssetBundleNames();
                if (bakedAssetBundleNames.Contains(bundleInfo.name))
                {
                    return true;
                }
            }

            return false;
        }

        public static void LogException(System.Exception error, string message)
        {
            Debug.LogError($"({Time.time}) [AssetBundleService] {message}\n{error}");
        }

        public static void LogError(string message)
        {
            Debug.LogError($"({Time.time}) [AssetBundleService] {message}");
        }

        /// <summary>
        /// With Conditional, calls to this method, argument building included, are removed from
        /// builds that do not define ADHOC.
        /// </summary>
        [System.Diagnostics.Conditional("ADHOC")]
        public static void LogWarningAdhoc(string message)
        {
            Debug.LogWarning($"({Time.time}) [AssetBundleService] {message}");
        }

        [System.Diagnostics.Conditional("ADHOC")]
        public static void LogAdhoc(string message)
        {
            Debug.Log($"({Time.time}) [AssetBundleService] {message}");
        }

        /// <summary>
        /// Calls are removed, arguments included, from builds that do not define UNITY_EDITOR.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogEditor(string message)
        {
            Debug.Log($"({Time.time}) [AssetBundleService] {message}");
        }
    }
}
