/*
 * Shows a received ban. It marks the user as informed and shows the report reason. For a timed ban
 * it runs a countdown that refreshes once a second and closes the dialog when the ban ends. A
 * permanent ban shows an infinity sign, a ban with no expiry time shows an ellipsis, and neither
 * starts the countdown.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Velvinex;

public class Component_NGUI_ModalBanReceived : MonoBehaviour, IModalDialog
{
    public UILabel reportReasonLabel;
    public UILabel countDownLabel;
    private System.DateTime expireTime;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var userStateData = (definition as ModalBanReceivedDefinition).userStateData;

        GGServices.GetVelvinexService().SetUserInformed();

        reportReasonLabel.text = FriendReportManager.Instance.GetReportReason(userStateData);

        if (userStateData.IsBannedPermanently())
        {
            countDownLabel.text = "∞";
        }
        else if (userStateData.expireTimestamp.HasValue)
        {
            expireTime = TimeUtils.FromEpochSeconds(userStateData.expireTimestamp.Value);
            UpdateCountdownLabel();
        }
        else
        {
            countDownLabel.text = "...";
        }
        GGAnalyticsHelper.SendUIEvent("ban_received_popup", "visible");
    }

    private void UpdateCountdownLabel()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        System.DateTime now = System.DateTime.UtcNow;
        // Shifts now by the timer service's remote-local delta, so the remaining time is measured
        // against the server-adjusted clock rather than the device clock.
        now = now.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);

        System.TimeSpan timeLeft = expireTime - now;
        if (timeLeft.TotalSeconds <= 0)
        {
            OnExitClicked();
        }
        else
        {
            var countDownText = string.Empty;

            // Only the two largest units are shown: 1 day 3 hours 20 minutes reads "1d 3h 20m",
            // and 45 minutes 10 seconds reads "45m 10s".
            if (timeLeft.Days > 0)
            {
                countDownText = string.Format("{0}d {1}h {2}m", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes);
            }
            else if (timeLeft.Hours > 0)
            {
                countDownText = string.Format("{0}h {1}m", timeLeft.Hours, timeLeft.Minutes);
            }
            else
            {
                countDownText = string.Format("{0}m {1}s", timeLeft.Minutes, timeLeft.Seconds);
            }
            
            countDownLabel.text = countDownText;

            // Reschedules itself. The loop stops when the ban runs out, when the object is
            // inactive at the check above, or when OnDisable cancels pending invokes.
            Invoke("UpdateCountdownLabel", 1);
        }
    }

    private void OnDisable()
    {
        CancelInvoke();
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
