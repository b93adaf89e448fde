/*
 * Provides the game's friends and social layer on top of a Nakama session. It signs the player in,
 * loads their gift and invite metadata, and then serves profile edits, friend lists, friend
 * requests, gifts, camp visits, social invites and device or Facebook linking through success and
 * error callbacks. Most public calls are async void methods: each one re-runs Authenticate when
 * `_isAuthenticated` is false, then calls `_friendApi`. They share `_myUser`, a FriendsBook cache
 * that goes stale after 10 minutes, a NotificationsBook cache refreshed after a polling interval,
 * and a PlayerPrefs suggestion cache that lasts 4 hours. Logout resets all of these so a new
 * Authenticate can rebuild them.
 */
namespace BrataRen.MergeDragons.BrataRen.Friends
{

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

using global::BrataRen.Framework.Services.GameBackend;
using global::BrataRen.Framework.Services.Saves;

public class GGNakamaFriendService : ISocialModuleFriendService, global::BrataRen.Framework.Services.IService
  {
    /// <summary>
    /// Key under which Authenticate stores the player's tag in the GGServices DB after each
    /// successful sign-in.
    /// </summary>
    public const string FRIEND_TAG_USERPREF = "FRIEND_TAG";

    /// <summary>
    /// Gifts allowed per reset window. GetGiftsRemaining computes GIFT_LIMIT minus GiftsSent and
    /// clamps at zero, so 7 sent gives 0 and 2 sent gives 3.
    /// </summary>
    private const int GIFT_LIMIT   = 5;
    /// <summary>
    /// CanClaimSocialDragon needs InvitesSent to reach this value, so the fourth successful invite
    /// unlocks the claim.
    /// </summary>
    private const int INVITE_LIMIT = 4;

    /// <summary>
    /// Value of status_code in RPC responses that means success. It is checked by SendGiftToUser,
    /// UnlinkFacebook, SetAsSecondaryDevice and HijackFacebookLink.
    /// </summary>
    private const int NAKAMA_SUCCESS       = 0;
    /// <summary>
    /// GetRequestsList hands the UI at most this many requests, but asks the server for ten times
    /// as many (100) per page.
    /// </summary>
    private const int NOTIFICATIONS_PULLED = 10;

    /// <summary>
    /// Response types accepted by RespondFriendRequest. Any value other than these three matches
    /// neither branch there, and no callback is invoked.
    /// </summary>
    private const int FRIEND_RESPONSE_ACCEPT = 0;
    private const int FRIEND_RESPONSE_REJECT = 1;
    private const int FRIEND_RESPONSE_BLOCK  = 3;

    /// <summary>
    /// Notification codes read by CategorizeNotifications. Notifications with any other code are
    /// dropped.
    /// </summary>
    private const int GIFT_NOTIFICATION_CODE          = 10;
    private const int FRIEND_REQUEST_PENDING_CODE     = -2;
    private const int FRIEND_REQUEST_ACCEPTED_CODE    = -3;

    private GGNakamaSessionApi _sessionApi;
    private GGNakamaFriendApi  _friendApi;

    private GGUserModel.Player  _myUser;
    private bool                _isAuthenticated;
    private NotificationsBook   _notifications;
    private string              _notificationCursor;
    private FriendsBook         _friendsBook;

    public GGNakamaFriendService(GGNakamaSessionApi sessionApi)
    {
      _sessionApi  = sessionApi;
      // The friend API is built on the same session object, so Logout's Invalidate affects both.
      _friendApi   = new GGNakamaFriendApi(_sessionApi);
      _friendsBook = new FriendsBook();
      _notifications = new NotificationsBook();
    }

    public void Awake()
    {
    }

    /// <summary>
    /// Starts sign-in without awaiting it. The result is only visible later through IsAuthenticated
    /// and GetMyUserModel.
    /// </summary>
    public void Start()
    {
      Authenticate();
    }

    public void Destroy()
    {
    }

    public bool IsAuthenticated()
    {
      return _isAuthenticated;
    }

    /// <summary>
    /// Wraps the private Task-based Authenticate for callers that use callbacks. A null callback is
    /// allowed.
    /// </summary>
    public async void Authenticate(Action<bool> callback)
    {
      bool authed = await Authenticate();

      if (callback != null)
        callback(authed);
    }

    public bool IsSocialModuleEnabled()
    {
      // Child mode turns the module off whatever the DB flag says. Otherwise the stored flag
      // decides, with a default used when the field is missing.
      return !MergeDragonsAppConfig.CHILD_MODE_ON &&
             GGServices.GetDB().GetBool(MDConsts.FRIENDS_ENABLED_FIELD, MDConsts.FRIENDS_ENABLED_DEFAULT);
    }

    public GGUserModel.Player GetMyUserModel()
    {
      return _myUser;
    }

    public bool HasCampProfileBeenSet()
    {
      // we use this to check if the player has set their camp name
      return _myUser != null && !string.IsNullOrEmpty(_myUser.CampName);
    }

    /// <summary>
    /// Requires a profile that already exists on the server. The fields are copied into `_myUser`
    /// before the upload, so the local model keeps the new values even if the upload fails.
    /// </summary>
    public async void SetUserStats(int i_dragonPower, int i_starCount, int i_score, int i_dragonsDiscovered,
      string i_bestLevelId, Action i_successCallback, Action i_errorCallback)
    {
      if(!_isAuthenticated)
      {
        // try authenticate again and if that fails just callback
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }
      // A null user means the last Authenticate failed. IsCreated false means SetProfileInfo has
      // not yet created the server profile.
      if (_myUser == null || !_myUser.IsCreated())
      {
        i_errorCallback();
        return;
      }

      _myUser.DragonsDiscovered = i_dragonsDiscovered;
      _myUser.BestLevelId = i_bestLevelId;
      _myUser.DragonPower = i_dragonPower;
      _myUser.StarCount = i_starCount;
      _myUser.Score = i_score;

      // GetStats packages the fields set above, so they must be assigned before this call.
      _friendApi.UpdateStats(_myUser.GetStats(), success =>
      {
        if (success)
          i_successCallback();
        else
          i_errorCallback();
      });
    }

