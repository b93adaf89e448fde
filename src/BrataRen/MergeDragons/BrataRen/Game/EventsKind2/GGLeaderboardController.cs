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
    }

    public class GGLeaderboardItemVO
    {
        public string Name;
        public string Score;
    }
}
