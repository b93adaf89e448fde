using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// An alarm clock placed on a camp object; its bonus is sold under a store id.
	/// </summary>
	public class GGAlarmClock
	{
		public string id;
		public string storeId;
		public ulong attachedDrawnObjectGuid;
		public bool bonusPurchased;
	}

	/// <summary>
	/// The camp's alarm clocks, found by the store id of their bonus.
	/// </summary>
	public static class GGAlarmClockManager
	{
		private static readonly List<GGAlarmClock> s_alarmClocks = new List<GGAlarmClock>();

		public static GGAlarmClock GetAlarmClockWithStoreId(string i_storeId)
		{
			return s_alarmClocks.Find(a => a.storeId == i_storeId);
		}

		/// <summary>
		/// Marks the bonus of the clock sold under this store id as bought.
		/// </summary>
		public static void OnPurchaseAlarm(string i_storeId)
		{
			GGAlarmClock alarmClock = GetAlarmClockWithStoreId(i_storeId);
			if (alarmClock != null)
			{
				alarmClock.bonusPurchased = true;
			}
		}
	}
}
