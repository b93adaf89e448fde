/*
 * Shows the end-of-event offer. It finds the first reward tier the player has not reached, draws
 * progress within that tier, and previews the bar filled through that tier. The price is 15% of
 * the remaining points, rounded up. Buying charges premium currency, pushes event progress past
 * the tier, and awards the reward, as a bring-home reward away from home or in a loot orb at home.
 * Closing asks for confirmation; HidePopup then sends analytics, may load home, and saves.
 * hasItemBeenAwarded blocks a second purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_ModalLiveEvent_Upsell : Component_NGUI_ModalLiveEvent 
{
	public UISprite ProgressFillPreviewImage;
	public UILabel EventOverItemDescription;
	public UILabel ButtonDescription;
    private string rewardId;
    private int purchaseCost;
    private bool hasItemBeenAwarded;
    private int pointsToNextItem;
    private SaveData_Event eventSaveData;
    private float fractionalProgressInTier;
    private string eventName;

    public override void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The definition must be an EventRewardPopupDefinition carrying a save; otherwise
        // eventSaveData is null and the next line throws.
        eventSaveData = (definition as EventRewardPopupDefinition)?.EventSave;
        eventName = eventSaveData.m_eventName;

        progressFullWidth = progressContainer.width - 26;
        InitProgressDividers(eventSaveData.m_rewardProgressThresholds, true);
        InitRewards(eventSaveData.m_rewardIds, false, false);

        titleLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Thanksgiving_End_of_Event_Title, eventName);

        resourceIcon.gameObject.SetActive(false); // NOTE: If we wish to incorporate a resource roll down icon at the top of the event window, we can turn this on 

		int rewardTierForProgressBar = -1;
        int progressNeededForProgressBar = 0;
        int progress = 0;

        // Takes the first threshold above current progress. With thresholds 100, 250, 400 and
        // progress 160, i is 1, the start is 100, 150 is needed and 60 is reached.
        for (int i = 0; i < eventSaveData.m_rewardProgressThresholds.Length; i++)
        {
            if (eventSaveData.m_eventProgress < eventSaveData.m_rewardProgressThresholds[i])
            {
                rewardTierForProgressBar = i;

                int startingPoint = i == 0 ? 0 : eventSaveData.m_rewardProgressThresholds[i - 1];

                progressNeededForProgressBar = eventSaveData.m_rewardProgressThresholds[i] - startingPoint;
                progress = eventSaveData.m_eventProgress - startingPoint;

                break;
            }
        }

        // If progress already meets every threshold, the tier stays -1 and the needed amount stays
        // 0, so the reward id lookup below cannot succeed; the popup expects at least one
        // unreached tier.
        SetProgress(rewardTierForProgressBar, progress, progressNeededForProgressBar);
        // Points still missing in the tier: 150 minus 60 is 90 in the example.
        pointsToNextItem = progressNeededForProgressBar - progress;
        // The share of the tier reached, e.g. 60 of 150 gives 0.4; the analytics value sent on close.
        fractionalProgressInTier = (float)progress / progressNeededForProgressBar;

        //this is the preview image of the fill level after the milestone is reached when purchased
        ProgressFillPreviewImage.width = Mathf.FloorToInt(dividerDistance * (rewardTierForProgressBar + 1));
        // Centres the preview at its half width past the bar's left end, so its left edge lines up
        // with the start of the bar.
        ProgressFillPreviewImage.transform.localPosition = new Vector2(-progressFullWidth / 2f + ProgressFillPreviewImage.width / 2f, 0f);

        // Reward ids are indexed by tier, so m_rewardIds must line up with the thresholds.
        rewardId = eventSaveData.m_rewardIds[rewardTierForProgressBar];

		MatchObjectDefinition rewardDefinition = MatchObjectDefinition.Definitions[rewardId];

		EventOverItemDescription.text = string.Format(I2.Loc.ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer1, rewardDefinition.Name); 
		// Ceiling of 15% of the missing points: 90 gives 13.5, so 14.
		purchaseCost = Mathf.CeilToInt((progressNeededForProgressBar - progress)*.15f);
		ButtonDescription.text = purchaseCost.ToString();
        hasItemBeenAwarded = false;

        // Flags the popup as seen in the event save as soon as it is set up.
        eventSaveData.m_hasUserSeenEventUpSellPopup = true;
	}

    /// <summary>
    /// Refuses a second purchase. If the player can't afford it, only the not-enough-currency
    /// dialog appears. Otherwise it charges, awards, then sets the flag.
    /// </summary>
    public void OnPurchaseClicked()
    {
        if (hasItemBeenAwarded)
        {
            return;
        }

        if(!Currencies.CanAfford(CurrencyID.Premium, purchaseCost))
        {
            Currencies.ShowNotEnoughPremiumCurrency(false, false);
            return;
        }

        Currencies.Charge(CurrencyID.Premium, purchaseCost);
		AwardExtraReward();
        hasItemBeenAwarded = true;

        // Analytics
        GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.EVENT_FINAL_ITEM, eventName, null, -1, purchaseCost, null, null);
    }

	/// <summary>
	/// Stacks a confirmation dialog whose Okay button runs HidePopup.
	/// </summary>
	public void OnCloseClicked()
	{
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(string.Empty,
			I2.Loc.ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer2_Confirm_Exit,
			I2.Loc.ScriptLocalization.Script.Button_Okay,
			I2.Loc.ScriptLocalization.Script.Button_Cancel,
			HidePopup,
			null,
			null,
			true,
			true),
		PopupAdditionMode.STACK);
	}

    /// <summary>
    /// Runs from both the exit confirmation and the reward dialog. Analytics get the award flag,
    /// the tier fraction and the cost as strings. A home load is requested only when something was
    /// awarded away from home.
    /// </summary>
    private void HidePopup()
    {
        PopupManager.RemoveFromQueue("ModalDialog_LiveEvent_Upsell");

        MatchObjectDefinition rewardDefinition = MatchObjectDefinition.Definitions[rewardId];
     
		GGAnalyticsHelper.SendEventOverPopupEvent(hasItemBeenAwarded.ToString(), 
			rewardDefinition, 
			0, 
			fractionalProgressInTier.ToString(), 
			purchaseCost.ToString());

		transitioner.Hide();

		if (hasItemBeenAwarded && !Game.InAHomeArea)
		{
            Game.Instance.Request_LoadHome(true);
		}

        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
    }

    /// <summary>
    /// Adds the missing points plus one: 160 + 91 gives 251, one past the 250 threshold. It then
    /// stacks a reward dialog whose button closes this popup.
    /// </summary>
    private void AwardExtraReward()
    {
        MatchObjectDefinition rewardDefinition = MatchObjectDefinition.Definitions[rewardId];
        eventSaveData.m_eventProgress += pointsToNextItem + 1;

        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
             I2.Loc.ScriptLocalization.Script.Event_Reward_Title,
             string.Format(I2.Loc.ScriptLocalization.Script.Event_Reward_Description, 1, rewardDefinition.Name),
             I2.Loc.ScriptLocalization.Script.Button_Okay,
             true,
             rewardDefinition,
             true,
             HidePopup),
        PopupAdditionMode.STACK);

        if (!Game.InAHomeArea)
        {
            // Away from home the reward id is queued to bring home and player data is saved at
            // once.
            SaveLoad.AddItemToSavedBringHomeRewards(rewardId);

            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }
        //NOTE: Drop from Orb again for this special event to track their engagement with event interactive UI.
        else
        {
            SaveData_DrawnObject saveDrawnObject = DrawnObject.Create_SaveData(rewardDefinition);
            DrawnObject obj = Level.CreateLevelLootOrb(new List<SaveData_DrawnObject>() { saveDrawnObject });
            Level.DropLevelLootOrb(obj);
        }
    }
}
