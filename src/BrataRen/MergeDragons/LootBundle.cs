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
		/// True when the loot is a level's reward.
		/// </summary>
		public bool IsLevelReward;

		public void AddLoot(string i_prefabName)
		{
			PrefabLoot.Add(i_prefabName);
		}
	}
}
