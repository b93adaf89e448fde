using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Drives the daily quest: rolls a quest from the quest sheet (_Data_DailyQuests) for the camp's
	/// progress (its completed camp quests), counts the requested items given from the camp, grants
	/// the reward once enough are given, and rolls a new quest when the day is over. The quest is
	/// saved with the player's data.
	/// </summary>
	public class DailyQuestManager
	{
		private const string k_DataResourceFileName = "_Data_DailyQuests";
		private const double k_questHours = 24;
		private static readonly string[] k_questTextKeys = { "DailyQuest/Text_Help", "DailyQuest/Text_Need" };

		public readonly List<DailyQuestData> QuestData = new List<DailyQuestData>();
		public readonly DailyQuest Quest;

		private int m_shownAvailableCount = -1;

		public DailyQuestManager(SaveData_DailyQuest saveData)
		{
			foreach (ExcelRow row in new ExcelTextDatabase(k_DataResourceFileName).Rows)
			{
				QuestData.Add(new DailyQuestData(row));
			}
			Quest = saveData != null ? new DailyQuest(saveData) : new DailyQuest(true);
		}

		private DailyQuestActiveInfo Active
		{
			get { return Quest.activeQuestInfo; }
		}

		private DateTime QuestEndTime
		{
			get { return Quest.lastRefreshTime.AddHours(k_questHours); }
		}

		/// <summary>
		/// The camp was entered: the feature turns on, and a quest is rolled when the day is over.
		/// </summary>
		public void OnEnterCamp()
		{
			Quest.numOfTimesPlayerEnteredCamp++;
			Quest.isEnabled = Quest.hasFeature;
			Update();
			Save();
		}

		/// <summary>
		/// Once a frame in the camp: a new quest when the day is over, and the quest's progress shown.
		/// </summary>
		public void Update()
		{
			if (!Game.InAHomeArea || !Quest.isEnabled)
			{
				return;
			}
			if (DateTime.UtcNow >= QuestEndTime)
			{
				RollQuest();
			}
			if (GetCountOfRequestedItemAvailableInCamp() != m_shownAvailableCount)
			{
				UpdateProgressUI();
			}
		}

		/// <summary>
		/// Picks a quest by weight among those whose level range holds the camp's progress, the last
		/// quest left out while another can be had.
		/// </summary>
		public void RollQuest()
		{
			int level = GoalManager.AllGoals.Count(g => g.Complete && g.LevelID == Level.HOME_LEVEL_ID);
			List<DailyQuestData> candidates = QuestData.Where(q => q.levelRange.Contains(level)).ToList();
			if (candidates.Count > 1)
			{
				candidates.RemoveAll(q => q.questId == Quest.previousQuestId);
			}
			if (candidates.Count == 0)
			{
				return;
			}
			DailyQuestData picked = Globals.RandomElementWeighted(candidates.ToDictionary(q => q, q => (float)q.weight));
			Quest.activeQuestInfo = new DailyQuestActiveInfo(picked, Globals.RandomElement(new List<string>(k_questTextKeys)));
			Quest.lastRefreshTime = DateTime.UtcNow;
			Quest.playerHasLookedAtQuest = false;
			Save();
			UpdateProgressUI();
		}

		public bool IsCompleted()
		{
			return Active != null && Active.collectedItemCount >= Active.requestedItemCount;
		}

		public bool ShouldShowCompleteQuestButton()
		{
			return IsCompleted();
		}

		/// <summary>
		/// How many of the requested objects stand in the camp now.
		/// </summary>
		public int GetCountOfRequestedItemAvailableInCamp()
		{
			MatchObjectDefinition def = GetRequestedItemDefinition();
			List<DrawnObject> objects;
			if (def == null || !Game.InAHomeArea || !DrawnObject.DrawnObjectLists.TryGetValue(def, out objects))
			{
				return 0;
			}
			return objects.Count(o => o.Verify());
		}

		public int GetRemainingItemCount()
		{
			return Active == null ? 0 : Math.Max(0, Active.requestedItemCount - Active.collectedItemCount);
		}

		/// <summary>
		/// Gives the quest the requested objects that stand in the camp, as many as it still needs.
		/// </summary>
		public void CollectAvailableItemsFromCamp()
		{
			int count = Math.Min(GetCountOfRequestedItemAvailableInCamp(), GetRemainingItemCount());
			if (count <= 0)
			{
				return;
			}
			foreach (DrawnObject obj in DrawnObject.DrawnObjectLists[GetRequestedItemDefinition()].Where(o => o.Verify()).Take(count).ToList())
			{
				obj.DestroyDrawnObject();
			}
			Active.collectedItemCount += count;
			Save();
			UpdateProgressUI();
		}

		/// <summary>
		/// Grants a completed quest's reward in the camp, the bonus by its chance and the eggs Kala
		/// rolls for the egg bank; the next quest comes when the day is over.
		/// </summary>
		public void CompleteQuest()
		{
			if (!IsCompleted())
			{
				return;
			}
			DropInCamp(Active.rewardedItemId, Active.rewardItemCount);
			if (Globals.Chance(Active.bonusChance / 100f))
			{
				DropInCamp(Active.bonusItemId, Active.bonusItemCount);
			}
			if (GGEggBankManager.IsFeatureActive())
			{
				GGEggBankItemDropManager.TrySpawnEggBankItems(GGEggBankItemDropEvent.Kala).ForEach(egg => GGEggBankManager.AddEgg(false));
				GGEggBankManager.ConfirmUpdate();
			}
			Quest.numOfQuestsCompleted++;
			Quest.previousQuestId = Active.questId;
			Quest.activeQuestInfo = null;
			Save();
			UpdateProgressUI();
			InLevel_UIEventHandler.Instance.DailyQuestPanel.Hide();
		}

		private static void DropInCamp(string prefabName, int count)
		{
			for (int i = 0; i < count; i++)
			{
				DrawnObject.CreateAtPointAndSwoopToFreeCell(prefabName, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
			}
		}

		public void OnQuestPopupOpen()
		{
			Quest.playerHasLookedAtQuest = true;
			Save();
		}

		/// <summary>
		/// Shows the quest's progress in the HUD, or hides it while there is no quest.
		/// </summary>
		public void UpdateProgressUI()
		{
			Component_NGUI_DailyQuest_Progress progress = InLevel_UIEventHandler.Instance.DailyQuestProgress;
			m_shownAvailableCount = GetCountOfRequestedItemAvailableInCamp();
			progress.gameObject.SetActive(Active != null);
			if (Active == null)
			{
				return;
			}
			progress.SetItemIcon(Active.requestedItemId);
			progress.SetProgress(Active.collectedItemCount, Active.requestedItemCount);
			progress.ToggleGiveButton(!IsCompleted() && m_shownAvailableCount > 0);
		}

		private static void Save()
		{
			if (Game.InAHomeArea)
			{
				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
			}
		}

		public string GetQuestText()
		{
			return Active.questTextKey;
		}

		public MatchObjectDefinition GetRequestedItemDefinition()
		{
			return Active == null ? null : Definition(Active.requestedItemId);
		}

		public MatchObjectDefinition GetRewardItemDefinition()
		{
			return Active == null ? null : Definition(Active.rewardedItemId);
		}

		private static MatchObjectDefinition Definition(string prefabName)
		{
			MatchObjectDefinition def;
			return prefabName != null && MatchObjectDefinition.Definitions.TryGetValue(prefabName, out def) ? def : null;
		}

		public string GetRequestedItemName()
		{
			return GetRequestedItemDefinition().Name;
		}

		public string GetRewardItemName()
		{
			return GetRewardItemDefinition().Name;
		}

		public string GetRequestItemPrefab()
		{
			return Active.requestedItemId;
		}

		public string GetRewardItemPrefab()
		{
			return Active.rewardedItemId;
		}

		public int GetRequestItemCount()
		{
			return Active.requestedItemCount;
		}

		public int GetCollectedItemCount()
		{
			return Active.collectedItemCount;
		}

		public int GetRewardItemCount()
		{
			return Active.rewardItemCount;
		}

		public float GetBonusChance()
		{
			return Active.bonusChance;
		}

		/// <summary>
		/// How many quests the player has completed.
		/// </summary>
		public int GetNumOfHelp()
		{
			return Quest.numOfQuestsCompleted;
		}

		public string GetTimeRemainingFormatted()
		{
			return Timer.GetDisplayString((float)(QuestEndTime - DateTime.UtcNow).TotalSeconds);
		}
	}
}
