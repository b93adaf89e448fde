/*
 * Report form for another player. Awake builds the reason list from the reporting service once,
 * with the first reason preselected. InitFromDefinition then fills in the player name and clears
 * the detail text. The submit button is enabled only while the detail holds a non-space character.
 * Submitting closes the form, drops it and the block-or-report dialog from the popup queue, and
 * sends the report in the current language.
 */
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using System;
using UnityEngine;

public class Component_NGUI_ModalReport : MonoBehaviour, IModalDialog
{
    public GameObject reportListItemPrefab;
    public Transform reportListParent;
    public UILabel reportLabel;
    public UIInput detailInput;
    public UILabel detailPlaceholderLabel;
    public UIButton reportButton;

    private GGUserModel friend;
    private string selectedReason;
    private string reportReasonDetail;

    public void Awake()
    {
        for (int i = 0; i < GGServices.GetVelvinexService().GetReportReasons().Length; i++)
        {
            var reportReason = GGServices.GetVelvinexService().GetReportReasons()[i];
            GameObject reportListItem = GameObject.Instantiate(reportListItemPrefab, reportListParent, false);
            Component_NGUI_FriendReportReason friendReportReasonComponent = reportListItem.GetComponent<Component_NGUI_FriendReportReason>();
            // Passing i == 0 marks only the first row as selected, matching the default
            // selectedReason set below, so a report can be sent without tapping a reason.
            friendReportReasonComponent.Init(i == 0, reportReason.id, FriendReportManager.Instance.GetReasonLocalizationKey(reportReason), OnReportReasonClicked);

            if (i == 0)
            {
                selectedReason = reportReason.id;
            }
        }
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        friend = (definition as ModalReportDefinition).friend;

        // Wraps the name in NGUI color markup before it goes into the localized description.
        string coloredName = string.Format("[c][851205]{0}[-][/c]", friend.Name);
        reportLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Report_Desc, coloredName);
        reportReasonDetail = string.Empty;

        detailPlaceholderLabel.text = I2.Loc.ScriptLocalization.Dialogs.Report_Detail_Placeholder;
        detailInput.value = string.Empty;
        detailInput.UpdateLabel();

        ToggleReportButton();
    }

    public async void OnReportUserClicked()
    {
        // Repeats the detail check, so an empty detail never submits; the button state is
        // refreshed instead.
        if (reportReasonDetail.Length < 1)
        {
            ToggleReportButton();
            return;
        }

        var transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();

        // Drops both queued entries by name; these names match the ones the report and
        // block-or-report definitions give their popups.
        PopupManager.RemoveFromQueue("Modal_Report");
        PopupManager.RemoveFromQueue("Modal_BlockOrReport");
        AudioManager.PlayDialogClosedSound();

        bool sent = false;
        try
        {
            ReportReason reason = new ReportReason(selectedReason, selectedReason, reportReasonDetail);
            sent = await GGServices.GetVelvinexService().SubmitReport(friend.ServogramId, reason, I2.Loc.LocalizationManager.CurrentLanguage);
        }
        catch (Exception) { /* a failed submit shows the error below */ }

        // The confirmation is shown only once the server has taken the report; a report that fails
        // or is refused shows the error instead.
        if (sent)
            PopupManager.Show("Modal_ReportOkay", PopupAdditionMode.STACK);
        else
            GGFriendUtils.ShowGenericError();
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();

        AudioManager.PlayDialogClosedSound();
        PopupManager.RemoveFromQueue("Modal_Report");
    }

    public void OnReasonDetailChanged(string detail)
    {
        reportReasonDetail = detail;
        detailPlaceholderLabel.enabled = detail.Length == 0;
        ToggleReportButton();
    }

    private void OnReportReasonClicked(string reason)
    {
        selectedReason = reason;
    }

    private void ToggleReportButton()
    {
        // Only the space character is stripped. For example, "" and "   " both disable the button,
        // the second because stripping spaces leaves nothing, while " a " enables it.
        bool enabled = reportReasonDetail.Length >= 1;
        enabled &= reportReasonDetail.Replace(" ", string.Empty).Length >= 1;
        reportButton.isEnabled = enabled;
    }
}
