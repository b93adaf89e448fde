/*
 * Checks the block-or-report and moderation screens as a player sees them. It covers the popup
 * flow from choosing report to the sent confirmation, the same flow in the HUD's panels, and the
 * ban and warning dialogs built from the state the server holds. Reports and user states live on
 * GameHost.Moderation, which all tests share, so lookups filter by the reported or current user's
 * ID. Each test boots the game itself and waits for server answers with EngineLoop.RunUntil.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Core;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

public class ModerationScreenTests : GameTest
{
    /// <summary>
    /// A fresh ServogramId for each test keeps one test's report and cooldown from showing up in
    /// another.
    /// </summary>
    readonly GGUserModel friend = new GGUserModel { Name = "Rex", ServogramId = "srv-" + System.Guid.NewGuid().ToString("N") };


    [Fact]
    public void ReportDialog_SendsTheReportWithTheChosenReasonAndDetail_ThenShowsReportSent()
    {
        GameHost.Boot();
        Frames(2);
        PopupManager.Show(new ModalBlockOrReportDefinition(friend, null));
        var choice = Screen<Component_NGUI_ModalBlockOrReport>("Modal_BlockOrReport");
        Assert.Equal("Rex", choice.profileNameLabel.text);
        // Pressing report replaces the choice modal with the report modal.
        Press(choice, "reportButton");

        var report = Screen<Component_NGUI_ModalReport>("Modal_Report");
        Assert.Null(Screen<Component_NGUI_ModalBlockOrReport>("Modal_BlockOrReport"));
        // The name appears wrapped in the label's color markup.
        Assert.Equal("Report [c][851205]Rex[-][/c]", report.reportLabel.text);
        var reasons = report.reportListParent.GetComponentsInChildren<UIToggle>();
        Assert.Equal(new[] { "Inappropriate or rude name", "Other" }, reasons.Select(r => r.GetComponent<Component_NGUI_FriendReportReason>().reasonLabel.text));
        // The first reason is selected by default.
        Assert.True(reasons[0].value);
        // Whitespace alone counts as no detail: the button is disabled, and pressing it leaves the
        // modal open.
        report.detailInput.value = "   ";
        Assert.False(report.reportButton.isEnabled);
        Press(report, "reportButton");
        Assert.NotNull(Screen<Component_NGUI_ModalReport>("Modal_Report"));

        // Clicking the second toggle clears the first. The report then goes out with reason id
        // other, the typed detail, and English as the language.
        reasons[1].OnClick();
        Assert.Equal(new[] { false, true }, reasons.Select(r => r.value));
        report.detailInput.value = "rude name";
        Press(report, "reportButton");

        // Sending is asynchronous, so the test waits until the server has recorded the report.
        Assert.True(EngineLoop.RunUntil(() => GameHost.Moderation.Reports.Any(r => r.ReportedUserId == friend.ServogramId), 150));
        var sent = GameHost.Moderation.Reports.Last(r => r.ReportedUserId == friend.ServogramId);
        Assert.Equal(new[] { "other", "rude name", "English" }, new[] { sent.ReasonId, sent.ReasonText, sent.Language });
        Assert.Null(Screen<Component_NGUI_ModalReport>("Modal_Report"));
        Assert.True(EngineLoop.RunUntil(() => Screen<Component_NGUI_ModalReportOkay>("Modal_ReportOkay") != null, 150));
        var okay = Screen<Component_NGUI_ModalReportOkay>("Modal_ReportOkay");
        // The report starts a cooldown for this player, checked once the confirmation has
        // appeared.
        Assert.True(EngineLoop.RunUntil(() => !GGServices.GetVelvinexService().CanReport(friend.ServogramId), 10));

        Press(okay, "exitButton");
        Frames(1);
        Assert.Null(GameObject.Find("Modal_ReportOkay"));
        Assert.Null(GameObject.Find("Modal_BlockOrReport"));

        // Reopening the choice for the same friend shows the already-reported text and a disabled
        // report button.
        PopupManager.Show(new ModalBlockOrReportDefinition(friend, null));
        choice = Screen<Component_NGUI_ModalBlockOrReport>("Modal_BlockOrReport");
        Assert.Equal("You have already reported this player.", choice.actionLabel.text);
        Assert.False(choice.reportButton.isEnabled);
        Press(choice, "exitButton");
        Frames(1);
        Assert.Null(GameObject.Find("Modal_BlockOrReport"));
    }

    [Fact]
    public void HudReportPanel_SendsTheReportAndShowsReportSent()
    {
        GameHost.Boot();
        Frames(2);
        var hud = InLevel_UIEventHandler.Instance;
        // The panel is activated and given the friend directly, not through a popup; exiting it
        // returns to the friend hub.
        hud.BlockOrReportPanel.gameObject.SetActive(true);
        hud.BlockOrReportPanel.Init(friend);
        Press(hud.BlockOrReportPanel, "exitButton");
        Assert.False(hud.BlockOrReportPanel.gameObject.activeSelf);
        Assert.True(hud.FriendHubPanel.activeSelf);

        hud.BlockOrReportPanel.gameObject.SetActive(true);
        hud.BlockOrReportPanel.Init(friend);
        Press(hud.BlockOrReportPanel, "reportButton");

        Assert.False(hud.BlockOrReportPanel.gameObject.activeSelf);
        Assert.True(hud.ReportPanel.gameObject.activeSelf);
        // Typing a detail empties the placeholder label.
        hud.ReportPanel.detailInput.value = "spam";
        Assert.Equal(string.Empty, hud.ReportPanel.detailPlaceholderLabel.text);
        Press(hud.ReportPanel, "reportButton");

        Assert.True(EngineLoop.RunUntil(() => GameHost.Moderation.Reports.Any(r => r.ReportedUserId == friend.ServogramId && r.ReasonText == "spam"), 150));
        Assert.True(EngineLoop.RunUntil(() => hud.ReportOkayPanel.gameObject.activeSelf, 150));
        Assert.False(hud.ReportPanel.gameObject.activeSelf);
        Press(hud.ReportOkayPanel, "exitButton");
        Assert.False(hud.ReportOkayPanel.gameObject.activeSelf);
    }

    [Fact]
    public void WarningAndBanDialogs_ShowReasonAndCountdown_AndTellTheServerThePlayerWasInformed()
    {
        GameHost.Boot();
        // The friends button, which opens a warning, shows once the player has a camp profile.
        var friends = GGServices.GetFriendService();
        Assert.True(EngineLoop.RunUntil(() => friends.IsAuthenticated(), 300));
        bool named = false;
        friends.SetProfileInfo("Me Camp", "Profile_picture_1", () => named = true, () => { });
        Assert.True(EngineLoop.RunUntil(() => named, 300));
        string userId = GGServices.GetUserService().GetUserID();
        // Two hours less 30 seconds is 7170 s, or 1 h 59 m 30 s, so the countdown still reads 1h
        // 59m after a few seconds pass.
        long inTwoHours = TimeUtils.GetEpochTimestamp() + 2 * 3600 - 30;
        GameHost.Moderation.SetUserState(userId, "BANNED", "ban-" + userId, inTwoHours, "inappropriate_name");
        // A relaunch is needed for the client to pick up the new state from the server.
        Restart();
        GameHost.Boot();
        var velvinex = GGServices.GetVelvinexService();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsBanned(), 150));

        PopupManager.Show(new ModalBanReceivedDefinition(velvinex.GetUserState()), PopupAdditionMode.STACK);
        var ban = Screen<Component_NGUI_ModalBanReceived>("Modal_BanReceived");
        Assert.Equal("Inappropriate or rude name", ban.reportReasonLabel.text);
        Assert.Equal("1h 59m", ban.countDownLabel.text);
        // Showing the dialog marks the player as informed, both on the server and locally.
        Assert.True(EngineLoop.RunUntil(() => GameHost.Moderation.GetUserState(userId).IsInformed && velvinex.GetUserState().IsInformed(), 150));
        Press(ban, "exitButton");
        Frames(1);
        Assert.Null(GameObject.Find("Modal_BanReceived"));

        GameHost.Moderation.SetUserState(userId, "WARNED", "warn-" + userId, null, "other");
        Restart();
        GameHost.Boot();
        velvinex = GGServices.GetVelvinexService();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsWarned(), 150));
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_ReportReceived") != null, 150));
        var warning = Screen<Component_NGUI_ModalReportReceived>("Modal_ReportReceived");
        Assert.Equal("Other", warning.reportReasonLabel.text);
        Assert.True(EngineLoop.RunUntil(() => GameHost.Moderation.GetUserState(userId).IsInformed && velvinex.GetUserState().IsInformed(), 150));
        var logged = new List<string>();
        // Log lines are collected only around the press, and the handler is removed even if the
        // press throws.
        Debug.Logged += logged.Add;
        try { Press(warning, "actionButton"); }
        finally { Debug.Logged -= logged.Add; }
        Assert.Contains("Player support requested", logged);
        Frames(1);
        Assert.Null(GameObject.Find("Modal_ReportReceived"));

        GameHost.Moderation.SetUserState(userId, "BANNED_PERMANENTLY", "perm-" + userId, null, "other");
        Restart();
        GameHost.Boot();
        velvinex = GGServices.GetVelvinexService();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsBannedPermanently(), 150));
        // A permanent ban shows ∞ in the HUD panel in place of a countdown.
        InLevel_UIEventHandler.Instance.ShowBanReceived(velvinex.GetUserState());
        var panel = InLevel_UIEventHandler.Instance.BanReceivedPanel;
        Assert.Equal("∞", panel.countDownLabel.text);
        Press(panel, "exitButton");
        Assert.False(panel.gameObject.activeSelf);
    }
}
