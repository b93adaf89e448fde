using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The home camp's sync file, "Level_Home": the player's save (SaveData_PlayerData).
	/// </summary>
	public static class SyncData_Level
	{
		/// <summary>
		/// A camp without objects holds no progress.
		/// </summary>
		public static bool HasData(GGSyncObject data)
		{
			List<object> objects = data.GetValue("campObjects") as List<object>;
			return objects != null && objects.Count > 0;
		}
	}

	/// <summary>
	/// The sync file of the player's dragons, "_ownedMonsters": their camp objects under "monsters".
	/// </summary>
	public static class SyncData_OwnedMonsters
	{
		public static bool HasData(GGSyncObject data)
		{
			List<object> monsters = data.GetValue("monsters") as List<object>;
			return monsters != null && monsters.Count > 0;
		}
	}

	/// <summary>
	/// The wallet's sync file, "_wallet" (SaveData_Wallet).
	/// </summary>
	public class SyncData_Wallet : GGSyncObject
	{
		public enum Keys
		{
			emblems,
			stone,
			premium,
			energy,
			cap_emblems,
			cap_stone,
			cap_premium,
			cap_energy
		}
	}
}
