/*
 * Static helpers for the competition event: reward lookup by rank, weighted random item draws for
 * the generator and for the standard and premium spinners, and mapping a score to a level through
 * thresholds. The draws all use the same cumulative-weight scheme. They sum the weights, pick a
 * float from 0 to that sum, and return the first item whose running total exceeds the pick.
 * Several helpers read the current competition through GGEventManager, so a competition definition
 * must exist when they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGCompetitionDefinitionUtils
    {

        public static LeaderboardReward[] GetLeaderboardRewards()
        {
            GGCompetitionDefinition competitionDefinition = GGEventManager.GetCompetitionDefinition();

            return competitionDefinition.GetEventData().leaderboard_rewards;
        }
        
        /// <summary>
        /// Returns the first reward in array order whose ranking_required is greater than the rank.
        /// With thresholds 2, 11 and 51, rank 1 gets the first reward and rank 10 the second. Rank
        /// 60 gets none, which logs a warning and returns null.
        /// </summary>
        public static LeaderboardReward GetRewardFromRank(LeaderboardReward[] leaderboardRewards, int ranking)
        {
            for (int i = 0; i < leaderboardRewards.Length; i++)
            {
                if (ranking < leaderboardRewards[i].ranking_required)
                {
                    return leaderboardRewards[i];
                }
            }
            
            Debug.LogWarningFormat("No rewards found for player at rank: {0}", ranking);

            return null;
        }
        
        /// <summary>
        /// Example: weights 1 and 3 give a total of 4, and a pick of 2.5 passes the first item at a
        /// running total of 1 and stops at the second at 4. With no items, or a pick equal to the
        /// total, no running total exceeds it and the result is an empty string.
        /// </summary>
        public static string GenerateLevelItem()
        {
            GGCompetitionDefinition competitionDefinition = GGEventManager.GetCompetitionDefinition();

            List<GeneratorItem> generatorItems = new List<GeneratorItem>();
            float totalWeight = 0.0f;

            foreach (GeneratorItem item in competitionDefinition.GetEventData().generator_items)
            {
                generatorItems.Add(item);
                
                totalWeight += item.weight;
            }

            float selectedRandom = UnityEngine.Random.Range(0.0f, totalWeight);
            totalWeight = 0;
            
            string selectedItem = string.Empty;
            
            foreach (GeneratorItem generatorItem in generatorItems)
            {
                totalWeight += generatorItem.weight;

                if (totalWeight > selectedRandom)
                {
                    selectedItem = generatorItem.object_id;
                    break;
                }
            }

            Debug.Log("GeneratedItem: " + selectedItem);
            
            return selectedItem;
        }

        /// <summary>
        /// The level passed to each slot draw is one more than the threshold index, so the first
        /// band maps to level 1. Each of the 10 slots is drawn separately, so the same item can
        /// appear in several slots.
        /// </summary>
        public static string[] GenerateStandardSpinnerItems(GGEventCustomData2 data, int score)
        {
            SpinnerItem[] items = data.standard_spinner_items;
            string[] spinnerItems = new string[GGCompetitionDefinition.NUMBER_OF_SPINNER_ITEMS];
            int levelBasedOnScore = GetLevelFromScore(data.level_thresholds, score);

            for (int i = 0; i < spinnerItems.Length; i++)
            {
                spinnerItems[i] = GetItemAtLevelAndSlot(items, levelBasedOnScore + 1, i + 1);
            }
            
            return spinnerItems;
        }

        public static string[] GeneratePremiumSpinnerItems(GGEventCustomData2 data)
        {
            SpinnerItem[] items = data.premium_spinner_items;
            string[] spinnerItems = new string[GGCompetitionDefinition.NUMBER_OF_SPINNER_ITEMS];

            for (int i = 0; i < spinnerItems.Length; i++)
            {
                // Level -1 acts as a wildcard, so premium slots draw from every item in the slot
                // regardless of its level.
                spinnerItems[i] = GetItemAtLevelAndSlot(items, -1, i + 1);
            }
            
            return spinnerItems;
        }
        
        private static string GetItemAtLevelAndSlot(SpinnerItem[] items, int level, int slot)
        {
            List<SpinnerItem> spinnerItems = new List<SpinnerItem>();
            float totalWeight = 0.0f;

            foreach (SpinnerItem item in items)
            {
                if (item.slot != slot)
                {
                    continue;
                }

                // An item is kept when its level equals the requested one or when either side is
                // -1. For example, with level 2, items at levels 2 and -1 are kept and an item at
                // level 3 is skipped.
                if (item.level != level && level != -1 && item.level != -1)
                {
                    continue;
                }
                
                spinnerItems.Add(item);
                
                totalWeight += item.weight;
            }

            float selectedRandom = UnityEngine.Random.Range(0.0f, totalWeight);
            totalWeight = 0;
            
            string selectedItem = string.Empty;
            
            foreach (SpinnerItem spinnerItem in spinnerItems)
            {
                totalWeight += spinnerItem.weight;

                if (totalWeight > selectedRandom)
                {
                    selectedItem = spinnerItem.object_id;
                    break;
                }
            }

            Debug.LogFormat("SelectedItem {0}, level {1}, RandomWeight {2}, Total Weight {3}, Slot{4}", selectedItem, level, selectedRandom, totalWeight, slot);
            
            // An empty result replaces itself with a fixed fallback item. This happens when no
            // item matched the slot and level, or when the pick equals the total weight.
            if (string.IsNullOrEmpty(selectedItem))
            {
                Debug.LogWarning(string.Format("Item not generated at slot: {0}", slot));
                selectedItem = "Dreamflower_3";
            }
            
            return selectedItem;
        }
        
        /// <summary>
        /// Returns the index of the first threshold above the score, or the last index when none
        /// is. With thresholds 100, 300 and 600, a score of 250 gives 1, and both 450 and 700 give
        /// 2; an empty array gives -1.
        /// </summary>
        public static int GetLevelFromScore(int[] thresholds, int score)
        {
            int ret = thresholds.Length - 1;

            for (int i = 0; i < thresholds.Length; i++)
            {
                if (score < thresholds[i])
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        public static LootBundle GetGeneratorLootBundle()
        {
            LootBundle lootBundle = new LootBundle();

            // Makes three independent draws, so the bundle may hold the same item more than once.
            for (int i = 0, n = 3; i < n; i++)
            {
                lootBundle.AddLoot(GenerateLevelItem());
            }
            return lootBundle;
        }
    }
}
