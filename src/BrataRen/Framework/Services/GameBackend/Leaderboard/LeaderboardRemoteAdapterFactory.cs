/*
 * Chooses the leaderboard adapter for a backend type. Only the exact string "Gamesparks" yields
 * the GameSparks adapter; any other value, null included, is logged and gets a mock adapter.
 */
using System;
using BrataRen.Framework.Services.GameBackend.Leaderboard;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	public static class LeaderboardRemoteAdapterFactory
	{
		public static ILeaderboardRemoteAdapter GetLeaderboardAdapter(String type = null)
		{
			if ("Gamesparks" == type) {
				return new GameSparksLeaderboardRemoteAdapter ();
			}

			GameBackendService.LogMock("[LeaderboardRemoteAdapterFactory] Using the mock adapter for the leaderboard.");
			//default behavior
			return new MockLeaderboardRemoteAdapter ();
		}
	}
}
