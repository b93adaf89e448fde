/*
 * Drives the friend hub button on a one-second poll while enabled. The coroutine first decides
 * whether the button shows at all: the player must be in the home camp area, with a camp profile
 * set and the social module enabled. When it shows, the user state sets the banned icon, the
 * disabled icon, the help arrow and the no-gifts pip. A click opens the FriendHub popup unless
 * either blocker icon is up, and saves the tip as shown. Awake fetches the DB that OnEnable reads,
 * and Unity runs Awake first.
 */
using System;
using System.Collections;
using UnityEngine;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Core;
using BrataRen.MergeDragons.BrataRen.Friends.UI;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.BrataRen.Friends.UI
{
	public class Component_NGUI_FriendHubButton : MonoBehaviour
	{
		public GameObject FriendsHubBannedIcon;
		public GameObject FriendHubButton;
		public GameObject FriendHubDisabledIcon;
		public GameObject FriendNoGiftCooldownPipContainer;

		public void OnFriendButtonClicked()
		{
			// These icons come from the last poll, so a click can be blocked for up to a second
			// after the state changes.
			if (FriendHubDisabledIcon.activeSelf || FriendsHubBannedIcon.activeSelf)
			{
				return;	
			}

			_tipShown = true;
			// Saving the flag keeps the arrow off later, because OnEnable reloads _tipShown from
			// the DB.
			_db.SetBool(FriendTipShownKey, _tipShown, true);
			BouncingArrow.Disable(HelpArrowTypeID.Friends);
			
			PopupManager.Show(ModalDialogDefinition.Create("FriendHub").SetPersist(true).SetExternalTapClose(false), PopupAdditionMode.STACK);
		}

		public void OnBanIconClicked()
		{
			UserStateData data = GGServices.GetVelvinexService().GetUserState();
			if(data.IsBanned() || data.IsBannedPermanently()){
				PopupManager.Show (new ModalBanReceivedDefinition(data), PopupAdditionMode.STACK);
			}
		}

		void OnDisable()
		{
			StopAllCoroutines();
		}

        int _messageCount;
        const string FriendTipShownKey = "FRIEND_TIP_SHOWN_KEY";
        bool _tipShown;
        IPersistencyService _db;

        void Awake()
		{
			_db = GGServices.GetDB();
		}
		
		void OnEnable()
		{
			_tipShown = _db.GetBool(FriendTipShownKey, false);
			// The button stays hidden until the first poll decides, one second after enabling.
			FriendHubButton.SetActive(false);
			StartCoroutine(UpdateStatus());
		}

        IEnumerator UpdateStatus()
        {
            while (true)
            {
				yield return new WaitForSeconds(1f);
				ISocialModuleFriendService friendService = GGServices.GetFriendService();
				bool isActive = global::Game.InHomeCampArea && friendService.HasCampProfileBeenSet() && friendService.IsSocialModuleEnabled();
				FriendHubButton.SetActive(isActive);
				if(!isActive)
					continue;

				UserStateData userState = GGServices.GetVelvinexService().GetUserState();
				// A warning the player has not been told of opens its notice, which tells the server;
				// while that is under way the state reads as CLEAR, so the notice opens once.
				if (userState.IsWarned() && !userState.IsInformed())
				{
					PopupManager.Show(new ModalReportReceivedDefinition(userState), PopupAdditionMode.STACK);
				}
				bool isVelvinexStateBanned = userState.IsBanned() || userState.IsBannedPermanently();

				// A ban whose expiry has passed on server-adjusted time counts as lifted: expiry
				// 1000 against a now of 1005 gives -5 seconds, so the ban is cleared.
				if (isVelvinexStateBanned && userState.expireTimestamp != null)
				{
					if ((TimeUtils.FromEpochSeconds(userState.expireTimestamp.Value)  - 
						DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta)) 
						.TotalSeconds < 0)
					{
						isVelvinexStateBanned = false;
					}
				}

				bool isFriendsAuthFailed = friendService != null && !friendService.IsAuthenticated();
				
				// The banned icon needs both an active ban and failed friends authentication.
				FriendsHubBannedIcon.SetActive(isVelvinexStateBanned && isFriendsAuthFailed);

				//Disable function if there is no network connection
				bool isOnline = GGServices.GetGameBackendService() != null && GGServices.GetGameBackendService().IsAvailable && !isVelvinexStateBanned;
				// An active ban also counts as offline, so the disabled icon shows even when the
				// backend is up.
				FriendHubDisabledIcon.SetActive(!isOnline);
				
                // The arrow shows only until the first successful click sets _tipShown.
                if (!_tipShown && !FriendsHubBannedIcon.activeSelf && isOnline)
                {
					BouncingArrow.Enable(HelpArrowTypeID.Friends);
			    }
                else
                {
	                BouncingArrow.Disable(HelpArrowTypeID.Friends);
                }

                // The pip appears once no gifts are left to send.
                FriendNoGiftCooldownPipContainer.SetActive(friendService.GetNumberOfGiftsLeftToSend() <= 0);
			}
		}
		

	}
}
