using System;
using System.Collections.Generic;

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
	/// The level-end screen is done: back to the world map.
	/// </summary>
	public void BringHomeMenuDone()
	{
		Game.Instance.Request_LoadWorldMap(false);
	}

	/// <summary>
	/// Loads the asset bundles the level needs, then calls i_done with the bundles loaded and an
	/// error (null on success). Levels here ship inside the game with no bundles of their own, so
	/// there is nothing to load.
	/// </summary>
	public static void LoadAllRequiredAssetBundlesForLevel(string i_levelID, Action<float, ulong, string> i_progress, Action<List<string>, string> i_done)
	{
		i_done(new List<string>(), null);
	}
}
