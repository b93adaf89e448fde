/*
 * Shows a ban notice. Init marks the user as informed, fills in the reason, and picks the
 * countdown text by ban kind: "∞" for a permanent ban, a live countdown when there is an expiry
 * timestamp, or "..." otherwise. While the object is active, the countdown schedules itself again
 * through Invoke once a second. OnDisable cancels the pending call. When the remaining time
 * reaches zero, the dialog closes itself.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using System;

using UnityEngine;

public class Component_NGUI_BanReceived : MonoBehaviour
{
    public UILabel reportReasonLabel;
    public UILabel countDownLabel;

	/// <summary>
	/// Set only when Init sees an expiry timestamp; every countdown tick compares against it.
	/// </summary>
	private System.DateTime expireTime;

    public void Init(UserStateData userStateData)
    {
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

    void UpdateCountdownLabel()
	{
        // Do not continue recursive loop if not shown
        if (gameObject.activeInHierarchy == false)
            return;

        DateTime now = DateTime.UtcNow;
        // Shifts the device clock by the remote-local delta so the remaining time follows the
        // server clock rather than the phone's.
        now = now.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
        TimeSpan remaining = expireTime - now;

        if (remaining.TotalSeconds <= 0)
        {
            // Force dimissal so that user can still communicate with friends, etc.
            OnExitClicked();
            return;
        }

        string countDownText = string.Empty;
		// The largest nonzero unit picks the format: 1 day 3 h 20 m shows "1d 3h 20m", 2 h 5 m
		// shows "2h 5m", and 45 m 10 s shows "45m 10s".
		if (remaining.Days > 0)
		{
			countDownText = string.Format("{0}d {1}h {2}m", remaining.Days, remaining.Hours, remaining.Minutes);
        }
		else if (remaining.Hours > 0)
		{
			countDownText = string.Format("{0}h {1}m", remaining.Hours, remaining.Minutes);
        }
		else
		{
			countDownText = string.Format("{0}m {1}s", remaining.Minutes, remaining.Seconds);
        }

        countDownLabel.text = countDownText;

        // Schedules the next tick one second later; the activeInHierarchy check at the top ends
        // the chain once the dialog is hidden.
        Invoke("UpdateCountdownLabel", 1f);
	}

	void OnDisable()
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
