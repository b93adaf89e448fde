/*
 * Shows a warning to a reported user. Init marks the user as informed, shows the reason, and logs
 * a visibility event. The action button opens the Helpshift support view before closing, while
 * exit only closes.
 */
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_ReportReceived : MonoBehaviour
{
    public UILabel reportReasonLabel;

    public void Init(UserStateData userStateData)
    {
        // The user is marked informed as soon as the popup is filled in, before any button is
        // pressed.
        GGServices.GetVelvinexService().SetUserInformed();
        reportReasonLabel.text = FriendReportManager.Instance.GetReportReason(userStateData);

        GGAnalyticsHelper.SendUIEvent("warn_received_popup", "visible");
    }

    public void OnActionButtonClicked()
    {
        GGHelpshiftUtils.ShowHelpshift();

        if (gameObject == null)
        {
            return;
        }

        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }
}
