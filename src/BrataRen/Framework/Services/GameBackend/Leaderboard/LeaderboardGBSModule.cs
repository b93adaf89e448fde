using UnityEngine;
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Context;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	/// <summary>
	/// Game backend module that exposes leaderboards through one shared remote adapter.
	/// </summary>
	public class LeaderboardGBSModule : AbstractGameBackendServiceModule
	{
		ILeaderboardRemoteAdapter adapter;
		
		public LeaderboardGBSModule ()
		{}
		
		public override void Awake ()
		{
			// The adapter type comes from context data. A missing or non-string value gives null,
			// and the factory then falls back to the mock adapter.
			String gameBackendAdapter = Context.Context.GetInstance().GetData ("ctx/gamebackend", "gameBackendAdapter") as String;
			adapter = LeaderboardRemoteAdapterFactory.GetLeaderboardAdapter (gameBackendAdapter);
			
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

			// Only one adapter instance exists, so setting Name changes it for every caller. Two
			// overlapping requests for different boards can receive each other's name and
			// rankings.
			adapter.Name = leaderboardName;
			// onSuccess receives the shared adapter itself, so its Rankings reflect whichever
			// Update finished last.
			adapter.Update(() => onSuccess(adapter), onError, leaderboardIndex, isAroundMeLeaderboard, isSocial);
		}
	}
}