    /// <summary>
    /// Creates the server profile on first use and updates it afterwards. `_myUser` is changed only
    /// inside a success callback, so a failure leaves the local name and picture as they were.
    /// </summary>
    public async void SetProfileInfo(string i_campName, string i_profilePicUrl, Action i_successCallback, Action i_errorCallback)
    {
      if(!_isAuthenticated)
      {
        // try authenticate again and if that fails just callback
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }
      if (_myUser == null)
      {
        i_errorCallback();
        return;
      }

      if (!_myUser.IsCreated())                                    //Profile has NOT been created on the server
      {
        _friendApi.CreateProfile(i_campName, i_profilePicUrl, (success, tag) =>
        {
          if (success)
          {
            // Only creation returns a tag. The update branch keeps the existing tag.
            _myUser.Tag          = tag;
            _myUser.Name         = i_campName;
            _myUser.CampName     = i_campName;
            _myUser.ProfilePicUrl = i_profilePicUrl;
            i_successCallback();
          }
          else
            i_errorCallback();
        });
      }
      else                                                        //Profile has been created on the server
      {
        _friendApi.UpdateInfo(i_campName, i_profilePicUrl, success =>
        {
          if (success)
          {
            _myUser.Name          = i_campName;
            _myUser.CampName      = i_campName;
            _myUser.ProfilePicUrl = i_profilePicUrl;
            i_successCallback();
          }
          else
            i_errorCallback();
        });
      }
    }

    /// <summary>
    /// Picks the camp source from a config flag. A null user fails right away without any network
    /// call.
    /// </summary>
    public async void VisitCamp(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      if (i_user != null)
      {
        if(MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED)
          VisitCampNakama(i_user, i_successCallback, i_errorCallback);
        else
          VisitCampGS(i_user, i_successCallback, i_errorCallback);
      }
      else
        i_errorCallback();
    }

    /// <summary>
    /// Any failed visit response falls back to the other backend. Only a camp that fails to parse
    /// reaches the error callback here.
    /// </summary>
    private async void VisitCampNakama(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
    {
      GGNakamaFriendApi.VisitResponse response = await _friendApi.VisitFriend(i_user.Id);
      if (!response.success)
      {
        VisitCampGS(i_user, i_successCallback, i_errorCallback);
        return;
      }

      GGFriendCamp friendCamp = ProcessFriendCamp(response.data.camp, response.data.dragons);
      if (friendCamp != null)
      {
        // The camp is loaded into the game before the success callback runs, so the caller sees it
        // already in place.
        global::Game.Instance.LoadFriendCamp(i_user, friendCamp);
        i_successCallback();
      }
      else
        i_errorCallback();
    }

    private void VisitCampGS(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
    {
      // Both the parse failure and the request failure paths end in the error callback.
      var request = new GetPlayerCampDataRequest(i_user.ServogramId, response =>
      {
        GGFriendCamp friendCamp = ProcessFriendCamp(response.PlayerHomeSaveData, response.PlayerMonstersSaveData);
        if (friendCamp != null)
        {
          global::Game.Instance.LoadFriendCamp(i_user, friendCamp);
          i_successCallback();
        }
        else
        {
          i_errorCallback();
        }
      }, error =>
      {
        i_errorCallback();
      });

      GameBackend.MDSocialModule.GetPlayerCampData(request);
    }
    /// <summary>
    /// Puts the camp and dragon strings into a dictionary shaped like a cloud save, then lets
    /// SplitMigratedData sort them into sync objects or binary blobs. Sync objects win when both
    /// entries exist and are non-empty. Binary data is used next. Otherwise, or on any exception,
    /// the error is shown and null is returned.
    /// </summary>
    private GGFriendCamp ProcessFriendCamp(string camp, string dragons)
    {
      try
      {
        // ref: GGSaveKeys.Camp, GGSaveKeys.CampMonsters
        var friendObject = new Dictionary<string, string>
        {
          { "Level_Home"     , camp    },
          { "_ownedMonsters" , dragons },
        };

        GGCloudSaveManager.CloudSaveSplitData cloudSaveData = GGCloudSaveManager.SplitMigratedData(friendObject);

        Dictionary<string, GGSyncObject> dataSyncObject = cloudSaveData.dataSyncObject;
        // Both keys must be present and non-empty. If either is missing, the code tries the binary
        // form instead of mixing the two formats.
        if (dataSyncObject != null &&
            dataSyncObject.TryGetValue("Level_Home", out GGSyncObject campSyncObject) &&
            dataSyncObject.TryGetValue("_ownedMonsters", out GGSyncObject monstersSyncObject) &&
            campSyncObject != null && !campSyncObject.IsEmpty() &&
            monstersSyncObject != null && !monstersSyncObject.IsEmpty())
        {
          var friendCamp = new GGFriendCamp(new SaveData_Level(campSyncObject),
            new SaveData_OwnedMonsters(monstersSyncObject));
          return friendCamp;
        }

        Dictionary<string, byte[]> existingDataBinary = cloudSaveData.dataBinary;
        if (existingDataBinary != null &&
            existingDataBinary.TryGetValue("Level_Home", out byte[] campData) &&
            existingDataBinary.TryGetValue("_ownedMonsters", out byte[] monstersData) &&
            campData != null && monstersData != null)
        {
          var friendCamp = new GGFriendCamp(new SaveData_Level(new GGBinaryReader(campData)),
            new SaveData_OwnedMonsters(new GGBinaryReader(monstersData)));

          return friendCamp;
        }

        GuiManager.ErrorMessage("Failed to load friend camp: data is invalid");
        return null;
      }
      catch (Exception e)
      {
        GuiManager.ErrorMessage(e, "Failed to load friend camp: " + e.Message);
        return null;
      }
    }

    /// <summary>
    /// Looks in the cached friends first and skips blocked ones, since includeBlocked is false. A
    /// blocked friend's tag therefore goes to the server lookup.
    /// </summary>
    public async void GetUserByTag(string tag, Action<GGUserModel> i_successCallback, Action i_errorCallback)
    {
      if(!_isAuthenticated)
      {
        // try authenticate again and if that fails just callback
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      GGUserModel user = _friendsBook.GetFriendByTag(tag, false);

      if (user != null)
        i_successCallback(user);
      else
        _friendApi.FindUser(tag, (ok, result) => { if (ok) i_successCallback(result); else i_errorCallback();});
    }

    /// <summary>
    /// If re-authentication fails, the error callback gets -1. Otherwise it gets the server's
    /// status_code.
    /// </summary>
    public async void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, Action i_successCallback,
      Action<int> i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        // try authenticate again and if that fails just callback
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback(-1);
          return;
        }
      }

      _friendApi.SendGift(i_user.Id, i_gift.GiftId, response =>
      {
        if (response.status_code == NAKAMA_SUCCESS)
        {
          // The server's list replaces the local recipients rather than adding to them, so
          // HasUserBeenSentGift matches the server after each send.
          var metaData = response.payload.ToObject<GGNakamaFriendApi.Payload.Metadata.Gifts>();
          _myUser.GiftRecipients.Clear();
          _myUser.GiftRecipients.AddRange(metaData.recipients);
          // Converts milliseconds to Unix seconds with integer division, so 1500 becomes 1.
          _myUser.GiftResetTimestamp = metaData.reset_timestamp / 1000;
          i_successCallback();
        }
        else
        {
          i_errorCallback(response.status_code);
        }
      });
    }

