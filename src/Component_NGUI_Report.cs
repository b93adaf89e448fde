/*
 * Lets the player report a friend. Awake builds one list item per report reason from the Velvinex
 * service and marks the first as selected. Item clicks update selectedReason through
 * OnReportReasonClicked, and text edits feed reportReasonDetail. Init sets the target friend and
 * clears the detail field. Submitting closes the form, awaits the server, and then shows either
 * the confirmation or a generic error.
 */
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using System;
using UnityEngine;

public class Component_NGUI_Report : MonoBehaviour
{
    public GameObject reportListItemPrefab;
    public Transform reportListParent;

    public UILabel reportLabel;
    public UIInput detailInput;
    public UILabel detailPlaceholderLabel;

    private GGUserModel friend;
    private string selectedReason;
    private string reportReasonDetail;

    public void Awake()
    {
        // The first reason starts selected both in its list item and in selectedReason, so a
        // submit with no click still sends a reason; with no reasons at all, selectedReason stays
        // null.
        for (int i = 0; i < GGServices.GetVelvinexService().GetReportReasons().Length; i++)
        {
            var reason = GGServices.GetVelvinexService().GetReportReasons()[i];
            // Create the report reason item and set the reason
            GameObject go = GameObject.Instantiate(reportListItemPrefab, reportListParent, false);
            Component_NGUI_FriendReportReason comp = go.GetComponent<Component_NGUI_FriendReportReason>();
            // Each item gets OnReportReasonClicked as its callback, which is how a tap reaches
            // selectedReason.
            comp.Init(i == 0, reason.id, FriendReportManager.Instance.GetReasonLocalizationKey(reason), OnReportReasonClicked);
            if (i == 0)
            {
                selectedReason = reason.id;
            }
        }
    }

    public void Init(GGUserModel friend)
    {
        this.friend = friend;

        // Coloring $NAME
        string coloredName = string.Format("[c][851205]{0}[-][/c]", friend.Name);

        reportLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Report_Desc, coloredName);
        detailPlaceholderLabel.text = I2.Loc.ScriptLocalization.Dialogs.Report_Empty_Field;
        detailInput.value = string.Empty;
        // The input value was set directly, so the shown label is refreshed here.
        detailInput.UpdateLabel();
    }

    public async void OnReportUserClicked()
    {
        // The form closes at once; the confirmation shows once the server has taken the report,
        // and a report that fails or is refused shows the error instead.
        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();

        bool sent = false;
        try 
        {
            // The selected id fills both of the first two arguments, with the typed detail third;
            // the detail stays null if the field was never edited.
            ReportReason reason = new ReportReason(selectedReason, selectedReason,  reportReasonDetail);
            sent = await GGServices.GetVelvinexService().SubmitReport(friend.ServogramId, reason, I2.Loc.LocalizationManager.CurrentLanguage);
        }
        catch(Exception){ }

        if (sent)
            Singleton<InLevel_UIEventHandler>.Instance.ShowReportUserOkay();
        else
            GGFriendUtils.ShowGenericError();
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        Singleton<InLevel_UIEventHandler>.Instance.ShowFriendHubPanel();
        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnReasonDetailChanged(string detail)
    {
        reportReasonDetail = detail;
        // The placeholder text hides while the field holds any characters and returns when it is
        // emptied.
        detailPlaceholderLabel.text = detail.Length > 0 ? string.Empty : I2.Loc.ScriptLocalization.Dialogs.Report_Empty_Field;
    }

    private void OnReportReasonClicked(string reason)
    {
        selectedReason = reason;
    }
}
