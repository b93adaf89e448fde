/*
 * Drives the friends dialog from the friend service. InitFromDefinition takes the service and
 * calls Refresh. Refresh sets the tag and gift labels, then asks for the friend list (and after it
 * the inbox) and for suggestions, and each list is filled when its callback arrives. Every row
 * comes from the one prefab and is wired to this class's handlers. Answering requests, collecting
 * or declining gifts, show/hide and blocking or unblocking all end in Refresh, which rebuilds the
 * lists rather than patching them. _editing is the only state kept between refreshes.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends.UI
{
	/// <summary>
	/// The friends hub: the player's own row and the friends, the inbox of friend requests and gifts,
	/// and players to add, one row each; finds a player by tag and sends social invites. Each row's
	/// buttons reach the friend service call they name; in editing, the friends' rows show their
	/// show/hide and block buttons.
	/// </summary>
	public class Component_NGUI_FriendHub : MonoBehaviour, IModalDialog
	{
		/// <summary>
		/// How many players GetFindFriendsList is asked for as suggestions.
		/// </summary>
		private const int SUGGESTION_COUNT = 10;
		/// <summary>
		/// Response codes passed to RespondFriendRequest and RespondGiftRequest. Accept and reject
		/// serve both friend requests and gifts; block is used only for friend requests.
		/// </summary>
		private const int RESPONSE_ACCEPT = 0;
		private const int RESPONSE_REJECT = 1;
		private const int RESPONSE_BLOCK = 3;

		public GameObject FriendScrollItemPrefab;
		public Transform FriendList;
		public Transform InboxList;
		public Transform SuggestionList;
		public UIInput TagInput;
		public UIButton FindButton;
		public UIButton InviteButton;
		public UIButton EditButton;
		public UILabel TagLabel;
		public UILabel GiftsLeftLabel;
		public Component_NGUI_FriendRequestCountPip RequestCountPip;
		public Component_NGUI_SocialDragonProgress SocialDragonProgress;

		private ISocialModuleFriendService _service;
		/// <summary>
		/// Toggled by the edit button. Refresh reads it so that rebuilt friend rows keep the
		/// show/hide UI in the current mode.
		/// </summary>
		private bool _editing;

		public void InitFromDefinition(ModalDialogDefinition definition)
		{
			_service = GGServices.GetFriendService();
			Refresh();
		}

		/// <summary>
		/// Fills the three lists anew from the friend service.
		/// </summary>
		public void Refresh()
		{
			GGUserModel.Player me = _service.GetMyUserModel();
			// With no user model the tag is left blank and the social dragon progress is not
			// updated.
			TagLabel.text = me == null ? string.Empty : me.Tag;
			GiftsLeftLabel.text = _service.GetNumberOfGiftsLeftToSend().ToString();
			if (me != null)
			{
				SocialDragonProgress.UpdateUI();
			}

			// The inbox is asked for once the friend list is in, so the two share one fetch of the friends.
			_service.GetFriendLists(friends =>
			{
				Clear(FriendList);
				// The player's own row goes first and, unlike the friends' rows, is not set to the
				// edit mode here.
				AddRow(FriendList).Init(_service.GetMyUserModel(), OnSendGift, OnVisit, OnShowHide, OnBlockFriend, OnReport);
				foreach (GGUserModel.Friend friend in friends)
				{
					Component_NGUI_FriendScrollItem row = AddRow(FriendList);
					row.Init(friend, OnSendGift, OnVisit, OnShowHide, OnBlockFriend, OnReport);
					row.SetShowHideUIActive(_editing);
				}
				_service.GetRequestsList(FillInbox, GGFriendUtils.ShowGenericError);
			}, GGFriendUtils.ShowGenericError);

			// Suggestions are fetched alongside the friends, and the two lists fill in whichever
			// order their callbacks come.
			_service.GetFindFriendsList(SUGGESTION_COUNT, users =>
			{
				Clear(SuggestionList);
				users.ForEach(AddSuggestion);
			}, GGFriendUtils.ShowGenericError);
		}

		private void FillInbox(List<GGBaseRequestModel> i_requests)
		{
			Clear(InboxList);
			foreach (GGBaseRequestModel request in i_requests)
			{
				// Gift requests become gift rows with the collect and decline handlers; every
				// other request is treated as a friend request.
				var gift = request as GGGiftRequestModel;
				if (gift != null)
				{
					AddRow(InboxList).Init(gift.From, new GGGiftModel(gift.SenderID, gift.GiftID, gift.RequestKey), OnCollectGift, OnDeclineGift, OnReport);
				}
				else
				{
					AddRow(InboxList).Init(request.From, (GGFriendRequestModel)request, OnAcceptRequest, OnDeclineRequest, OnBlockRequest, OnReport);
				}
			}
			RequestCountPip.UpdateUI();
		}

		public void OnFindClicked()
		{
			// The tag is trimmed first. A found player replaces the whole suggestion list with
			// that one row.
			_service.GetUserByTag(TagInput.value.Trim(), user =>
			{
				Clear(SuggestionList);
				AddSuggestion(user);
			}, GGFriendUtils.ShowGenericError);
		}

		/// <summary>
		/// Shares the game's invite link; the server counts the invite towards the social dragon.
		/// </summary>
		public void OnInviteClicked()
		{
			Application.OpenURL(MergeDragonsAppConfig.FRIENDS_INVITE_URL);
			// The invite is reported after the link is opened. On success only the progress bar
			// updates, not the lists.
			_service.SocialInviteSent(success =>
			{
				if (success)
				{
					SocialDragonProgress.UpdateUI();
				}
				else
				{
					GGFriendUtils.ShowGenericError();
				}
			});
		}

		public void OnEditClicked()
		{
			_editing = !_editing;
			// Switches the rows now in the list; rows built by a later Refresh read _editing
			// instead.
			foreach (Component_NGUI_FriendScrollItem row in FriendList.GetComponentsInChildren<Component_NGUI_FriendScrollItem>())
			{
				row.SetShowHideUIActive(_editing);
			}
		}

		public void OnExitClicked()
		{
			GetComponent<Component_NGUI_UITransition>().Hide();
			AudioManager.PlayDialogClosedSound();
		}

		private void OnSendGift(GGUserModel i_user, Component_NGUI_FriendScrollItem i_row)
		{
			// The gift is a random reward id addressed to the user's id, with its request key left
			// null.
			var gift = new GGGiftModel(i_user.Id, GGGiftManager.GetRandomGift().rewardId, null);
			_service.SendGiftToUser(i_user, gift, () =>
			{
				// On success only this row and the gifts-left count update, with no full Refresh.
				i_row.UpdateGiftButtonState();
				i_row.ShowGiftSentFX();
				GiftsLeftLabel.text = _service.GetNumberOfGiftsLeftToSend().ToString();
			}, code => GGFriendUtils.ShowGenericError());
		}

		private void OnVisit(GGUserModel i_user)
		{
			// OnExitClicked is the success callback, so the hub hides once the visit call
			// succeeds.
			_service.VisitCamp(i_user, OnExitClicked, GGFriendUtils.ShowGenericError);
		}

		private void OnShowHide(GGUserModel i_user, bool i_isHidden)
		{
			_service.SetUserShowHideStatus(i_user, i_isHidden, Refresh, GGFriendUtils.ShowGenericError);
		}

		/// <summary>
		/// A blocked friend gets the unblock dialog, any other the block dialog.
		/// </summary>
		private void OnBlockFriend(GGUserModel i_user, bool i_isBlocked)
		{
			Action action;
			if (i_isBlocked)
			{
				action = () => _service.UnblockPlayer(i_user, Refresh, GGFriendUtils.ShowGenericError);
			}
			else
			{
				Action block = GGFriendUtils.GetDefaultBlockAction(i_user);
				// The block path runs the default block action and then refreshes. Unblock
				// refreshes only when the service call succeeds.
				action = () => { block(); Refresh(); };
			}
			// !i_isBlocked chooses between the block and the unblock dialog, which is stacked over
			// the hub.
			PopupManager.Show(new ModalBlockUnBlockDefinition(!i_isBlocked, i_user, action), PopupAdditionMode.STACK);
		}

		private void OnReport(GGUserModel i_user)
		{
			GGFriendUtils.ShowBlockOrReportUser(i_user, GGFriendUtils.GetDefaultBlockAction(i_user));
		}

		private void OnAddFriend(GGUserModel i_user)
		{
			// The empty callback ignores the returned request, so the suggestion row is not
			// refreshed after sending.
			_service.InviteFriend(i_user, "find_friends", request => { }, GGFriendUtils.ShowGenericError);
		}

		private void OnAcceptRequest(GGFriendRequestModel i_request, Component_NGUI_FriendScrollItem i_row)
		{
			_service.RespondFriendRequest(i_request, RESPONSE_ACCEPT, key => Refresh(), GGFriendUtils.ShowGenericError);
		}

		private void OnDeclineRequest(GGFriendRequestModel i_request, Component_NGUI_FriendScrollItem i_row)
		{
			_service.RespondFriendRequest(i_request, RESPONSE_REJECT, key => Refresh(), GGFriendUtils.ShowGenericError);
		}

		private void OnBlockRequest(GGFriendRequestModel i_request, Component_NGUI_FriendScrollItem i_row)
		{
			_service.RespondFriendRequest(i_request, RESPONSE_BLOCK, key => Refresh(), GGFriendUtils.ShowGenericError);
		}

		/// <summary>
		/// A collected gift drops in the camp.
		/// </summary>
		private void OnCollectGift(GGGiftModel i_gift, Component_NGUI_FriendScrollItem i_row)
		{
			_service.RespondGiftRequest(i_gift.GiftRequestKey, RESPONSE_ACCEPT, keys =>
			{
				// The gift is dropped in the camp only after the server accepts the collect, and
				// the lists are then rebuilt.
				GGFriendUtils.DropGiftsInCamp(new List<string> { i_gift.GiftId });
				Refresh();
			}, GGFriendUtils.ShowGenericError);
		}

		private void OnDeclineGift(GGGiftModel i_gift, Component_NGUI_FriendScrollItem i_row)
		{
			_service.RespondGiftRequest(i_gift.GiftRequestKey, RESPONSE_REJECT, keys => Refresh(), GGFriendUtils.ShowGenericError);
		}

		private void AddSuggestion(GGUserModel i_user)
		{
			// Each suggestion row is told whether an invite has already been sent to this user.
			AddRow(SuggestionList).Init(i_user, _service.HasInviteBeenSent(i_user), OnVisit, OnAddFriend, OnReport);
		}

		private Component_NGUI_FriendScrollItem AddRow(Transform i_list)
		{
			// Passing false places the row in the list's local space, not at the prefab's world
			// position.
			return Instantiate(FriendScrollItemPrefab, i_list, false).GetComponent<Component_NGUI_FriendScrollItem>();
		}

		private static void Clear(Transform i_list)
		{
			// Destroy takes effect at the end of the frame, so during the same frame the old rows
			// are still children alongside the newly added ones.
			foreach (Transform row in i_list)
			{
				Destroy(row.gameObject);
			}
		}
	}
}
