using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Friends hub button that polls online, ban and gift status every second while enabled.
/// </summary>
public class Component_NGUI_FriendHubButton : MonoBehaviour
{
    public GameObject FriendHubDisabledIcon;
    public GameObject FriendsHubBannedIcon;
    public GameObject FriendNoGiftCooldownPipContainer;

    private int _messageCount;
    private BoxCollider buttonCollider;

    void OnEnable()
    {
        StartCoroutine(UpdateStatus());
    }

    /// <summary>
    /// OnDisable stops this loop, and OnEnable starts it again.
    /// </summary>
    IEnumerator UpdateStatus()
    {
        buttonCollider = GetComponent<BoxCollider>();
        while (true)
        {
            var userState = GGServices.GetVelvinexService().GetUserState();

            // We need to check for the banned state being up to date with regards to expiration time
            var isVelvinexStateBanned = userState.IsBanned() || userState.IsBannedPermanently();
            if (isVelvinexStateBanned)
            {
                // A ban with no expiry timestamp counts as active.
                if (userState.expireTimestamp.HasValue)
                {
                    // Calculate the current time
                    DateTime now = DateTime.UtcNow;
                    // Uses server-adjusted time, the same clock as the ban countdown dialog.
                    now = now.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);

                    // The banned state is expired if the current and the the banned expiration times differ for negative seconds
                    DateTime expireTime = TimeUtils.FromEpochSeconds(userState.expireTimestamp.Value);
                    if ((expireTime - now).TotalSeconds < 0)
                    {
                        // The banned state is expired
                        isVelvinexStateBanned = false;
                    }
                }
            }

            // Change the friends button symbol to 'offline' if velvinex is not avilable or if the user state is banned
            bool isOnline = GGServices.GetGameBackendService() != null && GGServices.GetGameBackendService().IsAvailable && !isVelvinexStateBanned;
            // The button is offline when the backend is missing or unavailable, or when an active
            // ban is found.
            FriendHubDisabledIcon.SetActive(!isOnline);

            // Disable friends button interaction if velvinex is not avilable or if the user state is banned
            buttonCollider.enabled = isOnline;

            // Show the cooldown pip when no gifts are left to send
            FriendNoGiftCooldownPipContainer.SetActive(GGServices.GetFriendService() != null && GGServices.GetFriendService().GetNumberOfGiftsLeftToSend() <= 0);

            bool isFriendsAuthFailed = GGServices.GetFriendService() != null && !GGServices.GetFriendService().IsAuthenticated();
            // The ban icon shows only for a ban that has not expired.
            FriendsHubBannedIcon.SetActive(isVelvinexStateBanned);

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Checks the raw ban flags without the expiry check.
    /// </summary>
    public void OnBanIconClicked()
    {
        UserStateData stateData = GGServices.GetVelvinexService().GetUserState();
        if (stateData.IsBanned() || stateData.IsBannedPermanently())
        {
            Singleton<InLevel_UIEventHandler>.Instance.ShowBanReceived(stateData);
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
