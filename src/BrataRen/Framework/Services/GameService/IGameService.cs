/*
 * Declares the game-platform service contract: sign in and sign out, open the achievement and
 * leaderboard screens, post scores, sync player data, and load achievements through callbacks
 * typed with UnityEngine.SocialPlatforms. Rank data is exposed through OnRankAcquired and the
 * PlayerRank and TotalRanks properties.
 */
using BrataRen.Framework.Core;
using System;
using UnityEngine.SocialPlatforms;

namespace BrataRen.Framework.Services.GameService
{
    public interface IGameService : IProvider, IService
    {
        event EventHandler OnAuthenticate;
        event EventHandler<RankContainer> OnRankAcquired;
        bool isAuthenticated { get; }
        int PlayerRank { get; }
        int TotalRanks { get; }

        void Authenticate();
        void SignOut();
        void ShowAchievements();
        void ShowLeaderboard();
        void PostScore(Int64 score);
        void SyncPlayerData();
        void LoadReportedAchievements(System.Action<IAchievement[]> callback);
        void LoadAllAchievements(System.Action<IAchievementDescription[]> callback);
    }
}
