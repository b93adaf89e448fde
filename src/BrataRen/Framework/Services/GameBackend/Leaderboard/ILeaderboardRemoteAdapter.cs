/*
 * Declares the contract for a leaderboard backend adapter. The Update overloads fetch a board,
 * with optional index, around-me and social options, and report through a success or error
 * callback. The SetScore overloads submit a score with a status ID, a display name and optional
 * custom data. LeaderboardGBSModule sets Name on each adapter before that adapter's first Update.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Services.GameBackend.Social;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	public interface ILeaderboardRemoteAdapter
	{
        string Name {
			get;
			set;
		}

		void Update (Action i_onSuccess, Action<GameBackendServiceException> i_onError);
		
		void Update (
			Action i_onSuccess,
			Action<GameBackendServiceException> i_onError,
			int i_leaderboardIndex);
		
		void Update (
			Action i_onSuccess,
			Action<GameBackendServiceException> i_onError,
			int i_leaderboardIndex,
			bool i_isAroundMeLeaderboard);
		
		void Update (
			Action i_onSuccess,
			Action<GameBackendServiceException> i_onError,
			int i_leaderboardIndex,
			bool i_isAroundMeLeaderboard,
			bool i_isSocial);
		
		void SetScore (
			int i_score,
			int i_statusID,
			string i_displayName,
			Action i_onSuccess,
			Action<GameBackendServiceException> i_onError);

        void SetScore (
			int i_score,
			int i_statusID,
			string i_displayName,
            object i_customData,
			Action i_onSuccess,
			Action<GameBackendServiceException> i_onError);

		/// <summary>
		/// Read after an Update succeeds; the module passes this adapter itself to its caller's
		/// success callback.
		/// </summary>
		List<Ranking> Rankings { get; }
	}
}
