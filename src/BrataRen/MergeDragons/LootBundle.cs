using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The objects that an object (a chest, an orb) gives when it is opened, by prefab name.
	/// </summary>
	public class LootBundle
	{
		public readonly List<string> PrefabLoot = new List<string>();

		/// <summary>
		/// Objects given with records of their own (and loot of their own, as an egg in a bank).
		/// </summary>
		public readonly List<SaveData_DrawnObject> InstanceLoot = new List<SaveData_DrawnObject>();

		public bool HasPrefabLoot
		{
			get { return PrefabLoot.Count > 0; }
		}

		public bool HasLoot
		{
			get { return HasPrefabLoot || InstanceLoot.Count > 0; }
		}

		public void AddLoot(SaveData_DrawnObject i_object)
		{
			InstanceLoot.Add(i_object);
		}

		public void Clear()
		{
			PrefabLoot.Clear();
			InstanceLoot.Clear();
		}

		public SaveData_LootBundle GetSaveDataObject()
		{
			return new SaveData_LootBundle { m_instanceLoot = new List<SaveData_DrawnObject>(InstanceLoot), m_lootPrefabNames = new List<string>(PrefabLoot) };
		}

		public static LootBundle FromSaveData(SaveData_LootBundle i_data)
		{
			var bundle = new LootBundle();
			bundle.InstanceLoot.AddRange(i_data.m_instanceLoot);
			bundle.PrefabLoot.AddRange(i_data.m_lootPrefabNames);
			return bundle;
		}

		/// <summary>
		/// True when the loot is a level's reward.
		/// </summary>
		public bool IsLevelReward;

		public void AddLoot(string i_prefabName)
		{
			PrefabLoot.Add(i_prefabName);
		}
	}
}
