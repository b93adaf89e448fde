/*
 * Keeps a player's daily-quest progress and converts it to and from SaveData_DailyQuest. A fresh
 * instance sets only hasFeature; the save constructor copies each field back and rebuilds the
 * active quest when one was saved. GetSaveDataObject does the reverse, flattening activeQuestInfo
 * into the same save object behind a hasActiveQuest flag. A field added to one direction therefore
 * needs adding to the other.
 */
using System;

namespace BrataRen.MergeDragons
{
    public class DailyQuest
    {
        public int numOfTimesPlayerEnteredCamp = 0;

        public int numOfQuestsCompleted = 0;

        public bool isEnabled = false;

        public bool hasFeature = false;

        public bool playerHasLookedAtQuest = false;

        public DailyQuestActiveInfo activeQuestInfo = null;

        /// <summary>
        /// The 1970 default lies within the Windows file-time range, which starts in 1601, so
        /// ToFileTimeUtc can convert it on save.
        /// </summary>
        public DateTime lastRefreshTime = new DateTime(1970, 1, 1);

        public string previousQuestId = string.Empty;

        public DailyQuest(bool hasFeature)
        {
            this.hasFeature = hasFeature;
        }

        public DailyQuest(SaveData_DailyQuest saveData)
        {
            this.hasFeature = saveData.hasFeature;
            
            this.numOfTimesPlayerEnteredCamp = saveData.numOfTimesPlayerEnteredCamp;
            this.numOfQuestsCompleted = saveData.numOfQuestsCompleted;
            this.isEnabled = saveData.isEnabled;
            this.playerHasLookedAtQuest = saveData.playerHasLookedAtQuest;
            // The save stores the time as a UTC file-time tick count, and it is restored here with
            // Kind set to Utc.
            this.lastRefreshTime = DateTime.FromFileTimeUtc(saveData.lastRefreshTime);
            this.previousQuestId = saveData.previousQuestId;

            // Without a saved active quest, activeQuestInfo stays null and the quest fields of
            // saveData are ignored.
            if (saveData.hasActiveQuest)
            {
                activeQuestInfo = new DailyQuestActiveInfo(saveData);
            }
        }

        public SaveData_DailyQuest GetSaveDataObject()
        {
            SaveData_DailyQuest saveData = new SaveData_DailyQuest();
            saveData.numOfTimesPlayerEnteredCamp = numOfTimesPlayerEnteredCamp;
            saveData.numOfQuestsCompleted = numOfQuestsCompleted;
            saveData.isEnabled = isEnabled;
            saveData.hasFeature = hasFeature;
            saveData.playerHasLookedAtQuest = playerHasLookedAtQuest;
            saveData.lastRefreshTime = lastRefreshTime.ToFileTimeUtc();
            saveData.previousQuestId = previousQuestId;

            // The flag records whether a quest exists; when it is false, the quest fields keep
            // their defaults in the save.
            saveData.hasActiveQuest = activeQuestInfo != null;
            if (saveData.hasActiveQuest)
            {
                saveData.questId = activeQuestInfo.questId;
                saveData.questTextKey = activeQuestInfo.questTextKey;
                saveData.requestedItemId = activeQuestInfo.requestedItemId;
                saveData.requestedItemCount = activeQuestInfo.requestedItemCount;
                saveData.collectedItemCount = activeQuestInfo.collectedItemCount;
                saveData.rewardedItemId = activeQuestInfo.rewardedItemId;
                saveData.rewardItemCount = activeQuestInfo.rewardItemCount;
                saveData.bonusChance = activeQuestInfo.bonusChance;
                saveData.bonusItemId = activeQuestInfo.bonusItemId;
                saveData.bonusItemCount = activeQuestInfo.bonusItemCount;
            }

            return saveData;
        }

        public override string ToString()
        {
            // A null activeQuestInfo prints as empty text; otherwise its own ToString is used.
            return string.Format(@"NumOfTimesPlayerEnteredCamp: {0}, NumOfQuestsCompleted: {1}, IsEnabled: {2}, PlayerHasLookedAtQuest: {3}, LastRefreshTime: {4}, ActiveQuestInfo: {5}, PreviousQuestId: {6}", numOfTimesPlayerEnteredCamp, numOfQuestsCompleted, isEnabled, playerHasLookedAtQuest, lastRefreshTime, activeQuestInfo, previousQuestId);
        }
    }
}
