/*
 * Simulates the leaderboard adapter in memory with no network: Update fills a fixed list of four
 * sample players plus one current-player ranking and reports success at once, and SetScore edits
 * that current-player object in place. Because the same object sits in the list, a score set after
 * Update shows up on the next read of Rankings. That getter sorts the list and renumbers ranks
 * from 1 on every access. The only error paths are an unset Name on Update and a serialization
 * failure in the custom-data SetScore.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend.Social;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	/// <summary>
	/// A mock Leaderboard remote adapter that simulates an actual remote leaderboard adapter's behavior.
	/// </summary>
	public class MockLeaderboardRemoteAdapter : ILeaderboardRemoteAdapter
	{
		#region PRIVATE_FIELDS

		List<Ranking> _rankings;

		/// <summary>
		/// Shared instance that is added to the list on each Update; SetScore mutates it, so its
		/// edits survive later Update calls, which reuse this object rather than rebuilding it.
		/// </summary>
		Ranking _currentPlayersRanking;

		#endregion

		#region CTOR

		public MockLeaderboardRemoteAdapter ()
		{
			_rankings = new List<Ranking> ();
			// Starts at rank 5 with score 0, after the four samples, until the Rankings getter
			// renumbers the list.
			_currentPlayersRanking = new Ranking (5, "Player Name", 0, 2, true);
		}

		#endregion

		#region GETTER_SETTERS

		public string Name { get; set;}

		/// <summary>
		/// Gets the leaderboard as a list of rankings.
		/// </summary>
		public List<Ranking> Rankings {
			get { 
				// Order comes from Ranking's own comparison; each read reorders the shared list,
				// so any caller holding the returned reference sees it change.
				_rankings.Sort ();

				for (int i = 0; i < _rankings.Count; i++) {
					_rankings [i].Rank = i + 1;
				}

				return _rankings;
			}
		}

		#endregion

		#region INTERFACE_IMPLEMENTATION

		public void Update (Action onSuccess, Action<GameBackendServiceException> onError)
		{
			// Index and around-me flags are accepted but have no effect in the mock.
			Update(onSuccess, onError, 0, false);
		}

		public void Update (Action onSuccess, Action<GameBackendServiceException> onError, int leaderboardIndex)
		{
			Update(onSuccess, onError, leaderboardIndex, false);
		}

		public void Update (Action onSuccess, Action<GameBackendServiceException> onError, int leaderboardIndex, bool isAroundMeLeaderboard)
		{
			if (Name == null || Name == string.Empty) {
				onError.Invoke(new GameBackendServiceException("You must set a name for the leaderboard before updating its content."));
				return;
			}

			_rankings.Clear ();
			// Each Add goes through the getter, so the list is re-sorted and renumbered before
			// every insertion; the ranks passed here are overwritten on the next read.
			Rankings.Add (new Ranking (1, "Player #1", 100, 2, false));
			Rankings.Add (new Ranking (2, "Player #2", 80, 2, false));
			Rankings.Add (new Ranking (3, "Player #3", 75, 2, false));
			Rankings.Add (new Ranking (4, "Player #4", 60, 2, false));
			Rankings.Add (_currentPlayersRanking);

			onSuccess.Invoke ();

		}

		public void Update(Action onSuccess, Action<GameBackendServiceException> onError, int leaderboardIndex, bool isAroundMeLeaderboard, bool isSocial)
		{
			if (Name == null || Name == string.Empty) {
				onError.Invoke(new GameBackendServiceException("You must set a name for the leaderboard before updating its content."));
				return;
			}

			_rankings.Clear();

			var rankings1 = new Ranking(1, "Player #1", 100, 2, false); 
			var rankings2 = new Ranking(2, "Player #2", 80, 2, false);
			var rankings3 = new Ranking(3, "Player #3", 75, 2, false);
			var rankings4 = new Ranking(4, "Player #4", 60, 2, false);

			if (isSocial)
			{
				rankings1.SocialUser = new SocialUser("1", "Player #1", true);
				rankings2.SocialUser = new SocialUser("2", "Player #2", false);
				rankings3.SocialUser = new SocialUser("3", "Player #3", false);
				rankings4.SocialUser = new SocialUser("4", "Player #4", false);
				// This assignment stays on the shared object, so later non-social updates still
				// carry it.
				_currentPlayersRanking.SocialUser = new SocialUser("5", "Player Name", true);
			}

			Rankings.Add(rankings1);
			Rankings.Add(rankings2);
			Rankings.Add(rankings3);
			Rankings.Add(rankings4);

			Rankings.Add(_currentPlayersRanking);
			onSuccess();
		}


		public void SetScore(int score, int statusID, string displayName, Action onSuccess, Action<GameBackendServiceException> onError)
		{
			_currentPlayersRanking.Score = score;
			_currentPlayersRanking.StatusID = statusID;
			_currentPlayersRanking.PlayerName = displayName;
			onSuccess.Invoke();
		}

		public void SetScore(int score, int statusID, string displayName, System.Object customData, Action onSuccess, Action<GameBackendServiceException> onError) {
			_currentPlayersRanking.Score = score;
			_currentPlayersRanking.StatusID = statusID;
			_currentPlayersRanking.PlayerName = displayName;

			try
			{
				// Serialized only to surface a failure and the JSON is discarded; the ranking
				// fields above are already changed when onError runs.
				GSJson.To(customData);
			}
			catch (Exception ex)
			{
				onError.Invoke(new GameBackendServiceException(ex.Message));
				return;
			}

			onSuccess.Invoke();
		}

		#endregion
	}
}
