using System;
using System.Linq;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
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
	public Modal_Hype ModalHype;
	public Modal_CRMCodeRedeemPopup CRMCodeRedeemPopup;
	public UIButton CRMCodeRedeemButton;

	public void ShowCRMCodeRedeemPopup()
	{
		CRMCodeRedeemPopup.Show();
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
