using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The game's analytics events, handed to the analytics service.
	/// </summary>
	public static class GGAnalyticsHelper
	{
		public static void SendUIEvent(string i_screen, string i_action)
		{
			send("ui", new Dictionary<string, string> { { "screen", i_screen }, { "action", i_action } });
		}

		public static void SendFriendsEvent(string i_event, string i_servogramId, string i_tag)
		{
			send("friends", new Dictionary<string, string> { { "event", i_event }, { "servogram_id", i_servogramId }, { "tag", i_tag } });
		}

		/// <summary>
		/// How many items of each level the player has, per breed.
		/// </summary>
		public static void SendDragonBookEvent(Dictionary<string, int[]> i_countsPerBreed)
		{
			var parameters = new Dictionary<string, string>();
			foreach (KeyValuePair<string, int[]> breed in i_countsPerBreed)
			{
				parameters[breed.Key] = string.Join(",", breed.Value);
			}
			send("dragon_book", parameters);
		}

		private static void send(string i_eventName, Dictionary<string, string> i_parameters)
		{
			IAnalyticsService analytics = ServiceLocator.Instance.GetService<IAnalyticsService>();
			if (analytics != null)
			{
				analytics.TrackEvent(i_eventName, i_parameters);
			}
		}
	}
}
