/*
 * Describes what the screens need from the friends service. Quick queries return a value at once.
 * Server operations give no return value and report back through a success callback or an error
 * callback. Callers must handle both callbacks, since the outcome reaches them only through those.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The friends service as the screens use it.
	/// </summary>
	public interface ISocialModuleFriendService
	{
		bool IsAuthenticated();
		bool IsSocialModuleEnabled();
		GGUserModel.Player GetMyUserModel();
		bool HasCampProfileBeenSet();

		void SetProfileInfo(string i_campName, string i_profilePicUrl, Action i_successCallback, Action i_errorCallback);
		void SetUserStats(int i_dragonPower, int i_starCount, int i_score, int i_dragonsDiscovered, string i_bestLevelId, Action i_successCallback, Action i_errorCallback);

		void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback);
		void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback);
		void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback);
		void GetUserByTag(string tag, Action<GGUserModel> i_successCallback, Action i_errorCallback);
		int GetRequestCount();
		bool HasInviteBeenSent(GGUserModel user);

		void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback);
		/// <summary>
		/// Takes the response as a plain int, as RespondGiftRequest does, and the success callback
		/// hands back a string.
		/// </summary>
		void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback);
		void BlockPlayer(GGUserModel i_player, Action i_onSuccess, Action i_onError);
		void UnblockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback);
		void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback);
		void VisitCamp(GGUserModel i_user, Action i_successCallback, Action i_errorCallback);

		/// <summary>
		/// Unlike the other operations, the error callback here receives an int, so a failure can
		/// carry a value back to the caller.
		/// </summary>
		void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, Action i_successCallback, Action<int> i_errorCallback);
		/// <summary>
		/// Identifies the gift by its key string and, on success, returns a list of strings.
		/// </summary>
		void RespondGiftRequest(string i_giftKey, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback);
		bool HasUserBeenSentGift(GGUserModel user);
		int GetNumberOfGiftsLeftToSend();

		/// <summary>
		/// The result arrives as a bool through the callback, as with TryClaimSocialDragon and
		/// HijackFacebookLink.
		/// </summary>
		void SocialInviteSent(Action<bool> callback);
		bool IsSocialInviteInCooldown();
		string GetFormattedInviteCooldown();
		bool CanClaimSocialDragon();
		void TryClaimSocialDragon(Action<bool> callback);

		void HijackFacebookLink(Action<bool> callback);
	}
}
