namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
	/// <summary>
	/// The victory chests the player holds (bought or traded), saved in the DB.
	/// </summary>
	public static class VictoryChestManager
	{
		private const string k_dbKeyChests = "md__victorychests";

		/// <summary>
		/// Removes every held chest from the save.
		/// </summary>
		public static void DeleteChestsInventory()
		{
			GGServices.GetDB().Remove(k_dbKeyChests);
			GGServices.GetDB().PersistData();
		}
	}
}
