namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The daily quest as it is saved with the player's data; the quest fields count only while
	/// hasActiveQuest is set.
	/// </summary>
	public class SaveData_DailyQuest
	{
		public int numOfTimesPlayerEnteredCamp;
		public int numOfQuestsCompleted;
		public bool isEnabled;
		public bool hasFeature;
		public bool playerHasLookedAtQuest;
		public long lastRefreshTime;
		public string previousQuestId;

		public bool hasActiveQuest;
		public string questId;
		public string questTextKey;
		public string requestedItemId;
		public int requestedItemCount;
		public int collectedItemCount;
		public string rewardedItemId;
		public int rewardItemCount;
		public float bonusChance;
		public string bonusItemId;
		public int bonusItemCount;
	}
}
