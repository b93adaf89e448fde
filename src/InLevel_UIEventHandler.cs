using System;
using System.Linq;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.Components.GGCompetition;
using BrataRen.MergeDragons.UI;
using UnityEngine;

/// <summary>
/// The HUD's panels and what opens them. The panels are children of the HUD that stay hidden until
/// shown.
/// </summary>
public class InLevel_UIEventHandler : Singleton<InLevel_UIEventHandler>
{
	public UILabel ScoreLabel_PointsAmount;
	public UIWidget ScorePointsFlyTarget;
	public GameObject FriendHubPanel;
	public Component_NGUI_BlockOrReportAction BlockOrReportPanel;
	public Component_NGUI_BlockUnBlockFriend BlockUnBlockPanel;
	public Component_NGUI_Report ReportPanel;
	public Component_NGUI_ReportOkay ReportOkayPanel;
	public Component_NGUI_ReportReceived ReportReceivedPanel;
	public Component_NGUI_BanReceived BanReceivedPanel;
	public UILabel Label_Debug_CameraText;
	public UILabel Label_Debug_CameraState;
	public UILabel HomeStarTallyLabel;
	public GameObject TimedEventOfferButton;
	public Modal_TimedBundle ModalTimedBundle;

	/// <summary>
	/// The offers to buy each piece of premium land; one closes once its land is bought.
	/// </summary>
	public GameObject PremiumLandOffer;
	public GameObject PremiumLandOffer2;
	public GameObject PremiumLandOffer3;

	public Modal_CRMOffer ModalCRMOffer;
	public Component_NGUI_CRMOfferButton CRMOfferButton;
	public GameObject CRMOffer_Menu;
	public Component_NGUI_UberShop UberShop;
	public Modal_Hype ModalHype;
	public Modal_CRMCodeRedeemPopup CRMCodeRedeemPopup;
	public UIButton CRMCodeRedeemButton;

	public void ShowCRMCodeRedeemPopup()
	{
		CRMCodeRedeemPopup.Show();
	}

	public Component_NGUI_ModalLiveEvent_EventOver EventOverPanel;
	public Component_NGUI_Gacha GachaPanel;

	/// <summary>
	/// The live event's bar, shown while the player is in the event's level and filled on entering it.
	/// </summary>
	public Component_NGUI_EventBar EventBar;

	/// <summary>
	/// The competition event button: shown while the live event is a competition, it opens the
	/// competition's window.
	/// </summary>
	public CompetitionEventButton CompetitionEventButton;

	public void ShowCompetition()
	{
		if (GGCompetitionLeaderboardModal.IsCompetitionLoaded())
		{
			PopupManager.Show(GGCompetitionLeaderboardModal.POPUP_NAME);
		}
	}

	/// <summary>
	/// In the camp, shows what the live event asks to show once no popup is up: its entry screen as
	/// the teaser before it starts and as the promo once it is live, and after it the offers of the
	/// next tier (the up-sell popup, then the end-of-event panel as the second offer).
	/// </summary>
	void Update()
	{
		CompetitionEventButton.gameObject.SetActive(GGCompetitionLeaderboardModal.IsCompetitionLoaded());
		bool inEventLevel = Game.InLevelOrHome && Game.Instance.CurrentLevel.ID == GGEventManager.GetCurrentEvent()?.GetLevelId();
		if (inEventLevel != EventBar.gameObject.activeSelf)
		{
			EventBar.gameObject.SetActive(inEventLevel);
			if (inEventLevel)
			{
				GGEventManager.RefreshEventUI();
			}
		}
		if (!Game.InAHomeArea || Component_NGUI_IsModal.AreAnyPopupsShowing())
		{
			return;
		}
		if (GGEventManager.IsEventLoaded() && (GGEventManager.ShouldShowEventTeaser() || GGEventManager.ShouldShowEventPromo()))
		{
			ShowEventEntry();
		}
		SaveData_Event endedEvent = GGEventManager.ShouldShowUpSellPopup();
		if (endedEvent != null)
		{
			PopupManager.Show(new EventRewardPopupDefinition("ModalDialog_LiveEvent_Upsell", endedEvent));
		}
		else if ((endedEvent = GGEventManager.ShouldShowEventDoublePopup()) != null)
		{
			endedEvent.m_hasUserSeenDoubleOffer = true;
			EventOverPanel.gameObject.SetActive(true);
			EventOverPanel.InitEventEnd(endedEvent);
		}
	}

