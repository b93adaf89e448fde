/*
 * Holds the rolled details of the current daily quest. One constructor rolls a new quest from its
 * DailyQuestData, picking a request amount, one reward item and one bonus item at random. The
 * other restores the already rolled values from a save, so reloading never rerolls them.
 */
using BrataRen.MergeDragons;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class DailyQuestActiveInfo
    {
        public string questId;

        public string questTextKey;

        public string requestedItemId;
        public int requestedItemCount;
        /// <summary>
        /// Starts at zero for a new quest; only the save constructor sets it otherwise.
        /// </summary>
        public int collectedItemCount = 0;

        public string rewardedItemId;
        public int rewardItemCount;

        public float bonusChance;
        public string bonusItemId;
        public int bonusItemCount;

        public DailyQuestActiveInfo(DailyQuestData data, string questTextKey)
        {
            this.questTextKey = questTextKey;
            questId = data.questId;

            requestedItemId = data.requestedItemId;
            requestedItemCount = data.requestItemCount.Random();

            rewardedItemId = GetRandomLootItem(data.rewardLootTable);
            rewardItemCount = data.rewardItemCount;

            // Scaled to a percentage, so a data chance of 0.25 is stored as 25; the save
            // constructor copies this scaled value without scaling it again.
            bonusChance = data.bonusChance * 100f;
            bonusItemId = GetRandomLootItem(data.bonusLootTable);
            bonusItemCount = data.bonusItemCount;
        }

        public DailyQuestActiveInfo(SaveData_DailyQuest saveData)
        {
            questId = saveData.questId;
            questTextKey = saveData.questTextKey;

            requestedItemId = saveData.requestedItemId;
            requestedItemCount = saveData.requestedItemCount;
            collectedItemCount = saveData.collectedItemCount;

            rewardedItemId = saveData.rewardedItemId;
            rewardItemCount = saveData.rewardItemCount;

            bonusChance = saveData.bonusChance;
            bonusItemId = saveData.bonusItemId;
            bonusItemCount = saveData.bonusItemCount;
        }

        public override string ToString()
        {
            return $"QuestId: {questId}, QuestTextKey: {questTextKey}, RequestedItemId: {requestedItemId}, RequestedItemCount: {requestedItemCount}, CollectedItemCount: {collectedItemCount}, RewardedItemId: {rewardedItemId}, RewardItemCount: {rewardItemCount}, BonusChance: {bonusChance}, BonusItemId: {bonusItemId}, BonusItemCount: {bonusItemCount}";
        }

        private string GetRandomLootItem(LootTable lootTable)
        {
            List<string> lootItems = lootTable.GetAllLoots();
            // Unity's integer Random.Range excludes the maximum, so the index runs from 0 to Count
            // minus one; an empty loot list makes the indexer throw.
            return lootItems[Random.Range(0, lootItems.Count)];
        }
    }
}
