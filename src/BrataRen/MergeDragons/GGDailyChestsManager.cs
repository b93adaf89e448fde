using System;
using System.Linq;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The daily chest: it unlocks a day after the last one was collected (the first a day after the
	/// first start), and collecting it drops the contents of that day's chest (DailyChestDefinition:
	/// its loot table) around it. When it unlocks and how many were collected are kept in the DB.
	/// </summary>
	public static class GGDailyChestsManager
	{
		private const string k_dbKeyNextChest = "md__dailychest_next";
		private const string k_dbKeyChestsCollected = "md__dailychest_collected";
		private static readonly TimeSpan k_timeBetweenChests = TimeSpan.FromHours(24);

		private static DateTime NextChestTime
		{
			get
			{
				long ticks = GGServices.GetDB().GetLong(k_dbKeyNextChest);
				if (ticks == 0)
				{
					ticks = (DateTime.UtcNow + k_timeBetweenChests).Ticks;
					GGServices.GetDB().SetLong(k_dbKeyNextChest, ticks, true);
				}
				return new DateTime(ticks, DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// Makes the next chest due now.
		/// </summary>
		public static void FastForwardToNextChest()
		{
			GGServices.GetDB().SetLong(k_dbKeyNextChest, DateTime.UtcNow.Ticks, true);
		}

		/// <summary>
		/// The time until the chest unlocks; negative once it is unlocked.
		/// </summary>
		public static TimeSpan GetTimeUntilDailyChestUnlocked()
		{
			return NextChestTime - DateTime.UtcNow;
		}

		public static bool IsDailyChestUnlocked()
		{
			return GetTimeUntilDailyChestUnlocked() <= TimeSpan.Zero;
		}

		/// <summary>
		/// The part of the wait still to go, from 1 just after a chest was collected to 0 (below 0
		/// once unlocked).
		/// </summary>
		public static float GetFractionOfTimeLeft()
		{
			return (float)(GetTimeUntilDailyChestUnlocked().TotalSeconds / k_timeBetweenChests.TotalSeconds);
		}

		public static int GetTotalChestsCollected()
		{
			return GGServices.GetDB().GetInt(k_dbKeyChestsCollected);
		}

		/// <summary>
		/// The chest that the next collection gives.
		/// </summary>
		public static DailyChestDefinition GetNextChest()
		{
			return DailyChestDefinition.GetChestDefinitionAfterDays(GetTotalChestsCollected());
		}

		/// <summary>
		/// Collects an unlocked chest: its contents, with the egg bank's eggs that a daily chest
		/// drops, land on the free cells nearest the chest's object, and the wait for the next one
		/// starts. False while the chest is locked.
		/// </summary>
		public static bool CollectDailyChest(DrawnObject i_chest)
		{
			if (!IsDailyChestUnlocked())
			{
				return false;
			}
			foreach (string loot in Globals.TryGetLoot(GetNextChest().ChestId).GetAllLoots().Concat(GGEggBankItemDropManager.TrySpawnEggBankItems(GGEggBankItemDropEvent.DailyChest)))
			{
				DrawnObject.CreateAtPointAndSwoopToFreeCell(loot, i_chest.Position2D);
			}
			GGServices.GetDB().SetInt(k_dbKeyChestsCollected, GetTotalChestsCollected() + 1, false);
			GGServices.GetDB().SetLong(k_dbKeyNextChest, (DateTime.UtcNow + k_timeBetweenChests).Ticks, true);
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
			return true;
		}
	}
}
