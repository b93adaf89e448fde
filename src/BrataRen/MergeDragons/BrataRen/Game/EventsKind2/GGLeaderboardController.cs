using System;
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
    }

    public class GGLeaderboardItemVO
    {
        public string Name;
        public string Score;
    }
}
