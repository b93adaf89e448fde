/*
 * Data shapes of the asset map: an AssetMapObject holds a version and an array of bundle entries,
 * each with its name, version, crc, size in bytes, asset names and dependency names. GetBundleInfo
 * searches linearly by name and returns the first match or null, while CreateAssetLookupTable maps
 * each asset to its bundle.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.AssetBundles
{
	public class AssetMapBundle
	{
		public string name;
		public uint version;
		public uint crc;
		public ulong bytes;
		public string[] assets;
		public string[] deps;
	}

	public class AssetMapObject
	{
		public long version;
		public AssetMapBundle[] bundles;

		public AssetMapBundle GetBundleInfo(string bundleName)
		{
			foreach (AssetMapBundle bundleInfo in bundles)
			{
				if (bundleInfo.name == bundleName)
				{
					return bundleInfo;
				}
			}

			return null;
		}

		public Dictionary<string, AssetMapBundle> CreateAssetLookupTable()
		{
			Dictionary<string, AssetMapBundle> assetLookupTable = new Dictionary<string, AssetMapBundle>();
			foreach (AssetMapBundle bundleInfo in bundles)
			{
				foreach (string assetName in bundleInfo.assets)
				{
					// When an asset appears in more than one bundle, the bundle listed first wins.
					if (!assetLookupTable.ContainsKey(assetName))
					{
						assetLookupTable.Add(assetName, bundleInfo);
					}
				}
			}

			return assetLookupTable;
		}
	}
}
