using System;
using System.Linq;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
	/// <summary>
	/// The victory chests the player holds, won by winning levels and saved in the DB: a row of
	/// slots, some empty. One chest unlocks at a time, the others wait their turn in slot order; an
	/// unlocked chest is ready to collect, and gems open a waiting or unlocking one at once.
	/// </summary>
	public static class VictoryChestManager
	{
		private const string k_dbKeyChests = "md__victorychests";
		public const int chestCount = 4;
		public const string k_chestPrefab = "VictoryChest";

		/// <summary>
		/// Raised when a chest comes or goes.
		/// </summary>
		public static event Action UpdatedChests;

		/// <summary>
		/// The slots as saved, with the next waiting chest set unlocking when none is.
		/// </summary>
		public static VictoryChestVO[] chestsInventory
		{
			get
			{
				string json = GGServices.GetDB().GetString(k_dbKeyChests, null);
				VictoryChestVO[] chests = string.IsNullOrEmpty(json) ? Enumerable.Range(0, chestCount).Select(i => new VictoryChestVO()).ToArray() : JsonConvert.DeserializeObject<VictoryChestVO[]>(json);
				VictoryChestVO next = chests.FirstOrDefault(c => c.IsNotEmpty() && !c.IsUnlocking());
				if (next != null && !chests.Any(c => c.IsUnlocking() && !c.IsReady()))
				{
					next.m_unlockStartTicks = GGServices.GetTimerService().UtcNow().Ticks;
					save(chests);
				}
				return chests;
			}
		}

		/// <summary>
		/// Puts a chest won in the first empty slot; with every slot full, no chest is won.
		/// </summary>
		public static void AwardChest(string i_chestPrefabName)
		{
			VictoryChestVO[] chests = chestsInventory;
			VictoryChestVO empty = chests.FirstOrDefault(c => !c.IsNotEmpty());
			if (empty == null)
			{
				return;
			}
			empty.m_chestPrefabName = i_chestPrefabName;
			save(chests);
			UpdatedChests?.Invoke();
		}

		/// <summary>
		/// Reports the chest collected; with i_remove it also leaves its slot.
		/// </summary>
		public static void CollectChest(int i_index, bool i_remove)
		{
			VictoryChestVO[] chests = chestsInventory;
			GGAnalyticsHelper.send("victory_chest", new System.Collections.Generic.Dictionary<string, string> { { "step", "collect" }, { "chest", chests[i_index].m_chestPrefabName } });
			if (!i_remove)
			{
				return;
			}
			chests[i_index] = new VictoryChestVO();
			save(chests);
			UpdatedChests?.Invoke();
		}

		/// <summary>
		/// "2 h 5 min 9 s"; under an hour, minutes and seconds.
		/// </summary>
		public static string FormatTimeSpanWithUnits(TimeSpan i_time)
		{
			return Timer.GetDisplayString((float)i_time.TotalSeconds);
		}

		/// <summary>
		/// Removes every held chest from the save.
		/// </summary>
		public static void DeleteChestsInventory()
		{
			GGServices.GetDB().Remove(k_dbKeyChests);
			GGServices.GetDB().PersistData();
		}

		private static void save(VictoryChestVO[] i_chests)
		{
			GGServices.GetDB().SetString(k_dbKeyChests, JsonConvert.SerializeObject(i_chests), true);
		}
	}
}
