using System.Collections.Generic;
using BrataRen.Framework.Services.Saves;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using UnityEngine;

/// <summary>
/// The running game: what state it is in and the level being played.
/// </summary>
public class Game : MonoBehaviour
{
	public const string FRIEND_CAMP_LEVEL_ID = "Level_FriendCamp";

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

	/// <summary>
	/// While on, nothing can be bought, with gems or in the store. It is the child mode of the app
	/// config, kept in PlayerPrefs.
	/// </summary>
	public static bool NoPurchaseModeOn
	{
		get { return MergeDragonsAppConfig.CHILD_MODE_ON; }
		set
		{
			MergeDragonsAppConfig.CHILD_MODE_ON = value;
			PlayerPrefs.SetInt("child_mode_on", value ? 1 : 0);
		}
	}

	public static bool CanMakePurchase()
	{
		return !NoPurchaseModeOn;
	}

	public Level CurrentLevel;

	/// <summary>
	/// The cloud save of the player's game; the start initializes it.
	/// </summary>
	public readonly GGCloudSaveManager CloudSaveManager = new GGCloudSaveManager();

	/// <summary>
	/// The level won for the first time most recently, until the world map has made use of it.
	/// </summary>
	public string m_levelIDJustCompletedForFirstTime;

	/// <summary>
	/// The signed-in player; null until one exists.
	/// </summary>
	public Player player;

	/// <summary>
	/// The daily quest, made when the home camp is first loaded.
	/// </summary>
	public DailyQuestManager DailyQuestManager;

	/// <summary>
	/// The camp stands still while time does (the console's TimeScale 0).
	/// </summary>
	public static bool IsSimulationPaused()
	{
		return Time.timeScale == 0f;
	}

	/// <summary>
	/// True in a live event's level.
	/// </summary>
	public static bool InAnEventArea_Type2_ScorePuzzle
	{
		get { return InLevelOrHome && Instance.CurrentLevel.Data.IsEventLevel; }
	}

	public static bool InLevelOrHome
	{
		get { return GameState == GameStateID.InLevel && Instance != null && Instance.CurrentLevel != null; }
	}

	public static bool InAHomeArea
	{
		get { return InLevelOrHome && Instance.CurrentLevel.IsHomeLevel(); }
	}

	/// <summary>
	/// In the player's own camp (a friend's camp being visited is not).
	/// </summary>
	public static bool InHomeCampArea
	{
		get { return InLevelOrHome && Instance.CurrentLevel.IsHomeLevel(); }
	}

	public static bool InAnEventArea
	{
		get { return InLevelOrHome && Instance.CurrentLevel.Data != null && Instance.CurrentLevel.Data.IsEventLevel; }
	}

	public static bool InWorld
	{
		get { return GameState == GameStateID.WorldMap; }
	}

	/// <summary>
	/// True in a frame where the Android back button or Escape was pressed, or while the console's
	/// simulated press is waiting to be used.
	/// </summary>
	public static bool AndroidBackButtonOrESCPressed()
	{
		return Input.GetKeyDown(KeyCode.Escape) || ConsoleCommands.TEST_SimulateAndroidBackButtonPress;
	}

	void Awake()
	{
		Instance = this;
		gameObject.AddComponent<CurrencyStorage_FixUp>();
	}

	void Update()
	{
		if (DailyQuestManager != null)
		{
			DailyQuestManager.Update();
		}
	}

