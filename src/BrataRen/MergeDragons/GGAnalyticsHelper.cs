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
