using UnityEngine;
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Context;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	/// <summary>
	/// Game backend module that exposes leaderboards through remote adapters, one for each board.
	/// </summary>
	public class LeaderboardGBSModule : AbstractGameBackendServiceModule
	{
		ILeaderboardRemoteAdapter adapter;
		String gameBackendAdapter;
		// Each board's adapter, made at its first request.
		Dictionary<String, ILeaderboardRemoteAdapter> boardAdapters;
		
		public LeaderboardGBSModule ()
		{}
		
		public override void Awake ()
		{
			// The adapter type comes from context data. A missing or non-string value gives null,
			// and the factory then falls back to the mock adapter.
			gameBackendAdapter = Context.Context.GetInstance().GetData ("ctx/gamebackend", "gameBackendAdapter") as String;
			adapter = LeaderboardRemoteAdapterFactory.GetLeaderboardAdapter (gameBackendAdapter);
			boardAdapters = new Dictionary<String, ILeaderboardRemoteAdapter> ();
			
			status = EnumModuleStatus.AWAKE;
			if (logger != null) {
				logger.Info ("GameBackendService Leaderboard module is awake!");
			}
		}
		
		public override void Start ()
		{
			status = EnumModuleStatus.STARTED;
			if (logger != null) {
				logger.Info ("GameBackendService Leaderboard module is started!");
			}
		}
		
		public override void Destroy ()
		{
			// After Destroy, GetLeaderboard reports "Leaderboard is not enabled." through onError.
			adapter = null;
			
			status = EnumModuleStatus.DESTROYED;
			if (logger != null) {
				logger.Info ("GameBackendService Leaderboard module is destroyed!");
			}
		}
        
        /// <summary>
        /// Gets the leaderboard.
        /// </summary>
        /// <param name="leaderboardName">Leaderboard name.</param>
        /// <param name="onSuccess">On success function, returns the specific leaderboard remote adapter.</param>
        /// <param name="onError">On error callback function.</param>
        /// <param name="leaderboardIndex">Leaderboard index, defaults to 0</param>
        /// <param name="isAroundMeLeaderboard">If set to <c>true</c> is around me leaderboard.</param>
        /// <param name="isSocial">If set to <c>true</c> is social leaderboard.</param>
		public void GetLeaderboard(
			String leaderboardName,
			Action<ILeaderboardRemoteAdapter> onSuccess,
			Action<GameBackendServiceException> onError,
			int leaderboardIndex = 0,
			bool isAroundMeLeaderboard = false,
			bool isSocial = false)
		{
			// onError is invoked directly without a null check, so callers must pass a non-null
			// error callback.
			if (adapter == null) {
				onError (new GameBackendServiceException ("Leaderboard is not enabled."));
				return;
			}

			// Each board has its own adapter, so overlapping requests for different boards keep their
			// own name and rankings.
			ILeaderboardRemoteAdapter boardAdapter;
			if (!boardAdapters.TryGetValue (leaderboardName ?? String.Empty, out boardAdapter)) {
				boardAdapter = boardAdapters [leaderboardName ?? String.Empty] = LeaderboardRemoteAdapterFactory.GetLeaderboardAdapter (gameBackendAdapter);
				boardAdapter.Name = leaderboardName;
			}
			// onSuccess receives the board's adapter itself, so its Rankings reflect whichever
			// Update of that board finished last.
			boardAdapter.Update(() => onSuccess(boardAdapter), onError, leaderboardIndex, isAroundMeLeaderboard, isSocial);
		}
	}
}
