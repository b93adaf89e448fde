using System;
using Newtonsoft.Json.Linq;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The current event's gacha: its definition as the event sent it and how long the gacha stays
	/// locked between free draws.
	/// </summary>
	public static class GGGachaManager
	{
		private static TimeSpan s_unlockPeriod;
		private static JObject s_definition;

		public static void SetGachaUnlockPeriod(TimeSpan i_period)
		{
			s_unlockPeriod = i_period;
		}

		public static void SetGachaDefinition(JObject i_definition)
		{
			s_definition = i_definition;
		}
	}
}