	/// <summary>
	/// Brings back the saved home camp, or lays out the starting camp on a first start, and places
	/// the rewards waiting to be brought home in it.
	/// </summary>
	public void LoadHomeCamp()
	{
		Board.Reset();
		CriticalMassRemoval.SceneChangeCleanup();
		LevelData levelData;
		LevelDataManager.LevelData.TryGetValue(Level.HOME_LEVEL_ID, out levelData);
		CurrentLevel = new Level { ID = Level.HOME_LEVEL_ID, Data = levelData };
		GameState = GameStateID.InLevel;
		InLevel_UIEventHandler.Instance.UpdateTimedEventOfferButton(levelData.IsAHomeArea, levelData.IsEventLevel);
		SaveData_PlayerData data = GGSaveLoad.LoadPlayerData();
		if (DailyQuestManager == null)
		{
			DailyQuestManager = new DailyQuestManager(data != null ? data.dailyQuest : null);
		}
		GGEventManager.OnLoad(data ?? new SaveData_PlayerData());
		if (data != null)
		{
			DiscoveryChain.Discovered = new HashSet<string>(data.discovered);
			BrataRen.MergeDragons.BrataRen.Game.EggBank.GGEggBankManager.LoadEggsFromSaveData(data.eggBankEggs);
			foreach (SaveData_DrawnObject obj in data.campObjects)
			{
				DrawnObject.LoadFromSave_Entity(obj);
			}
		}
		else
		{
			foreach (string[] start in STARTING_CAMP)
			{
				DrawnObject.Create(MatchObjectDefinition.Definitions[start[0]], int.Parse(start[1]), int.Parse(start[2]));
			}
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		SaveLoad.BringHomeRewards();
		DailyQuestManager.OnEnterCamp();
	}

	/// <summary>
	/// Leaves for a friend's camp: the home camp is saved, and the friend's objects are laid out in a
	/// level of their own, which is never saved.
	/// </summary>
	public void LoadFriendCamp(GGUserModel i_friend, GGFriendCamp i_camp)
	{
		Request_LoadWorldMap(false);
		Board.Reset();
		CurrentLevel = new Level { ID = FRIEND_CAMP_LEVEL_ID };
		GameState = GameStateID.InLevel;
		foreach (SaveData_DrawnObject obj in i_camp.Objects)
		{
			DrawnObject.LoadFromSave_Entity(obj);
		}
	}

	void OnApplicationQuit()
	{
		if (InAHomeArea)
		{
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
	}

	/// <summary>
	/// Records the win of the current level, which wins a victory chest, and shows its reward screen
	/// (the challenge victory for a challenge level), which returns to the world map when it is done.
	/// </summary>
	public void LevelCompleted()
	{
		LevelData data = CurrentLevel.Data;
		if (data.TimesWon == 0)
		{
			m_levelIDJustCompletedForFirstTime = CurrentLevel.ID;
		}
		data.TimesWon++;
		VictoryChestManager.AwardChest(VictoryChestManager.k_chestPrefab);
		GGSaveLoad.SaveLevelStats(data.GetSaveDataObject(), CurrentLevel.ID);
		GGCRMOfferHelper.RequestLevelCompletedOffer(CurrentLevel.ID);
		if (data.GetChallengeV2Data() != null)
		{
			InLevel_UIEventHandler.Instance.ShowChallengeVictory(data.GetChallengeV2Data().Reward);
		}
		else
		{
			InLevel_UIEventHandler.Instance.ShowLevelRewards();
		}
	}

	/// <summary>
	/// Leaves the level for the world map, saving the camp when leaving it, and shows the highest
	/// unlocked level in the map's level panel; i_reload enters the map again when already there, so
	/// that it shows changed level data.
	/// </summary>
	public void Request_LoadWorldMap(bool i_reload)
	{
		if (InWorld && !i_reload)
		{
			return;
		}
		if (InAHomeArea)
		{
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		if (CurrentLevel != null)
		{
			DrawnObject.ClearAll();
			CriticalMassRemoval.SceneChangeCleanup();
			CurrentLevel = null;
		}
		GameState = GameStateID.WorldMap;
		WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.Show(WorldMapManager.Instance.GetHighestUnlockedLevel().m_levelID);
	}

	/// <summary>
	/// Leaves the level for the home camp, brought back from its save; i_reload loads the camp again
	/// when already there.
	/// </summary>
	public void Request_LoadHome(bool i_reload)
	{
		if (InAHomeArea && !i_reload)
		{
			return;
		}
		Request_LoadWorldMap(true);
		LoadHomeCamp();
	}

	/// <summary>
	/// Asks whether the player enjoys the game; yes leads to the store's rating prompt.
	/// </summary>
	public void ShowPreRateDialog()
	{
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(I2.Loc.ScriptLocalization.Get("Script/Dialog_PreRate_Title"), I2.Loc.ScriptLocalization.Get("Script/Dialog_PreRate_Body"), I2.Loc.ScriptLocalization.Get("Script/Button_Yes"), I2.Loc.ScriptLocalization.Get("Script/Button_No"), UniRate.Instance.PromptIfNetworkAvailable));
	}

	/// <summary>
	/// Shows the rating question on the world map right after a level's first win; false otherwise.
	/// </summary>
	public bool TryShowRatingDialog()
	{
		if (!InWorld || string.IsNullOrEmpty(m_levelIDJustCompletedForFirstTime))
		{
			return false;
		}
		ShowPreRateDialog();
		return true;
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
		new[] { "Dragon_Nature_1", "2", "3" },
		new[] { "Daily_Chest", "6", "6" }
	};
}

public enum GameStateID
{
	LoadingLevel,
	WorldMap,
	InLevel
}
