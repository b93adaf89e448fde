using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The attribution events, handed to the analytics service with the player's running count.
	/// </summary>
	public static class AdjustEvents
	{
		/// <summary>
		/// Counts a chest opened with gems; the 5th and the 7th are reported, each once.
		/// </summary>
		public static void OnChestOpenedWithGem()
		{
			InnerMetrics.ChestOpenWithGem++;
			if (InnerMetrics.ChestOpenWithGem >= 5 && !InnerMetrics.EventSent5PlusChestsOpenedWithGem)
			{
				InnerMetrics.EventSent5PlusChestsOpenedWithGem = true;
				GGAnalyticsHelper.send("adjust_chests_opened_with_gem_5", new Dictionary<string, string>());
			}
			if (InnerMetrics.ChestOpenWithGem >= 7 && !InnerMetrics.EventSent7PlusChestsOpenedWithGem)
			{
				InnerMetrics.EventSent7PlusChestsOpenedWithGem = true;
				GGAnalyticsHelper.send("adjust_chests_opened_with_gem_7", new Dictionary<string, string>());
			}
		}

		public static void OnPurchase()
		{
			GGAnalyticsHelper.send("adjust_purchase", new Dictionary<string, string> { { "purchases", InnerMetrics.NumPurchasesMade.ToString() } });
		}
	}
}
