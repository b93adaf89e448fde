using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
	/// <summary>
	/// How many times the player bought each item, by its name, as saved in the DB.
	/// </summary>
	public static class PurchaseHistoryManager
	{
		private const string k_dbKey = "purchase_history";

		public static int GetPurchaseCount(string name)
		{
			string json = GGServices.GetDB().GetString(k_dbKey, null);
			int count = 0;
			if (!string.IsNullOrEmpty(json))
			{
				JsonConvert.DeserializeObject<Dictionary<string, int>>(json).TryGetValue(name, out count);
			}
			return count;
		}
	}
}
