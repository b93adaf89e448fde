using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// A level being played: its ID, its data and the points scored in it.
/// </summary>
public class Level
{
	public const string HOME_LEVEL_ID = "Level_Home";

	public int Points;
	public string ID;
	public LevelData Data;

	public bool IsHomeLevel()
	{
		return ID == HOME_LEVEL_ID;
	}

	/// <summary>
	/// An orb on the board holding the objects: made of the first, with the others as its treasures.
	/// </summary>
	public static DrawnObject CreateLevelLootOrb(List<SaveData_DrawnObject> i_objects)
	{
		DrawnObject orb = LootOrb.Create(i_objects[0].prefab);
		LootOrb loot = orb.GetComponent<LootOrb>();
		foreach (SaveData_DrawnObject obj in i_objects.Skip(1))
		{
			loot.AddTreasure(obj.prefab);
		}
		orb.CustomLootBundle.IsLevelReward = true;
		return orb;
	}

	/// <summary>
	/// Drops the orb on the free cell nearest the middle of the screen.
	/// </summary>
	public static void DropLevelLootOrb(DrawnObject i_orb)
	{
		Globals.SwoopDropToMetaCell(i_orb, Board.Instance.GetClosestMetaCellToScreenCenter(), i_orb.Position2D);
	}

	/// <summary>
	/// The level-end screen is done: back to the world map.
	/// </summary>
	public void BringHomeMenuDone()
	{
		Game.Instance.Request_LoadWorldMap(false);
	}

	/// <summary>
	/// Loads the asset bundles the level needs, then calls i_done with the bundles loaded and an
	/// error (null on success): the bundle that the asset map puts the level's own asset in, with its
	/// dependencies, once the map is loaded. A level that no bundle holds ships inside the game.
	/// </summary>
	public static void LoadAllRequiredAssetBundlesForLevel(string i_levelID, Action<float, ulong, string> i_progress, Action<List<string>, string> i_done)
	{
		SceneAttachment.AttachCoroutine(loadAllRequiredAssetBundlesForLevel(i_levelID, i_progress, i_done));
	}

	private static IEnumerator loadAllRequiredAssetBundlesForLevel(string i_levelID, Action<float, ulong, string> i_progress, Action<List<string>, string> i_done)
	{
		IAssetBundleService bundles = GGServices.GetAssetBundleService();
		yield return new WaitUntil(bundles.IsReady);
		AssetMapBundle levelBundle = bundles.GetBundleInfoForAsset(i_levelID);
		if (levelBundle == null)
		{
			i_done(new List<string>(), null);
			yield break;
		}
		bundles.LoadAssetBundlesAsync(new List<string> { levelBundle.name }, (progress, bytes, bundleName) => i_progress(progress, bytes, bundleName),
			(loaded, error) => i_done(loaded.Where(b => b.Value != null).Select(b => b.Key).ToList(), error));
	}
}
