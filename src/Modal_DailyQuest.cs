/*
 * Fills and opens the daily quest giver popup from the game's DailyQuestManager. Show reads the
 * requested and reward item definitions and, if either is missing, records a Crashlytics custom
 * exception and stops. Otherwise it sets the labels, progress bar, buttons and icons, plays the
 * transition and then notifies the manager. The give-now and collect-reward handlers forward
 * straight to the manager and do not redraw the popup themselves.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using I2.Loc;
using Fabric.Crashlytics;
using System;

public class Modal_DailyQuest : MonoBehaviour {

	public UILabel							questTextLabel;

	public UILabel							requestedItemNameLabel;
	public UILabel							requestedItemLevelLabel;
	public Component_NGUI_DrawnObjectIcon	requestedItemIcon;
	public UILabel							requestedItemCountLabel;
	public UILabel							requestedItemProgressLabel;
	public UISprite							requestedItemProgressBarImage;
	public UIButton							giveNowButton;

	public UILabel							rewardItemNameLabel;
	public UILabel							rewardItemLevelLabel;
	public Component_NGUI_DrawnObjectIcon	rewardItemIcon;
	public UILabel							rewardItemCountLabel;

	public UILabel							bonusChanceLabel;
	public UILabel							kalaHelpCountLabel;

	public GameObject						timeRemainingContainer;
	public UILabel							timeRemainingLabel;
	public UIButton 						collectRewardButton;

	public int								initialProgressBarSize;

	public Component_NGUI_UITransition		transition;

	/// <summary>
	/// Read through Game.Instance on every access rather than cached.
	/// </summary>
	private DailyQuestManager questManager
	{
		get { return Game.Instance.DailyQuestManager; }
	}

	public void Show()
	{
		MatchObjectDefinition requestedItemDefinition = questManager.GetRequestedItemDefinition ();
		MatchObjectDefinition rewardItemDefinition = questManager.GetRewardItemDefinition ();

		// With missing data nothing is shown and the popup keeps whatever it displayed before.
		if (requestedItemDefinition == null || rewardItemDefinition == null) {
			Crashlytics.RecordCustomException("KalaItemException", "Kala's trying to show an object with no data", Environment.StackTrace);
			return;
		}

		questTextLabel.text = ScriptLocalization.Get (questManager.GetQuestText());

		requestedItemNameLabel.text = questManager.GetRequestedItemName ();
		requestedItemLevelLabel.text = requestedItemDefinition.HasVisibleLevel ? "(" + requestedItemDefinition.GetVisibleLevelText() + ")" : string.Empty;
		requestedItemCountLabel.text = "x" + questManager.GetRequestItemCount().ToString ();
		SetProgressLabel();
		// Width scales with progress: size 200 with 3 of 8 collected gives FloorToInt(200 * 3 / 8)
		// = 75. The float cast makes the division fractional.
		requestedItemProgressBarImage.width = Mathf.FloorToInt ((float)initialProgressBarSize * questManager.GetCollectedItemCount () / questManager.GetRequestItemCount ());
		// Give Now appears only when the camp holds at least one requested item.
		giveNowButton.gameObject.SetActive (questManager.GetCountOfRequestedItemAvailableInCamp() > 0);

		rewardItemNameLabel.text = questManager.GetRewardItemName ();
		rewardItemLevelLabel.text = rewardItemDefinition.HasVisibleLevel ? "(" + rewardItemDefinition.GetVisibleLevelText() + ")" : string.Empty;
		rewardItemCountLabel.text = "x" + questManager.GetRewardItemCount ().ToString ();

		bonusChanceLabel.text = questManager.GetBonusChance().ToString() + "%";
		kalaHelpCountLabel.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_YourHelp, questManager.GetNumOfHelp());

		// Time remaining and the collect button exclude each other, both driven by
		// ShouldShowCompleteQuestButton.
		timeRemainingContainer.SetActive (!questManager.ShouldShowCompleteQuestButton());
		collectRewardButton.gameObject.SetActive (questManager.ShouldShowCompleteQuestButton());
		timeRemainingLabel.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, questManager.GetTimeRemainingFormatted());

		DrawnObject.CreateIcon_ForNGUI(questManager.GetRequestItemPrefab(), requestedItemIcon);
		DrawnObject.CreateIcon_ForNGUI(questManager.GetRewardItemPrefab(), rewardItemIcon);

		transition.Show ();

		// The manager is notified only after every field is set and the transition has started.
		questManager.OnQuestPopupOpen();
	}

	private void SetProgressLabel()
	{
		// A completed quest shows the localized complete text instead of a count such as "3/8".
		if (questManager.IsCompleted())
		{
			requestedItemProgressLabel.text = ScriptLocalization.Script.Daily_Quest_Complete;
		}
		else
		{
			requestedItemProgressLabel.text = questManager.GetCollectedItemCount().ToString() + "/" + questManager.GetRequestItemCount().ToString();
		}
	}

	public void Hide()
	{
		transition.Hide ();
	}

	public void OnGiveNow()
	{
		Game.Instance.DailyQuestManager.CollectAvailableItemsFromCamp ();
	}

	public void OnCollectReward()
	{
		Game.Instance.DailyQuestManager.CompleteQuest ();
	}
}
