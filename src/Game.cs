using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using UnityEngine;

/// <summary>
/// The running game: what state it is in and the level being played.
/// </summary>
public class Game : MonoBehaviour
{
	public static Game Instance { get; private set; }

	public static GameStateID GameState { get; set; }

	/// <summary>
	/// How many open screens close on the Android back button or Escape.
	/// </summary>
	public static int NumAndroidBackButtonHandlersShowing { get; set; }

	/// <summary>
	/// Whether the dragon book marks a breed mergeable only when five of a kind are ready.
	/// </summary>
	public static bool PreferDragonMerge5 { get; set; }

	public Level CurrentLevel;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Brings back the saved home camp, or lays out the starting camp on a first start.
	/// </summary>
	public void LoadHomeCamp()
	{
		Board.Reset();
		SaveData_PlayerData data = GGSaveLoad.LoadPlayerData();
		if (data != null)
		{
			DiscoveryChain.Discovered = new HashSet<string>(data.discovered);
			foreach (SaveData_DrawnObject obj in data.campObjects)
			{
				DrawnObject.LoadFromSave_Entity(obj);
			}
			return;
		}
		foreach (string[] start in STARTING_CAMP)
		{
			DrawnObject.Create(MatchObjectDefinition.Definitions[start[0]], int.Parse(start[1]), int.Parse(start[2]));
		}
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	void OnApplicationQuit()
	{
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	/// <summary>
	/// The objects of a new player's camp: prefab and cell.
	/// </summary>
	private static readonly string[][] STARTING_CAMP =
	{
		new[] { "Dragon_Wonder_1", "1", "1" },
		new[] { "Dragon_Wonder_1", "2", "1" },
		new[] { "Dragon_Wonder_1", "3", "1" },
		new[] { "Egg_Nature", "1", "3" },
		new[] { "Dragon_Nature_1", "2", "3" }
	};
}

public enum GameStateID
{
	LoadingLevel,
	WorldMap,
	InLevel
}
