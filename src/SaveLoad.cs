using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Rewards won away from home wait in the DB until entering the home camp brings them home; and
/// wiping every save.
/// </summary>
public static class SaveLoad
{
	private const string k_dbKeyBringHome = "md__bringhomerewards";

	private static List<SaveData_DrawnObject> getBringHomeRewards()
	{
		string saved = GGServices.GetDB().GetString(k_dbKeyBringHome);
		return saved == null ? new List<SaveData_DrawnObject>() : JsonConvert.DeserializeObject<List<SaveData_DrawnObject>>(saved);
	}

	public static void AddItemToSavedBringHomeRewards(string i_prefab)
	{
		AddItemToSavedBringHomeRewards(new SaveData_DrawnObject { prefab = i_prefab });
	}

	public static void AddItemToSavedBringHomeRewards(SaveData_DrawnObject i_item)
	{
		List<SaveData_DrawnObject> rewards = getBringHomeRewards();
		rewards.Add(i_item);
		GGServices.GetDB().SetString(k_dbKeyBringHome, JsonConvert.SerializeObject(rewards), true);
	}

	/// <summary>
	/// Saves the level-end rewards just chosen with those already waiting to be brought home.
	/// </summary>
	public static void SaveBringHomeItems()
	{
		SaveData_BringHome data = Component_NGUI_LevelRewards.GetSaveDataObject();
		if (data != null)
		{
			GGServices.GetDB().SetString(k_dbKeyBringHome, JsonConvert.SerializeObject(data.m_drawnObjectsData), true);
		}
	}

	/// <summary>
	/// The rewards waiting to be brought home; null when none wait.
	/// </summary>
	public static SaveData_BringHome Load_GetBringHomeItems()
	{
		List<SaveData_DrawnObject> rewards = getBringHomeRewards();
		return rewards.Count == 0 ? null : new SaveData_BringHome { m_drawnObjectsData = rewards };
	}

	/// <summary>
	/// Places the rewards waiting to be brought home in the camp and saves it; a reward the full camp
	/// has no cell for keeps waiting.
	/// </summary>
	public static void BringHomeRewards()
	{
		List<SaveData_DrawnObject> rewards = getBringHomeRewards();
		if (rewards.Count == 0)
		{
			return;
		}
		rewards.RemoveAll(reward => DrawnObject.LoadFromSave_Entity(reward) != null);
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		GGServices.GetDB().SetString(k_dbKeyBringHome, JsonConvert.SerializeObject(rewards), true);
	}

	/// <summary>
	/// An object made in a level goes home as a reward ready to use: unlocked, without the level's
	/// progress bar.
	/// </summary>
	public static void ProcessRewardObjectForSave(DrawnObject i_obj)
	{
		i_obj.TryRemoveLock();
		i_obj.DetachProgressBar();
	}

	/// <summary>
	/// Deletes the save files and the DB's saved game state.
	/// </summary>
	public static void DELETE_ALL_SAVES()
	{
		foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.json"))
		{
			if (Path.GetFileName(file) != "db.json")
			{
				File.Delete(file);
			}
		}
		IPersistencyService db = GGServices.GetDB();
		foreach (CurrencyID id in System.Enum.GetValues(typeof(CurrencyID)))
		{
			db.Remove(Currencies.k_dbKeyAmount + id);
			db.Remove(Currencies.k_dbKeyCap + id);
		}
		foreach (Goal goal in GoalManager.AllGoals)
		{
			db.Remove(Goal.k_dbKey + goal.GoalID);
		}
		db.Remove(LevelDataManager.k_dbKeyLevelStars);
		db.Remove(TomeTip.k_dbKeySeen);
		db.Remove(k_dbKeyBringHome);
		db.PersistData();
	}
}