	/// <summary>
	/// The event button: the live event's entry screen.
	/// </summary>
	public void ShowEventEntry()
	{
		if (GGEventManager.GetCurrentEvent() != null)
		{
			PopupManager.Show("Modal_EventEntry");
		}
	}

	/// <summary>
	/// The gacha button: the live event's gacha.
	/// </summary>
	public void ShowGacha()
	{
		GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
		if (currentEvent != null)
		{
			GachaPanel.gameObject.SetActive(true);
			GachaPanel.Init(currentEvent.GetEventResourceIconSpriteName(), GGGachaManager.GetGachaDefinition());
			GachaPanel.Show();
		}
	}

	/// <summary>
	/// The level-end screens, made anew for each level won; the HUD's buttons LevelRewardsDoneButton
	/// and LevelRewardsContinueButton finish the reward choice and leave the level.
	/// </summary>
	private Component_NGUI_LevelRewards m_levelRewards;
	private Component_NGUI_ChallengeVictory m_challengeVictory;

	/// <summary>
	/// The daily quest's progress in the camp, and its popup, opened by tapping the progress.
	/// </summary>
	public Component_NGUI_DailyQuest_Progress DailyQuestProgress;
	public Modal_DailyQuest DailyQuestPanel;

	/// <summary>
	/// The current level's goal, made anew for each level.
	/// </summary>
	private Component_ToWinPanel m_toWinPanel;

	/// <summary>
	/// The score shows 0 until the level's points roll it up (GuiManager).
	/// </summary>
	void Awake()
	{
		ScoreLabel_PointsAmount.text = "0";
	}

	public void Event_LevelRewardsDoneClicked()
	{
		if (m_levelRewards.TryCompleteRewardChoice())
		{
			m_levelRewards.SwapToReview();
		}
	}

	public void Event_LevelRewardsContinueClicked()
	{
		m_levelRewards.Hide();
		Game.Instance.CurrentLevel.BringHomeMenuDone();
	}

	/// <summary>
	/// The HUD's world map button leaves for the map.
	/// </summary>
	public void Event_WorldMapButtonClicked()
	{
		Game.Instance.Request_LoadWorldMap(false);
	}

	public void ShowDailyQuest()
	{
		DailyQuestPanel.Show();
	}

	/// <summary>
	/// The settings' language button opens the language selector.
	/// </summary>
	public void Event_LanguageButtonClicked()
	{
		BrataRen.MergeDragons.UI.PopupManager.Show("Modal_LanguageSelector");
	}

	/// <summary>
	/// The HUD's dragon book button opens the book.
	/// </summary>
	public void Event_DragonBookButtonClicked()
	{
		BrataRen.MergeDragons.UI.PopupManager.Show("ModalDragonBook_v2");
	}

	/// <summary>
	/// The HUD's camp profile button opens the camp profile, where a player without one sets it
	/// before the friends button shows.
	/// </summary>
	public void Event_CampProfileButtonClicked()
	{
		PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
	}

	public void ShowLevelRewards()
	{
		m_levelRewards = replace(m_levelRewards, "LevelRewards");
		m_levelRewards.Show();
	}

	public void ShowChallengeVictory(MatchObjectDefinition i_reward)
	{
		m_challengeVictory = replace(m_challengeVictory, "ChallengeVictory");
		m_challengeVictory.Init(i_reward);
	}

	/// <summary>
	/// Shows the goal of the level just entered, in place of the last level's.
	/// </summary>
	public void ShowToWinPanel()
	{
		m_toWinPanel = replace(m_toWinPanel, "ToWinPanel");
		m_toWinPanel.Show();
	}

	/// <summary>
	/// A new copy of the screen's prefab in the HUD, in place of the old one.
	/// </summary>
	private T replace<T>(T i_old, string i_prefab) where T : Component
	{
		if (i_old != null)
		{
			Destroy(i_old.gameObject);
		}
		return NGUITools.AddChild(gameObject, PrefabDB.GetPrefab(i_prefab)).GetComponent<T>();
	}