    /// <summary>
    /// The success callback always receives null and never a request model.
    /// </summary>
    public async void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      _friendApi.AddFriend(i_toUser.Id, success =>
      {
        if (success)
        {
          // AddPending uses Dictionary.Add, so inviting a user who is already pending throws
          // inside this callback.
          _friendsBook.AddPending(i_toUser);
          // The invited user is dropped from the cached suggestions so the find-friends list does
          // not offer them again.
          RemoveCachedSuggestion(i_toUser.Id);
          i_successCallback(null);
        }
        else
        {
          i_errorCallback();
        }
      });
    }

    public async void BlockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
    {
      if (i_userModel == null)
      {
        Debug.LogError("Tried to block a null player!");
        i_errorCallback();
        return;
      }

      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      // Runs before the server call, so the suggestion is gone even if the block fails.
      RemoveCachedSuggestion(i_userModel.Id);
      _friendApi.BlockUser(i_userModel.Id, success =>
      {
        if (success)
          i_successCallback();
        else
          i_errorCallback();
      });
    }

    public async void UnblockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      _friendApi.UnblockUser(i_userModel.Id, success =>
      {
        if (success)
        {
          // RemoveFriend does nothing for ids not in the friend map. Blocked users are stored as
          // friends with IsBlocked set, so unblocking removes their entry.
          _friendsBook.RemoveFriend(i_userModel.Id);
          i_successCallback();
        }
        else
          i_errorCallback();
      });
    }

    /// <summary>
    /// Answers synchronously with one hard-coded entry and does not use the network, authentication
    /// or the error callback.
    /// </summary>
    public void GetNPCs(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
    {
      i_successCallback(new List<GGUserModel.Friend>() { new GGUserModel.Friend()
      {
        Id = "10000000000000000000000000000001",
        ServogramId = "10000000000000000000000000000001",
        ProfileType = 1,
        Tag = "AAAAAAAAAA",
        ProfilePicUrl = "Profile_picture_7",
        Name = "Kala's Camp",
        CampName = "Kala's Camp",

        BestLevelId = string.Empty,
        DragonPower = 500,
        DragonsDiscovered = 1000,
        IsBlocked = false,
        IsHidden = false,
        Score = 500,
        StarCount = 500,
      }});
    }

    /// <summary>
    /// Within the 4-hour window the cached list is returned without signing in.
    /// </summary>
    public async void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback)
    {
      if (IsSuggestionsCacheExpired())
      {
        if (!_isAuthenticated)
        {
          bool authed = await Authenticate();
          if (!authed)
          {
            i_errorCallback();
            return;
          }
        }

        _friendApi.FindSuggestions((success, users) =>
        {
          // The expiry is reset even on failure. A failed fetch therefore leaves the old cached
          // list, or an empty one, in place until 4 hours have passed.
          ResetSuggestionsCampTimestamp();
          if (success)
          {
            CacheSuggestions(users);
            i_successCallback(new List<GGUserModel>(users));
          }
          else
          {
            i_errorCallback();
          }
        });
      }
      else
      {
        i_successCallback(ReadCachedSuggestions());
      }
    }

    /// <summary>
    /// Counts only what earlier GetRequestsList calls have cached. It never fetches on its own.
    /// </summary>
    public int GetRequestCount()
    {
      return _notifications.GetCount();
    }

    public bool HasInviteBeenSent(GGUserModel user)
    {
      if (user == null || String.IsNullOrEmpty(user.Id))
        return false;

      // Pending holds both sent and received requests (Nakama states 1 and 2), so a request
      // received from this user also counts as true.
      return _friendsBook.IsPending(user.Id);
    }

    public int GetSocialInvitesSent()
    {
      return _myUser?.InvitesSent ?? 0;
    }

    /// <summary>
    /// Does not check authentication. The local count changes only after the server confirms the
    /// invite.
    /// </summary>
    public void SocialInviteSent(Action<bool> callback)
    {
      _friendApi.SendSocialNetworkInvite((bool success, long timestamp) =>
      {
        if (success && _myUser != null)
        {
          _myUser.InvitesSent++;
          // Milliseconds from the server become Unix seconds, matching how Authenticate stores
          // this field.
          _myUser.InviteResetTimestamp = (long)(timestamp / 1000.0f);
          callback?.Invoke(true);
        }
        else
        {
          callback?.Invoke(false);
        }
      });
    }

    public void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback)
    {
      // dummy method
    }

    public bool IsUserHidden(GGUserModel user)
    {
      return false;
    }

    /// <summary>
    /// When the reset time has passed and at least one gift was used, the window has rolled over,
    /// so every user counts as not gifted even though the old recipients list is still stored.
    /// </summary>
    public bool HasUserBeenSentGift(GGUserModel user)
    {
      if (user == null)
        return false;

      // no need to track this any more.
      if (IsGiftingCooldownExpired() && GetGiftsRemaining() < GIFT_LIMIT)
        return false;

      // With a null `_myUser` the lifted comparison is false, so the loop does not run and the
      // result is false.
      for (var i = 0; i < _myUser?.GiftRecipients.Count; i++)
      {
        if (_myUser.GiftRecipients[i] == user.Id)
          return true;
      }

      return false;
    }

    public bool IsGiftingInCooldown()
    {
      // True only if at least one gift has been used and the reset time is still in the future.
      return GetGiftsRemaining() < GIFT_LIMIT && !IsGiftingCooldownExpired();
    }

    /// <summary>
    /// If `_myUser` is null or the timestamp cannot be converted, the error is shown and the
    /// cooldown counts as not expired.
    /// </summary>
    private bool IsGiftingCooldownExpired()
    {
      try
      {
        var giftExpiry = GGDate.FromUnixTime(_myUser.GiftResetTimestamp);
        var now        = DateTime.UtcNow;

        return now.Ticks > giftExpiry.Ticks;
      }
      catch (Exception e)
      {
        GuiManager.ErrorMessage(e);
        return false;
      }
    }
    public string GetFormattedGiftCooldown()
    {
      if (_myUser == null)
      {
        return String.Empty;
      }

      // Stays at 0 once the reset time has passed, so the formatted text shows a zero timer rather
      // than a negative one.
      var remainingTime = 0f;
      var giftExpiry    = GGDate.FromUnixTime(_myUser.GiftResetTimestamp);

      if (DateTime.UtcNow.Ticks < giftExpiry.Ticks)
      {
        remainingTime = (float)(giftExpiry - DateTime.UtcNow).TotalSeconds;
      }

      return string.Format(I2.Loc.ScriptLocalization.Script.Event_Camp_Side_Button_Before,
        "\n" + Timer.GetDisplayString(remainingTime, false));
    }

    public int GetNumberOfGiftsLeftToSend()
    {
      var remaining = GetGiftsRemaining();

      // Example: 3 gifts sent leaves 2. If the reset time has passed, the method reports the full
      // 5, because the server will have reset the count.
      if (remaining < GIFT_LIMIT && IsGiftingCooldownExpired())
        return GIFT_LIMIT;

      return remaining;
    }

    private int GetGiftsRemaining()
    {
      return Mathf.Max(GIFT_LIMIT - (_myUser?.GiftsSent ?? 0), 0);
    }

    public bool IsSocialInviteInCooldown()
    {
      // The null check only fails when `_myUser` is null. Otherwise the stored Unix seconds are
      // compared with the current UTC time.
      return _myUser?.InviteResetTimestamp != null && GGDate.FromUnixTime((long)_myUser?.InviteResetTimestamp) > DateTime.UtcNow;
    }

    public string GetFormattedFindFriendsCooldown()
    {
      // An expired cache shows a zero timer. Otherwise the timer counts down to the stored expiry.
      if (IsSuggestionsCacheExpired())
        return Timer.GetDisplayString(0f, false);

      return Timer.GetDisplayString((float)(GetSuggestionTimestamp() - DateTime.UtcNow).TotalSeconds, false);
    }

    public string GetFormattedInviteCooldown()
    {
      if (_myUser == null)
      {
        return String.Empty;
      }

      var expiry = GGDate.FromUnixTime(_myUser.InviteResetTimestamp);

      // The time difference is not clamped, so it is negative once the reset time has passed.
      return string.Format(I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Come_Back,
        GGEventDefinition.FormatTimeSpan(expiry - DateTime.UtcNow));
    }

    public bool CanClaimSocialDragon()
    {
      // A null user gives a null count, and comparing null with 4 is false.
      return _myUser?.InvitesSent >= INVITE_LIMIT;
    }

    public async void TryClaimSocialDragon(Action<bool> callback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          callback(false);
          return;
        }
      }

      // Checked locally after sign-in so that an ineligible player makes no server call.
      if (!CanClaimSocialDragon())
      {
        callback(false);
        return;
      }

      _friendApi.ClaimSocialReward(success =>
      {
        if (success && _myUser != null)
        {
          // Resets the count so the next claim needs another four invites.
          _myUser.InvitesSent = 0;
          _myUser.RewardsClaimed++;
          callback(true);
        }
        else
        {
          callback(false);
        }
      });
    }

    #region Cache helpers
    private List<GGUserModel> ReadCachedSuggestions()
    {
      // Suggestions live in PlayerPrefs under this key, and the expiry lives under a second key.
      // Both survive restarts until Logout clears them.
      string json = PlayerPrefs.GetString("__friends_cache", null);

      if (string.IsNullOrEmpty(json))
        return new List<GGUserModel>();

      // Returns a new list each time, so callers can change it without touching the stored JSON.
      return Newtonsoft.Json.JsonConvert.DeserializeObject<List<GGUserModel>>(json);
    }

    private void CacheSuggestions(GGUserModel[] users)
    {
      string json = Newtonsoft.Json.JsonConvert.SerializeObject(users);

      PlayerPrefs.SetString("__friends_cache", json);
      PlayerPrefs.Save();
    }

    private void ClearSuggestionCache()
    {
      PlayerPrefs.DeleteKey("__friends_cache");
      PlayerPrefs.DeleteKey("__friends_cache_timestamp");
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Removes only the first matching id. It rewrites the stored JSON only when a match is found,
    /// and leaves the expiry unchanged.
    /// </summary>
    private void RemoveCachedSuggestion(string userId)
    {
      List<GGUserModel> users = ReadCachedSuggestions();

      for (int i = 0; i < users.Count; i++)
      {
        if (users[i].Id == userId)
        {
          users.RemoveAt(i);
          CacheSuggestions(users.ToArray());
          break;
        }
      }
    }

    private void ResetSuggestionsCampTimestamp()
    {
      // Stores the expiry, 4 hours from now, as a tick count. It has no Save call of its own; in
      // GetFindFriendsList it runs just before CacheSuggestions, whose Save writes both keys.
      PlayerPrefs.SetString("__friends_cache_timestamp", DateTime.UtcNow.AddHours(4).Ticks.ToString());
    }

    public bool IsSuggestionsCacheExpired()
    {
      return DateTime.UtcNow.Ticks > GetSuggestionTimestamp().Ticks;
    }

    private DateTime GetSuggestionTimestamp()
    {
      long timestamp;
      string cache = PlayerPrefs.GetString("__friends_cache_timestamp", null);

      // A missing or unparseable value becomes DateTime.MinValue, so the cache counts as expired.
      // This is how the first call and a call after ClearSuggestionCache trigger a fetch.
      return !long.TryParse(cache, out timestamp) ? DateTime.MinValue : new DateTime(timestamp);
    }
    #endregion

    #region Nakama Authentication
    /// <summary>
    /// Success needs both the session sign-in and the metadata fetch. If the session fails,
    /// `_myUser` is cleared. If only the metadata fails, the flag becomes false but the previous
    /// `_myUser` stays.
    /// </summary>
    private async Task<bool> Authenticate()
    {
      if (await _sessionApi.Authenticate())
      {
        // The player model is built from the account before the metadata arrives, and is only
        // published to `_myUser` once every field has been filled.
        var player = GGUserModel.FromApiUser<GGUserModel.Player>(_sessionApi.account.User);
        try
        {
          var meta = await _friendApi.GetMetadata();

          player.InvitesSent          = meta.invite.invites_sent;
          // The server sends these timestamps in milliseconds and they are stored as Unix seconds.
          player.InviteResetTimestamp = meta.invite.reset_timestamp / 1000;
          player.RewardsClaimed       = meta.invite.rewards_claimed;
          player.GiftResetTimestamp   = meta.gifts.reset_timestamp / 1000;

          // The recipient list is rebuilt from scratch. A null or empty server array leaves it
          // empty.
          player.GiftRecipients.Clear();
          if (meta.gifts.recipients != null && meta.gifts.recipients.Length > 0)
            player.GiftRecipients.AddRange(meta.gifts.recipients);

          _myUser           = player;
          _isAuthenticated  = true;
          // The tag is saved only after a full sign-in, so the DB keeps the last tag that worked.
          GGServices.GetDB().SetString(FRIEND_TAG_USERPREF, player.Tag, true);
          return true;
        }
        catch (Exception e)
        {
          _isAuthenticated = false;
          Debug.LogException(e);
          return false;
        }
      }
      else
      {
        _myUser = null;
        _isAuthenticated = false;
        return false;
      }
    }
    #endregion

    public async void LinkFacebook(Action<bool> callback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          callback(false);
          return;
        }
      }

      try
      {
        // Any exception from the linking steps, including a failed unlink, is turned into a false
        // callback.
        await _LinkFacebook();
        callback?.Invoke(true);
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        callback?.Invoke(false);
      }
    }

    /// <summary>
    /// If the account is already linked to a different Facebook id, it is unlinked first. Then it
    /// is linked with the current token, and the account is fetched again so that account.User
    /// shows the new link.
    /// </summary>
    private async Task _LinkFacebook()
    {
      string linkedFacebookId = _sessionApi.account.User.FacebookId;

      if (!string.IsNullOrEmpty(linkedFacebookId) &&
          GGServices.GetFacebookAdapter().GetMe().Id != linkedFacebookId)
      {
        bool unlinked = await UnlinkFacebook();
        if (!unlinked)
          throw new Exception("Couldn't unlink facebook");
      }

      string fbToken = GGServices.GetFacebookAdapter().GetCurrentAccessToken();
      await _sessionApi.client.LinkFacebookAsync(_sessionApi.session, fbToken, false);
      await _sessionApi.FetchAccount();
    }

    private async Task<bool> UnlinkFacebook()
    {
      Nakama.IApiRpc result = await _sessionApi.client.RpcAsync(_sessionApi.session, "unlink_facebook");
      // The RPC payload is read as the common Response shape. Only a status_code of NAKAMA_SUCCESS
      // counts as unlinked.
      GGNakamaFriendApi.Response response = Newtonsoft.Json.JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);

      return response.status_code == NAKAMA_SUCCESS;
    }

    public async void SetAsSecondaryDevice(string tag, Action<bool> callback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          callback(false);
          return;
        }
      }

      try
      {
        var token = GGServices.GetFacebookAdapter()?.GetCurrentAccessToken();
        var reqData = new List<string>();

        // Only fields that are present are added, and JsonConvert.ToString quotes and escapes each
        // value. A tag of ABC with no token produces {"tag":"ABC"}, and with neither field the
        // body is {}.
        if (!string.IsNullOrEmpty(tag))
          reqData.Add($"\"tag\":{Newtonsoft.Json.JsonConvert.ToString(tag)}");
        if (!string.IsNullOrEmpty(token))
          reqData.Add($"\"token\":{Newtonsoft.Json.JsonConvert.ToString(token)}");

        var result   = await _sessionApi.client.RpcAsync(_sessionApi.session, "set_as_secondary_device", $"{{{string.Join(",", reqData)}}}");
        var response = Newtonsoft.Json.JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);
        var status   = response.status_code;

        // Status -4 asks for a Facebook link; once linked, the callback reports true.
        if (status == -4)
        {
          await _LinkFacebook();
          callback?.Invoke(true);
        }
        else if (status == NAKAMA_SUCCESS)
        {
          // On success the local state is dropped and rebuilt from the account the server now
          // returns. The callback reports true whatever the new sign-in returns.
          Logout();
          await Authenticate();
          callback?.Invoke(true);
        } else
        {
          callback?.Invoke(false);
        }
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        callback?.Invoke(false);
      }
    }

    public async void HijackFacebookLink(Action<bool> callback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          callback(false);
          return;
        }
      }

      try
      {
        var token    = GGServices.GetFacebookAdapter().GetCurrentAccessToken();
        // A null token is sent as an empty string so the body stays valid JSON. The link call
        // below only runs if the server accepts.
        var result   = await _sessionApi.client.RpcAsync(_sessionApi.session, "hijack_facebook_link", "{\"fb_token\":" + Newtonsoft.Json.JsonConvert.ToString(token ?? string.Empty) + "}");
        var response = Newtonsoft.Json.JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);
        var status   = response.status_code == NAKAMA_SUCCESS;

        if (!status)
        {
          callback?.Invoke(false);
          return;
        }

        await _sessionApi.client.LinkFacebookAsync(_sessionApi.session, token, true);
        callback?.Invoke(true);
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        callback?.Invoke(false);
      }
    }

    /// <summary>
    /// Clears every cache, including the notification paging cursor, so the next Authenticate,
    /// GetFriendLists or GetRequestsList starts with nothing cached.
    /// </summary>
    private void Logout()
    {
      _isAuthenticated = false;
      _sessionApi.Invalidate();
      _friendsBook.Clear();
      _notifications.Clear();
      _notificationCursor = null;
      ClearSuggestionCache();

      _myUser = null;
    }

    #region Notifications
    /// <summary>
    /// Stores friend and gift requests once per RequestKey. The map gives lookup by key and the
    /// list keeps arrival order for GetList.
    /// </summary>
    private class NotificationsBook
    {
      /// <summary>
      /// Starts at DateTime's default value, so IsStale is true until ParseNotifications first sets
      /// it.
      /// </summary>
      private DateTime lastUpdated;

      private readonly Dictionary<string, GGBaseRequestModel> _notificationMap = new Dictionary<string, GGBaseRequestModel>();
      private readonly List<GGBaseRequestModel> _notifications = new List<GGBaseRequestModel>();

      public void Remove(string key)
      {
        if (_notificationMap.ContainsKey(key))
        {
          var oldRequest = _notificationMap[key];

          _notificationMap.Remove(key);
          _notifications.Remove(oldRequest);
        }
      }

      public void Add(GGBaseRequestModel request)
      {
        // A duplicate key is ignored. Re-reading the same server page does not create duplicate
        // entries.
        if (!_notificationMap.ContainsKey(request.RequestKey))
        {
          _notifications.Add(request);
          _notificationMap.Add(request.RequestKey, request);
        }
      }

      public List<GGBaseRequestModel> GetList(int limit)
      {
        // Returns a copy holding the first `limit` entries in the order they were added.
        return _notifications.Take(limit).ToList();
      }

      public int GetCount()
      {
        return _notifications.Count;
      }

      public void Clear()
      {
        _notifications.Clear();
        _notificationMap.Clear();
      }

      public bool IsStale()
      {
        return (GGDate.UtcNow() - lastUpdated).TotalSeconds > MergeDragonsAppConfig.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL;
      }

      public void SetLastUpdated(DateTime date)
      {
        lastUpdated = date;
      }
    }
    #endregion

    public async void RespondGiftRequest(string i_giftKey, int i_responseType,
      Action<List<string>> i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      // Sends the single key through the same consume call as the bulk version, and returns that
      // one-item list on success.
      List<string> giftKeys = new List<string>() { i_giftKey };

      _friendApi.ConsumeGifts(giftKeys, success =>
      {
        if (success)
        {
          _notifications.Remove(i_giftKey);
          i_successCallback(giftKeys);
        }
        else
          i_errorCallback();
      });
    }

    public async void RespondGiftRequestBulk(List<string> i_giftKeys, int i_responseType,
      Action<List<string>> i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      _friendApi.ConsumeGifts(i_giftKeys, success =>
      {
        if (success)
        {
          // Local entries are removed only after the server confirms, so a failure leaves every
          // gift listed.
          foreach (string key in i_giftKeys)
          {
            _notifications.Remove(key);
          }

          i_successCallback(i_giftKeys);
        }
        else
          i_errorCallback();
      });
    }

    public async void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      // Runs before any response is checked, so the sender leaves the suggestions even if the
      // server call then fails.
      RemoveCachedSuggestion(i_friendRequest.From.Id);
      if (i_responseType == FRIEND_RESPONSE_ACCEPT)
      {
        // The notification and the pending entry are removed only after the server accepts the
        // invitation.
        bool success = await _friendApi.AcceptInvitation(i_friendRequest.From.Id, i_friendRequest.RequestKey);
        if (!success)
        {
          i_errorCallback();
          return;
        }

        _notifications.Remove(i_friendRequest.RequestKey);
        _friendsBook.AcceptPending(i_friendRequest.From.Id);
        i_successCallback(null);
      }
      else if (i_responseType == FRIEND_RESPONSE_REJECT || i_responseType == FRIEND_RESPONSE_BLOCK)
      {
        bool isBlocking = i_responseType == FRIEND_RESPONSE_BLOCK;
        bool success = await _friendApi.DeclineInvitation(i_friendRequest.From.Id, i_friendRequest.RequestKey, isBlocking);
        if (!success)
        {
          i_errorCallback();
          return;
        }

        _notifications.Remove(i_friendRequest.RequestKey);

        // Rejecting also removes the friend relation on the server. Blocking skips that step,
        // presumably because the block record must remain.
        bool unfriend = !isBlocking;
        if (unfriend)
        {
          success = await _friendApi.RemoveFriend(i_friendRequest.From.Id);
          if (!success)
          {
            i_errorCallback();
            return;
          }
        }

        // Runs only after every server step has succeeded. An error at any earlier step leaves the
        // pending entry in place.
        _friendsBook.RemovePending(i_friendRequest.From.Id);
        i_successCallback(null);
      }
    }

    /// <summary>
    /// Serves the cached requests while they are fresh. Otherwise it makes sure friends are loaded,
    /// because gifts are matched to cached friends, then fetches the next page and parses it.
    /// </summary>
    public async void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      if (!_notifications.IsStale())
      {
        i_successCallback(_notifications.GetList(NOTIFICATIONS_PULLED));
        return;
      }

      if (!_friendsBook.IsPopulated())
      {
        bool success = await FetchFriends();
        if (!success)
        {
          i_errorCallback?.Invoke();
          return;
        }
      }

      GGNakamaFriendApi.NotificationResponse response = await _friendApi.GetNotifications(NOTIFICATIONS_PULLED * 10, _notificationCursor);
      if (!response.success)
      {
        i_errorCallback();
        return;
      }

      // An empty page leaves the cursor and the last-updated time unchanged, so the next call
      // fetches again.
      if (response.notifications.Length > 0)
      {
        bool success = await ParseNotifications(response.notifications);
        if (!success)
        {
          i_errorCallback();
          return;
        }

        // The cursor moves forward only after a page parses successfully, so a failed page is
        // requested again next time.
        _notificationCursor = response.cursor;
      }

      i_successCallback(_notifications.GetList(NOTIFICATIONS_PULLED));
    }

    /// <summary>
    /// Accepted invites are handled first, so senders who have just become friends are in the book
    /// when their gifts are matched. Pending invites come last because they need user details from
    /// the server.
    /// </summary>
    private async Task<bool> ParseNotifications(Nakama.IApiNotification[] notifications)
    {
      var category = CategorizeNotifications(notifications);

      bool hasAccepted = category.acceptedInvites.Count > 0;
      if (hasAccepted)
      {
        IEnumerable<string> acceptedInvites = category.acceptedInvites.Select(i => i.friendId);
        // A pending user becomes a friend only if the server consumed the accepted notifications.
        // If not, the notifications come back on a later fetch.
        var clear = await _friendApi.ConsumeNotifications(category.acceptedInvites.Select(i => i.notificationId));
        if (clear)
        {
          foreach (string acceptedInvite in acceptedInvites)
          {
            _friendsBook.AcceptPending(acceptedInvite);
          }
        }
      }

      foreach (GGGiftRequestModel giftRequestModel in category.gifts)
      {
        GGUserModel.Friend friend = _friendsBook.GetFriendById(giftRequestModel.SenderID);
        if(friend != null)
        {
          giftRequestModel.From = friend;
          _notifications.Add(giftRequestModel);
        }
        else
        {
          // A gift from someone not in the friend list is logged and not stored.
          Debug.LogError(
            $"[Nakama] Received a gift but failed to find friend ID={giftRequestModel.SenderID}, gift={giftRequestModel.GiftID}");
        }
      }

      bool hasPending = category.pendingInvites.Count > 0;
      if (hasPending)
      {
        IEnumerable<string> pendingInvites = category.pendingInvites.Select(i => i.SenderId);
        // Senders already pending are filtered out. This avoids the exception from AddPending and
        // avoids fetching users again.
        string[] senderIds = pendingInvites.Where(IsNotPending).ToArray();
        if (senderIds.Length > 0)
        {
          Nakama.IApiUser[] users = await _friendApi.GetUsers(senderIds);
          // Returning false leaves the last-updated time unchanged, so GetRequestsList retries
          // later. Gifts added above stay in the book, and Add ignores them as duplicates on the
          // retry.
          if (users == null) return false;

          foreach (Nakama.IApiUser user in users)
          {
            var model = GGUserModel.FromApiUser<GGUserModel>(user);
            _friendsBook.AddPending(model);
          }
        }

        foreach (GGFriendRequestModel invite in category.pendingInvites)
        {
          // If GetUsers did not return a sender, GetPending gives null, and the invite is stored
          // with a null From.
          invite.From = _friendsBook.GetPending(invite.SenderId);
          _notifications.Add(invite);
        }
      }

      _notifications.SetLastUpdated(GGDate.UtcNow());
      return true;
    }

    /// <summary>
    /// Sorts one page into gifts, pending invites and accepted invites. Each list is sized to the
    /// page count as an upper bound.
    /// </summary>
    private NotificationCategory CategorizeNotifications(Nakama.IApiNotification[] notifications)
    {
      var count = notifications.Length;
      var category = new NotificationCategory()
      {
        gifts           = new List<GGGiftRequestModel>(count),
        pendingInvites  = new List<GGFriendRequestModel>(count),
        acceptedInvites = new List<AcceptedInvite>(count),
      };
      
      foreach (Nakama.IApiNotification notification in notifications)
      {
        switch (notification.Code)
        {
          // Gifting
          case GIFT_NOTIFICATION_CODE:
          {
            var payload = GGJson.Deserialize<GGNakamaFriendApi.Payload.Gift>(notification.Content);

            // A gift with no sender or no gift id is reported on screen and skipped.
            if (!string.IsNullOrEmpty(notification.SenderId) && !string.IsNullOrEmpty(payload.gift_id))
            {
              var giftRequestModel = new GGGiftRequestModel(notification.SenderId, _myUser, notification.Id, payload.gift_id);
              category.gifts.Add(giftRequestModel);
            }
            else
            {
              GuiManager.ErrorMessage(
                $"Received gift [id={notification.Id}] with invalid data: {notification.Content}");
            }
            break;
          }

          // Friend request, pending invite
          case FRIEND_REQUEST_PENDING_CODE:
          {
            // The notification id becomes the request key that RespondFriendRequest later removes.
            var invite = new GGFriendRequestModel(notification.SenderId, _myUser, notification.Id, string.Empty, 0);
            category.pendingInvites.Add(invite);
            break;
          }

          // Friend request, get accepted by other user
          case FRIEND_REQUEST_ACCEPTED_CODE:
          {
            var invite = new AcceptedInvite()
            {
              notificationId = notification.Id,
              friendId       = notification.SenderId,
            };
            category.acceptedInvites.Add(invite);
            break;
          }
        }
      }
      return category;
    }

    public async void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
    {
      if (!_isAuthenticated)
      {
        // try authenticate again and if that fails just callback
        bool authed = await Authenticate();
        if (!authed)
        {
          i_errorCallback();
          return;
        }
      }

      // The cache counts only while it is populated and less than 10 minutes old.
      if (_friendsBook.IsPopulated())
      {
        i_successCallback?.Invoke(_friendsBook.GetList());
        return; // we have cached data that is not stale, we can use this instead of a call to the server.
      }

      bool success = await FetchFriends();
      if (success)
      {
        i_successCallback?.Invoke(_friendsBook.GetList());
      }
      else
      {
        i_errorCallback?.Invoke();
      }
    }

    /// <summary>
    /// Maps Nakama friend states to the book: 0 is a friend, 3 is a friend stored as blocked, and 1
    /// or 2 is pending in either direction. Disabled users and other states are dropped. A null
    /// input gives empty lists.
    /// </summary>
    private static FriendsCategory CategorizeFriends(Nakama.IApiFriend[] friends)
    {
      var category = new FriendsCategory()
      {
        friends = new List<GGUserModel.Friend>(),
        pending = new List<GGUserModel>(),
      };

      if (friends == null) return category;

      foreach (Nakama.IApiFriend friend in friends)
      {
        var model = GGUserModel.FromApiUser<GGUserModel.Friend>(friend.User);
        if (model.Disabled) continue;

        switch (friend.State)
        {
          // friend
          case 0:
          // blocked
          case 3:
            model.IsBlocked = friend.State == 3;
            category.friends.Add(model);
            break;
          // invite send / recv
          case 1:
          case 2:
            category.pending.Add(model);
            break;
        }
      }

      return category;
    }

    private async Task<bool> FetchFriends()
    {
      Nakama.IApiFriend[] friends = await _friendApi.GetFriends();
      // A null result means the fetch failed, and the existing book is left untouched.
      if (friends == null) return false;

      // Cleared before Populate so that pending entries are not kept from the previous load.
      _friendsBook.Clear();

      var category = CategorizeFriends(friends);
      _friendsBook.Populate(category);
      return true;
    }

    private bool IsNotPending(string id)
    {
      return !_friendsBook.IsPending(id);
    }

    #region Friend Book
    /// <summary>
    /// Caches friends by id in both a list and a map, plus pending users. It counts as populated
    /// only for 10 minutes after Populate.
    /// </summary>
    private class FriendsBook
    {
      private const double FRIENDLIST_EXPIRING_MINUTES = 10;

      private Dictionary<string, GGUserModel> pending = new Dictionary<string, GGUserModel>();
      private Dictionary<string, GGUserModel.Friend> friendMap = new Dictionary<string, GGUserModel.Friend>();
      private List<GGUserModel.Friend>       friends = new List<GGUserModel.Friend>();
      private bool     isPopulated;
      private DateTime lastUpdate;

      public FriendsBook()
      {
      }

      /// <summary>
      /// Searches the list, so it finds blocked friends as well.
      /// </summary>
      public GGUserModel.Friend GetFriendById(string userId)
      {
        foreach (GGUserModel.Friend friend in friends)
        {
          if (friend.Id == userId)
            return friend;
        }

        return null;
      }

      public GGUserModel GetFriendByTag(string tag, bool includeBlocked)
      {
        foreach (GGUserModel.Friend friend in friends)
        {
          if (friend.Tag == tag)
          {
            if (includeBlocked || !friend.IsBlocked)
              return friend;
          }
        }

        return null;
      }
      public List<GGUserModel.Friend> GetList()
      {
        // Returns the book's own list, not a copy. Callers see later changes, and Clear empties a
        // list they may still hold.
        return friends ?? new List<GGUserModel.Friend>(0);
      }

      public GGUserModel GetPending(string userId)
      {
        pending.TryGetValue(userId, out var pendingUser);
        return pendingUser;
      }

      public bool IsPending(string userId)
      {
        return pending.ContainsKey(userId);
      }

      public bool IsFriend(string userId)
      {
        return friendMap.ContainsKey(userId);
      }

      public void AddPending(GGUserModel friend)
      {
        // Dictionary.Add throws if the id is already pending, which is why callers filter with
        // IsPending.
        pending.Add(friend.Id, friend);
      }

      public void RemovePending(string userId)
      {
        pending.Remove(userId);
      }

      public void RemoveFriend(string userId)
      {
        if (!IsFriend(userId)) return;

        GGUserModel.Friend friend = friendMap[userId];
        friendMap.Remove(userId);
        friends.Remove(friend);
      }

      /// <summary>
      /// Moves a pending user into both the friend list and the friend map. An id that is not
      /// pending is ignored.
      /// </summary>
      public void AcceptPending(string userId)
      {
        if (!IsPending(userId))
          return;

        GGUserModel  pendingUser = pending[userId];
        pending.Remove(userId);

        var friend = new GGUserModel.Friend(pendingUser);
        friends.Add(friend);
        // Dictionary.Add throws if the id is already a friend.
        friendMap.Add(userId, friend);
      }

      /// <summary>
      /// Takes over the category's lists directly. Duplicate ids in either list make ToDictionary
      /// throw.
      /// </summary>
      public void Populate(FriendsCategory category)
      {
        friends = category.friends;
        friendMap = friends.ToDictionary(f => f.Id, f => f);
        pending = category.pending.ToDictionary(f => f.Id, f => f);

        isPopulated = true;
        lastUpdate = GGDate.UtcNow();
      }

      public bool IsPopulated()
      {
        return isPopulated && !IsStale();
      }

      public bool IsStale()
      {
        return (GGDate.UtcNow() - lastUpdate).TotalMinutes > FRIENDLIST_EXPIRING_MINUTES;
      }

      public void Clear()
      {
        // The null-conditional calls guard the fields Populate replaced. The last-update time is
        // not changed here, because isPopulated alone forces a reload.
        pending?.Clear();
        friends?.Clear();
        friendMap?.Clear();
        isPopulated = false;
      }
    }
    #endregion

    /// <summary>
    /// Result of CategorizeFriends, passed straight into FriendsBook.Populate.
    /// </summary>
    private struct FriendsCategory
    {
      public List<GGUserModel.Friend> friends;
      public List<GGUserModel>        pending;
    }

    /// <summary>
    /// Result of CategorizeNotifications, read by ParseNotifications in the order accepted, gifts,
    /// pending.
    /// </summary>
    private struct NotificationCategory
    {
      public List<GGGiftRequestModel>    gifts;
      public List<GGFriendRequestModel>  pendingInvites;
      public List<AcceptedInvite>        acceptedInvites;
    }

    /// <summary>
    /// Keeps the notification id to consume and the sender who became a friend.
    /// </summary>
    private struct AcceptedInvite
    {
      public string notificationId;
      public string friendId;
    }
  }
}
