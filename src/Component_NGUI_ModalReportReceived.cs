/*
 * Warning dialog for a player who has been reported. Opening it marks the user as informed and
 * shows the reason. The action button opens the Helpshift support screen before closing. Unlike
 * the ban dialog, it has no countdown.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_ModalReportReceived : MonoBehaviour, IModalDialog
{
    public UILabel reportReasonLabel;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var userStateData = (definition as ModalReportReceivedDefinition).userStateData;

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

        Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();

        AudioManager.PlayDialogClosedSound();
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
    }
}
