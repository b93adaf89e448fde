/*
 * Holds the state of a score puzzle booster: the active booster type, the two picks for a swap and
 * the prefab IDs for the three boosters. On wake it only logs a deprecation error.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGBoostersController : Singleton<GGBoostersController>
    {
        public const string ShovelPrefabID = "ScorePuzzle_Booster_Shovel";
        public const string BombPrefabID = "ScorePuzzle_Booster_Bomb";
        public const string SwapperPrefabID = "ScorePuzzle_Booster_Swapper";

        public GGBoosterType state = GGBoosterType.None;
        public DrawnObject firstSelectionForSwap = null;
        public MatchObjectDefinition secondSelectionForSwap = null;

        void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }
    }
}
