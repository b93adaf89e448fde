/*
 * Data classes that JsonUtility fills from the live event's custom JSON; field names follow the
 * JSON keys. The Serializable attribute is what lets JsonUtility fill the nested item arrays.
 */
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2 {
    [System.Serializable]
    public class GGEventCustomData2: GGEventCustomData
    {
        public string leaderboard_key;
        public string live_event_id;
        public SpinnerItem[] standard_spinner_items;
        public SpinnerItem[] premium_spinner_items;
        /// <summary>
        /// Score bounds scanned in order by GetLevelFromScore; the first one above the score picks
        /// the level.
        /// </summary>
        public int[] level_thresholds;
        public LeaderboardReward[] leaderboard_rewards;
        public GeneratorItem[] generator_items;
    }

    [System.Serializable]
    public class SpinnerItem
    {
        public string object_id;
        public float weight;
        public int level;
        public int slot;
    }

    [System.Serializable]
    public class LeaderboardReward
    {
        public string object_id;
        public int quantity;
        public int tier;
        /// <summary>
        /// Compared by GetRewardFromRank, which takes the first reward whose value exceeds the
        /// player's rank.
        /// </summary>
        public int ranking_required;
    }

    [System.Serializable]
    public class GeneratorItem
    {
        public string object_id;
        public float weight;
    }
}