	public Component_NGUI_PremiumPurchaseButton PremiumPurchaseButton;
	public Component_NGUI_ShopButton ShopButton;
	public GameObject DailyPassHudButton;
	public GGCinematicController GGCinematicController;
	public Modal_EggBank ModalEggBank;
	public Modal_DecisionEgg ModalDecisionEgg;
	public Component_NGUI_DecisionEggOptions DecisionEggOptions;
	public Modal_ProgressionDupeOffer ModalProgressionDupeOffer;
	public Component_NGUI_ModalVictoryChestRoom VictoryChestRoom;
	public Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem VictoryChestPurchaseConfirmation;
	public Component_NGUI_LevelLootWorldButton LevelLootWorldButton;

	/// <summary>
	/// Shows the bundle on offer while its timer runs.
	/// </summary>
	public void TimedBundleButtonPressed()
	{
		ModalTimedBundle.Show(GGServices.GetBundleService().GetOfferedBundle());
	}

	public void ShopButtonPressed()
	{
		if (!Game.CanMakePurchase())
		{
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body), PopupAdditionMode.STACK);
			return;
		}
		Component_NGUI_PremiumCurrencyMenu.TriggerMenu(false, true);
	}

	public void EggBankButtonPressed()
	{
		ModalEggBank.Show();
	}

	public void NoPurchaseModeButtonPressed()
	{
		PopupManager.Show("ModalChildModeEntry", PopupAdditionMode.STACK);
	}

	/// <summary>
	/// Offers the decision egg's three options; OK opens the egg as the one chosen.
	/// </summary>
	public void ShowDecisionEggSelection(GGEggBankItemDefinition egg)
	{
		GGDecisionEggManager.ProcessedEgg = egg;
		ModalDecisionEgg.Show();
	}

	public void HideDecisionEggSelection()
	{
		ModalDecisionEgg.Hide();
	}

	public void ShowProgressionDupeOffer(DrawnObject glassCase, string itemInCase)
	{
		ModalProgressionDupeOffer.Show(glassCase, itemInCase);
	}

	public void CompletePremiumLandPurchase()
	{
		PremiumLandOffer.SetActive(false);
	}

	public void CompletePremiumLandPurchase2()
	{
		PremiumLandOffer2.SetActive(false);
	}

	public void CompletePremiumLandPurchase3()
	{
		PremiumLandOffer3.SetActive(false);
	}

	/// <summary>
	/// Shows how many quests of the home camp are complete; i_animate would count up to it, which
	/// is not drawn here.
	/// </summary>
	public void ForceUpdateHomeStarTally(bool i_animate)
	{
		HomeStarTallyLabel.text = GoalManager.AllGoals.Count(goal => goal.Complete && goal.LevelID == Level.HOME_LEVEL_ID).ToString();
	}

	/// <summary>
	/// The timed event offer's button shows in the camp or an event level while an offer is loaded.
	/// </summary>
	public void UpdateTimedEventOfferButton(bool i_isHomeArea, bool i_isEventLevel)
	{
		TimedEventOfferButton.SetActive((i_isHomeArea || i_isEventLevel) && GGTimedEventOfferManager.GetCurrentOffer() != null);
	}

	/// <summary>
	/// The timed event offer's button buys the offer in the store.
	/// </summary>
	public void TimedEventOfferButtonPressed()
	{
		Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.Definitions.Find(pack => pack.IsEventOffer));
	}

	public void ShowFriendHubPanel()
	{
		FriendHubPanel.SetActive(true);
	}

	public void ShowBlockUnblockUser(GGUserModel friend, bool isBlockAction, Action onAction)
	{
		BlockUnBlockPanel.gameObject.SetActive(true);
		BlockUnBlockPanel.Init(isBlockAction, friend, onAction);
	}

	public void ShowReportUser(GGUserModel friend)
	{
		ReportPanel.gameObject.SetActive(true);
		ReportPanel.Init(friend);
	}

	public void ShowReportUserOkay()
	{
		ReportOkayPanel.gameObject.SetActive(true);
	}

	public void ShowBanReceived(UserStateData stateData)
	{
		BanReceivedPanel.gameObject.SetActive(true);
		BanReceivedPanel.Init(stateData);
	}
}
