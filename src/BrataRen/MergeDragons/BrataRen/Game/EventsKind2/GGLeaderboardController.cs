using System;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    /// <summary>
    /// Kept so scenes that still reference it load; it only reports an error on wake.
    /// </summary>
    public class GGLeaderboardController : Singleton<GGLeaderboardController>
    {
        public static string PlayerName = string.Empty;

        void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }

        /// <summary>
        /// Reads the leaderboard through the game backend's leaderboard module; a failure is logged
        /// and the callback is not called.
        /// </summary>
        public void GetLeaderboardScores(string leaderboardKey, Action<ILeaderboardRemoteAdapter> onSuccess)
        {
            GGServices.GetGameBackendService().GetModule<LeaderboardGBSModule>().GetLeaderboard(leaderboardKey, onSuccess,
                error => Debug.LogWarning("Could not read the leaderboard " + leaderboardKey + ": " + error.Message));
        }

        /// <summary>
        /// Posts the player's score to the leaderboard through the game backend's leaderboard module;
        /// a failure is logged.
        /// </summary>
        public static void SetPlayerScore(string leaderboardKey, int score)
        {
            Action<GameBackendServiceException> onError = error => Debug.LogWarning("Could not post the score to the leaderboard " + leaderboardKey + ": " + error.Message);
            GGServices.GetGameBackendService().GetModule<LeaderboardGBSModule>().GetLeaderboard(leaderboardKey,
                leaderboard => leaderboard.SetScore(score, 0, PlayerName, () => { }, onError), onError);
        }
    }

    public class GGLeaderboardItemVO
    {
        public string Name;
        public string Score;
    }
}
