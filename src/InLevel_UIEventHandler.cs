using System;
using BrataRen.Framework.Services.Velvinex;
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
