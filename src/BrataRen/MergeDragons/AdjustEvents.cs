using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The attribution events, handed to the analytics service with the player's running count.
	/// </summary>
	public static class AdjustEvents
	{
		public static void OnPurchase()
		{
			GGAnalyticsHelper.send("adjust_purchase", new Dictionary<string, string> { { "purchases", InnerMetrics.NumPurchasesMade.ToString() } });
		}
	}
}
