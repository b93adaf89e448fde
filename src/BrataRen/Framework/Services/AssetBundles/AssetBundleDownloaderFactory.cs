/*
 * Loads a set of bundles and shares one AssetBundleDownloader per bundle name, through the static
 * _activeDownloads map, among requests that overlap in time. For each bundle it adds listeners
 * that turn that bundle's progress into overall progress and collect the results. It then starts
 * and awaits the downloaders one after another and drops finished ones from the shared map.
 * Finally it calls responseCallback once with every result and an error string if any bundle came
 * back null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services.AssetBundles
{
    public static class AssetBundleDownloaderFactory
    {
        public static Coroutine RequestAssetBundles(HashSet<AssetMapBundle> bundleDefs, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            return SceneAttachment.AttachCoroutine(RequestAssetBundlesCoroutine(bundleDefs, progressCallback, responseCallback));
        }

        /// <summary>
        /// Keyed by bundle name; an entry stays until a request that used it finds it done after
        /// its own waits.
        /// </summary>
        static Dictionary<string, AssetBundleDownloader> _activeDownloads = new Dictionary<string, AssetBundleDownloader>();
        static IEnumerator RequestAssetBundlesCoroutine(HashSet<AssetMapBundle> bundleDefs, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            int COUNT_REQUEST_FRAMES = 0;
            bool didAnyFail = false;
            ulong currentBytes = 0;
            float totalProgress = 0;
            ulong totalBytes = AssetBundleUtility.GetTotalBytes(bundleDefs);
            Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
            List<AssetBundleDownloader> downloaders = new List<AssetBundleDownloader>();
            foreach (AssetMapBundle bundleDef in bundleDefs)
            {
                AssetBundleDownloader downloader;
                if (!_activeDownloads.TryGetValue(bundleDef.name, out downloader))
                {
                    downloader = new AssetBundleDownloader(bundleDef);
                    // do nothing when the actual requested bundles have arrived - we will handle forwarding the events
                    downloader.AddListeners(null, (string bundleName, AssetBundle bundle) => { });
                    _activeDownloads.Add(bundleDef.name, downloader);
                }

                downloader.AddListeners((float progress, ulong bytes, string name) =>
                {
                    // Example: with 300 total bytes, a finished bundle of 100 bytes and 40 bytes
                    // received of the next, progress is (100 + 40) / 300 ≈ 0.47.
                    totalProgress = (float)(currentBytes + bytes) / totalBytes;
                    progressCallback?.Invoke(totalProgress, currentBytes + bytes, name);
                }, (string bundleName, AssetBundle bundle) =>
                {
                    if (bundle == null)
                    {
                        didAnyFail = true;
                    }

                    loadedBundles[bundleName] = bundle;
                    // Adds the size declared in the asset map, not the bytes actually received, so
                    // later progress starts from completed bundles' full sizes.
                    currentBytes += bundleDef.bytes;
                });

                downloaders.Add(downloader);
            }

            // Each downloader is awaited before the next one is started, so downloads run one at a
            // time unless another request already started them.
            foreach(AssetBundleDownloader downloader in downloaders)
            {
                if (!downloader.isRunning)
                {
                    downloader.Run();
                }

                while (!downloader.isDone)
                {
                    ++COUNT_REQUEST_FRAMES;
                    yield return null;
                }
            }

            foreach(AssetBundleDownloader downloader in downloaders)
            {
                AssetBundleDownloader activeDownloader;
                // The downloader is removed only if it is still the mapped one and is done, so
                // that a later request for the same name creates a new downloader.
                if (_activeDownloads.TryGetValue(downloader.BundleInfo.name, out activeDownloader) && activeDownloader.isDone)
                {
                    _activeDownloads.Remove(downloader.BundleInfo.name);
                }
            }

            // The error text is non-null if any bundle arrived as null; failed bundles still
            // appear in the map with a null value.
            responseCallback?.Invoke(loadedBundles, didAnyFail ? "failed to download one or more asset bundles" : null);
        }
    }
}
