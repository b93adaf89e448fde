using I2.Loc;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// End-of-event dialog that offers the next unreached reward tier for premium currency.
/// </summary>
public class Component_NGUI_ModalLiveEvent_EventOver : Component_NGUI_ModalLiveEvent
{
	public UISprite ProgressFillPreviewImage;
	public UILabel EventOverItemDescription;
	public UILabel ButtonDescription;

	private string rewardId;
	private int purchaseCost;
	bool hasItemBeenAwarded;
	private int pointsToNextItem;
	private SaveData_Event eventSaveData;
	private float fractionalProgressInTier;
	private string eventName;

	/// <summary>
	/// The save data is stored only after the inner init, which does not read it.
	/// </summary>
	public void InitEventEnd(SaveData_Event eventSaveData)
	{
		InitEventEnd(eventSaveData.m_eventName, eventSaveData.m_rewardIds, eventSaveData.m_rewardProgressThresholds, eventSaveData.m_eventProgress);
		this.eventSaveData = eventSaveData;
	}

	private void InitEventEnd(string eventName, string[] rewardIds, int[] tierSegments, int eventProgress)
	{
		progressFullWidth = progressContainer.width - 26 /* account for start of progress bar */;
		InitProgressDividers(tierSegments, true);
		InitRewards(rewardIds, false, false);

		titleLabel.text = string.Format(ScriptLocalization.Script.Thanksgiving_End_of_Event_Title, eventName);
		resourceIcon.gameObject.SetActive(false);
		this.eventName = eventName;

		// Figure out point values needed for the next reward
		int rewardIndex = -1;
		int progressWithinRewardTier = 0;
		int fullRewardTierProgressThreshold = 0;
		// Thresholds are cumulative and must be ascending; the first one above the progress picks
		// the tier. With thresholds 100, 250 and progress 180, the tier is index 1, its span is
		// 150 and progress within it is 80.
		for (int i = 0; i < tierSegments.Length; ++i)
		{
			if (eventProgress < tierSegments[i])
			{
				rewardIndex = i;
				int previousSegmentProgress = i == 0 ? 0 : tierSegments[i - 1];
				fullRewardTierProgressThreshold = tierSegments[i] - previousSegmentProgress;
				progressWithinRewardTier = eventProgress - previousSegmentProgress;
				break;
			}
		}
		SetProgress(rewardIndex, progressWithinRewardTier, fullRewardTierProgressThreshold);
		// With the example numbers this is 70 points still needed.
		pointsToNextItem = fullRewardTierProgressThreshold - progressWithinRewardTier;
		// The share of the tier reached: 80 / 150 gives 0.53.
		fractionalProgressInTier = (float)progressWithinRewardTier / fullRewardTierProgressThreshold;

		// Figure out preview progress value
		// Preview progress value is 1 dvider further than current
		ProgressFillPreviewImage.width = Mathf.FloorToInt(dividerDistance * (rewardIndex + 1));
		// Move the bar to the left to correct for center animator
		ProgressFillPreviewImage.transform.localPosition = new Vector2(- progressFullWidth / 2f + ProgressFillPreviewImage.width / 2f, 0);

		// Set the cost of purchasing the reward item
		rewardId = rewardIds[rewardIndex];
		var def = MatchObjectDefinition.Definitions[rewardId];
		EventOverItemDescription.text = string.Format(ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer1, def.Name);
		// The price is 15% of the missing points, rounded up: 70 points gives ceil(10.5) = 11.
		purchaseCost = Mathf.CeilToInt((float)(fullRewardTierProgressThreshold - progressWithinRewardTier) * 0.15f);
		ButtonDescription.text = purchaseCost.ToString();

		// Reset the up-sell state
		hasItemBeenAwarded = false;
	}

	/// <summary>
	/// Charges premium currency and grants the previewed item, at most once per InitEventEnd.
	/// </summary>
	public void OnPurchaseClicked()
	{
		// Double-click protection
		if (hasItemBeenAwarded)
		{
			return;
		}

        // When the player can't afford it, the not-enough-currency prompt is shown and nothing is
        // charged.
        if (!Currencies.CanAfford(CurrencyID.Premium, purchaseCost))
		{
            Currencies.ShowNotEnoughPremiumCurrency(false, false);
			return;
		}

        Currencies.Charge(CurrencyID.Premium, purchaseCost);
        AwardExtraReward();
        // The flag is set only after the charge and the grant, and it blocks a second purchase.
        hasItemBeenAwarded = true;

        // Analytics
        GGAnalyticsHelper.SendEconSpendEvent(
            CurrencyID.Premium,
            BrataRen.MergeDragons.EnumEconSpendType.EVENT_FINAL_ITEM,
            eventName,
            item_id: null,
            quantity: -1,
            amountSpent: purchaseCost
        );
	}

	public void OnCloseClicked()
	{
		// Closing asks for confirmation first; only the OK choice hides the popup.
		GuiManager.ShowModal_2Button(string.Empty, ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer2_Confirm_Exit, ScriptLocalization.Script.Button_Okay, ScriptLocalization.Script.Button_Cancel, HidePopup, null, null, true);
	}

	/// <summary>
	/// Also runs as the callback of the reward modal, so after a purchase it can run twice.
	/// </summary>
	private void HidePopup()
	{
		// Analytics
		var definition = MatchObjectDefinition.Definitions[rewardId];
		GGAnalyticsHelper.SendEventOverPopupEvent(hasItemBeenAwarded.ToString(), definition, 0, fractionalProgressInTier.ToString(), purchaseCost.ToString());

		transitioner.Hide();

		// If a reward was granted, save the player data or load a level to show the spawned reward
		if (hasItemBeenAwarded)
		{
			if (Game.InAHomeArea)
			{
				GGSaveLoad.SaveEssentials();
            }
			else
			{
				Game.Instance.Request_LoadHome(true);
			}
		}

		// Even if the reward was not granted, we now mark that the user has seen the up-sell once
		eventSaveData.m_hasUserSeenEventUpSellPopup = true;
		// The flag is saved whether or not the item was bought.
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	private void AwardExtraReward()
	{
		var definition = MatchObjectDefinition.Definitions[rewardId];

		// Add final points which should trigger the last reward but not rewards for any non-visited tiers
		eventSaveData.m_eventProgress += pointsToNextItem + 1;

		// Show reward
		GuiManager.ShowModal_1Button(ScriptLocalization.Script.Event_Reward_Title, string.Format(ScriptLocalization.Script.Event_Reward_Description, 1, definition.Name), ScriptLocalization.Script.Button_Okay, true, rewardId, true, HidePopup);

		if (!Game.InAHomeArea)
		{
			// Save reward so that it spawns once the home area is loaded
			SaveLoad.AddItemToSavedBringHomeRewards(rewardId);
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		else
		{
			// Inside a home area the item drops at once as a loot orb.
			SaveData_DrawnObject saveData = DrawnObject.Create_SaveData(definition);
			DrawnObject levelLootObject = Level.CreateLevelLootOrb(new List<SaveData_DrawnObject>() { saveData });
			Level.DropLevelLootOrb(levelLootObject);
		}
	}
}
