using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// Progress of a bundle request: the fraction done, the bytes so far and the bundle being loaded.
    /// </summary>
    public delegate void AssetBundleProgressEvent(float progress, ulong bytes, string bundleName);

    /// <summary>
    /// One bundle's request is over: the bundle, or null when it failed.
    /// </summary>
    public delegate void AssetBundleLoadedEvent(string bundleName, AssetBundle bundle);

    /// <summary>
    /// A batch of bundles is over: every bundle by name (null for a failed one) and an error, null
    /// when none failed.
    /// </summary>
    public delegate void AssetBundlesLoadedEvent(Dictionary<string, AssetBundle> bundles, string error);

    /// <summary>
    /// The asset bundle service as the game asks it: which assets ship in bundles, loading bundles
    /// and taking assets from them.
    /// </summary>
    public interface IAssetBundleService
    {
        bool IsReady();
        bool IsAssetBundled(string assetName);
        bool IsAssetBundleLoaded(string bundleName);
        AssetMapBundle GetBundleInfoForAsset(string assetName);
        void LoadAssetBundlesAsync(List<string> bundleNames, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback);
        void UnloadAllAssetBundles();
        T GetAsset<T>(string assetName) where T : Object;
        void GetAssetAsync<T>(string assetName, AssetBundleProgressEvent progressCallback, System.Action<string, T> responseCallback) where T : Object;
        void GetAssetsAsync<T>(List<string> assetNames, AssetBundleProgressEvent progressCallback, System.Action<Dictionary<string, T>, string> responseCallback) where T : Object;
    }
}
