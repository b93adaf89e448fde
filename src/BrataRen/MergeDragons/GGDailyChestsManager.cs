using System;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The daily chest: when the next one unlocks, kept in the DB.
	/// </summary>
	public static class GGDailyChestsManager
	{
		private const string k_dbKeyNextChest = "md__dailychest_next";

		/// <summary>
		/// Makes the next chest due now.
		/// </summary>
		public static void FastForwardToNextChest()
		{
			GGServices.GetDB().SetLong(k_dbKeyNextChest, DateTime.UtcNow.Ticks, true);
		}
	}
}
