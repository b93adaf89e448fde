/*
 * Builds one quest definition from a spreadsheet row. It reads each value by its column header and
 * resolves the reward and bonus loot IDs to loot tables once, at load.
 */
using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons
{
    public class DailyQuestData
    {
        public string questId;

        public RangeI levelRange;
        public int weight;

        public string requestedItemId;
        /// <summary>
        /// A range that DailyQuestActiveInfo rolls once per quest with its Random method.
        /// </summary>
        public RangeI requestItemCount;

        public string rewardLootID;
        public LootTable rewardLootTable;
        public int rewardItemCount;

        public float bonusChance;
        public string bonusLootID;
        public LootTable bonusLootTable;
        public int bonusItemCount;

        public DailyQuestData(ExcelRow excelRow) 
        {
            questId = (string)excelRow["Quest ID"];

            levelRange = (RangeI)excelRow["Level Range"];
            weight = (int)excelRow["Weight"];

            requestedItemId = (string)excelRow["Requested Item ID"];
            requestItemCount = (RangeI)excelRow["Requested Amount Range"];

            rewardLootID = (string)excelRow["Reward 1 ID"];
            rewardLootTable = Globals.TryGetLoot(rewardLootID);
            rewardItemCount = (int)excelRow["Reward 1 Amount"];

            // Kept as read from the sheet; DailyQuestActiveInfo multiplies it by 100 when a quest
            // is rolled.
            bonusChance = (float)excelRow["Bonus Chance"];
            bonusLootID = (string)excelRow["Bonus Reward ID"];
            bonusLootTable = Globals.TryGetLoot(bonusLootID);
            bonusItemCount = (int)excelRow["Bonus Reward Amount"];
        }
    }
}
