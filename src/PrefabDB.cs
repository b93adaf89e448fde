using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// The game's prefabs by ID: those the asset map puts in a bundle come through the asset bundle
/// service, the others through Resources; null for an ID that has no prefab.
/// </summary>
public static class PrefabDB
{
	/// <summary>
	/// The bundles that ship inside the game, for when their list in Resources can't be read.
	/// </summary>
	public static readonly List<string> CoreAssetBundleNames = new List<string> { "event_shared", "level_event" };

	/// <summary>
	/// A bundled prefab is there only once its bundle is loaded.
	/// </summary>
	public static GameObject GetPrefab(string i_id)
	{
		return isBundled(i_id) ? GGServices.GetAssetBundleService().GetAsset<GameObject>(i_id) : Resources.Load<GameObject>(i_id);
	}

	/// <summary>
	/// Hands the prefab to the callback once it is loaded, with its bundle when it has one.
	/// </summary>
	public static void GetPrefabAsync<T>(string i_id, Action<T> i_callback) where T : UnityEngine.Object
	{
		if (isBundled(i_id))
		{
			GGServices.GetAssetBundleService().GetAssetAsync<T>(i_id, null, (name, asset) => i_callback(asset));
		}
		else
		{
			i_callback(Resources.Load<T>(i_id));
		}
	}

	/// <summary>
	/// Hands every prefab, by ID, to the callback once all are loaded.
	/// </summary>
	public static void GetPrefabsAsync(List<string> i_ids, Action<Dictionary<string, GameObject>> i_callback)
	{
		List<string> bundled = i_ids.FindAll(isBundled);
		Action<Dictionary<string, GameObject>> addUnbundled = prefabs =>
		{
			foreach (string id in i_ids.FindAll(id => !isBundled(id)))
			{
				prefabs[id] = Resources.Load<GameObject>(id);
			}
			i_callback(prefabs);
		};
		if (bundled.Count == 0)
		{
			addUnbundled(new Dictionary<string, GameObject>());
		}
		else
		{
			GGServices.GetAssetBundleService().GetAssetsAsync<GameObject>(bundled, null, (prefabs, error) => addUnbundled(prefabs));
		}
	}

	private static bool isBundled(string i_id)
	{
		IAssetBundleService bundles = GGServices.GetAssetBundleService();
		return bundles != null && bundles.IsReady() && bundles.IsAssetBundled(i_id);
	}
}
