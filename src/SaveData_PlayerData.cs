using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;

/// <summary>
/// One object of the camp save.
/// </summary>
public class SaveData_DrawnObject
{
	public ulong guid;
	public string prefab;
	public int x;
	public int y;
	public string firstName;
	/// <summary>True when the cost to open the object by tapping it is already paid.</summary>
	public bool m_onTapCostPaid;
	/// <summary>What a spawner on the object may still spawn; null for an object without one.</summary>
	public int? spawnChargesLeft;
	public SaveData_ObjectLabelComponent m_objectLabel;
	/// <summary>True when the object holds loot of its own, kept in m_customLootData.</summary>
	public bool m_exists_customLootBundle;
	public SaveData_LootBundle m_customLootData;
	/// <summary>An orb's treasures; null for an object that is no orb.</summary>
	public List<string> orbTreasures;
}

/// <summary>
/// The loot an object holds: objects with their own records, and prefabs by name.
/// </summary>
public class SaveData_LootBundle
{
	public List<SaveData_DrawnObject> m_instanceLoot = new List<SaveData_DrawnObject>();
	public List<string> m_lootPrefabNames = new List<string>();
}

/// <summary>
/// The player's save: the objects of the home camp and every object ever had.
/// </summary>
public class SaveData_PlayerData
{
	public List<SaveData_DrawnObject> campObjects = new List<SaveData_DrawnObject>();
	public List<string> discovered = new List<string>();
	/// <summary>
	/// The records of every live event the player has seen.
	/// </summary>
	public List<SaveData_Event> eventsData = new List<SaveData_Event>();
	/// <summary>
	/// The eggs in the egg bank, by prefab.
	/// </summary>
	public List<string> eggBankEggs = new List<string>();
	/// <summary>
	/// The daily quest; null in a save made before it existed.
	/// </summary>
	public SaveData_DailyQuest dailyQuest;

	/// <summary>
	/// The player's data as it stands now.
	/// </summary>
	public static SaveData_PlayerData GetSaveDataObject()
	{
		SaveData_PlayerData data = new SaveData_PlayerData
		{
			campObjects = DrawnObject.GuidMap.Values.Where(o => !o.Dead).OrderBy(o => o.GUID).Select(DrawnObject.Create_SaveData).ToList(),
			discovered = DiscoveryChain.Discovered.ToList(),
			eggBankEggs = BrataRen.MergeDragons.BrataRen.Game.EggBank.GGEggBankManager.CollectedEggs.Select(e => e.Name).ToList(),
			dailyQuest = Game.Instance != null && Game.Instance.DailyQuestManager != null ? Game.Instance.DailyQuestManager.Quest.GetSaveDataObject() : null
		};
		GGEventManager.OnSave(data);
		return data;
	}
}
