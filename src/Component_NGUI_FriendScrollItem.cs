/*
 * Fills one scroll-list row for a user in the friends UI and, depending on which Init overload is
 * called, shows a different set of sections: own player, friend with gift and visit, add-friend
 * row, inbox gift, or inbox friend request. Every Init first runs SetUserInfo to store the user
 * and fill the name, power, star and picture widgets, then stores the callbacks for that mode and
 * switches containers on or off. The UI click handlers later pass the stored user, gift or request
 * to those callbacks, and some also play a sound. Each handler assumes the Init that sets its
 * callback has been called, because only the collect handler checks for null. The gift/visit
 * section is shown through a one-frame coroutine guarded by _isGiftVisitEnabled, so the last
 * enable or disable request made before that frame decides the result.
 */
using System;
using System.Collections;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_FriendScrollItem : MonoBehaviour
{
    public UILabel PlayerName;
    public UILabel DragonPower;
    public UILabel StarCount;
    public Component_NGUI_CampProfilePic ProfilePic;
    public UILabel ShowHideLabel;
    public UISprite ShowHideButtonSprite;
    public UILabel BlockLabel;
    public UISprite BlockButtonSprite;

    public GameObject GiftButtonContainer;
    /// <summary>
    /// UpdateGiftButtonState leaves exactly one of these three active.
    /// </summary>
    public GameObject GiftAvailableContainer;
    public GameObject GiftSentContainer;
    public GameObject GiftDisabledContainer;

    public GameObject PlayerStatsContainer;
    public GameObject GiftVisitFriendContainer;
    public GameObject ShowHideFriendContainer;
    public GameObject AddFriendContainer;
    public GameObject InboxGiftContainer;
    public GameObject InboxFriendContainer;
    public GameObject PlayerProfileContainer;
    public GameObject FriendAddedGraphic;
    public GameObject AddButton;

    public UIButton GiftingButton;
    public UISprite GiftingIcon;
    public GameObject GiftFX;

    /// <summary>
    /// _user is set by every Init. _gift and _friendRequestModel are set only by their own
    /// overloads and are not cleared by the others, so a reused row keeps their old values.
    /// </summary>
    private GGUserModel _user;
    private GGGiftModel _gift;
    private GGFriendRequestModel _friendRequestModel;

    private Action<GGUserModel, Component_NGUI_FriendScrollItem> _onSendGiftClicked;
    private Action<GGGiftModel, Component_NGUI_FriendScrollItem> _onCollectGiftClicked;
    private Action<GGGiftModel, Component_NGUI_FriendScrollItem> _onGiftDeclined;
    private Action<GGUserModel> _onVisitClicked;
    private Action<GGUserModel> _onAddFriendClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onAcceptRequestClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onDeclineRequestClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onBlockRequestClicked;
    private Action<GGUserModel, bool> _onShowHideStatusChanged;
    private Action<GGUserModel, bool> _onBlockFriendClicked;
    private Action<GGUserModel> _onReportFriendClicked;

    public GameObject TextEffectContainer;

    /// <summary>
    /// Set only by SetShowHideUIActive. It is false on a new row and is read by
    /// UpdateShowHideButtonState.
    /// </summary>
    private bool _isFriendHidden;
    /// <summary>
    /// Holds the latest requested state. TurnItOffAndOnAgain reads it after its wait, so a disable
    /// that arrives later still wins.
    /// </summary>
    private bool _isGiftVisitEnabled;

    /// <summary>
    /// Disabling hides the container at once. Enabling hides it now and shows it again one frame
    /// later, through a coroutine attached via SceneAttachment rather than this component's
    /// StartCoroutine.
    /// </summary>
    private void EnableGiftVisitContainer(bool enable)
    {
        _isGiftVisitEnabled = enable;
        if (enable)
        {
            SceneAttachment.AttachCoroutine(TurnItOffAndOnAgain());
        }
        else
        {
            GiftVisitFriendContainer.SetActive(false);
        }
    }

    private IEnumerator TurnItOffAndOnAgain()
    {
        GiftVisitFriendContainer.SetActive(false);

        yield return null;

        // The object may be destroyed during the one-frame wait, so the reactivation checks it
        // again; Unity's overloaded == reports a destroyed object as null. A disable asked for
        // during the wait (editing mode) keeps the container off.
        if (GiftVisitFriendContainer != null && _isGiftVisitEnabled)
        {
            GiftVisitFriendContainer.SetActive(true);
        }
    }

    // Player
    public void Init(GGUserModel user)
    {
        // The own-player row stores no callbacks. Only the stats section stays visible.
        SetUserInfo(user);
        // Requires a UISprite on the same GameObject. The tint marks the player's own row.
        GetComponent<UISprite>().spriteName = "YourProfileTint";

        PlayerStatsContainer.SetActive(true);

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(false);
    }

    public void Init(GGUserModel user, Action<GGUserModel, Component_NGUI_FriendScrollItem> onSendGiftClicked,
        Action<GGUserModel> onVisitClicked, Action<GGUserModel, bool> onShowHideStatusChanged,
        Action<GGUserModel, bool> onBlockFriendClicked, Action<GGUserModel> onReportFriendClicked)
    {
        // The show/hide, block and gift buttons are redrawn before the callbacks are stored. The
        // show/hide state comes from _isFriendHidden as left by earlier use of this row, which is
        // false on a new one.
        SetUserInfo(user);
        UpdateShowHideButtonState();
        UpdateBlockButtonState();
        UpdateGiftButtonState();

        PlayerStatsContainer.SetActive(true);

        var friend = user as GGUserModel.Friend;
        // This line only ever hides the gift button, for friends whose ProfileType is 1. Other
        // users leave GiftButtonContainer as it was.
        if (user is GGUserModel.Friend && friend !=null && friend.ProfileType == 1)
        {
            GiftButtonContainer.SetActive(false);
        }

        _onSendGiftClicked = onSendGiftClicked;
        _onVisitClicked = onVisitClicked;
        _onBlockFriendClicked = onBlockFriendClicked;
        _onReportFriendClicked = onReportFriendClicked;
        _onShowHideStatusChanged = onShowHideStatusChanged;

        // Gift/visit is shown only for Friend instances and the profile button only for Player, so
        // a user that is neither gets both hidden.
        EnableGiftVisitContainer(user is GGUserModel.Friend);
        var isPlayer = user is GGUserModel.Player;
        PlayerProfileContainer.SetActive(isPlayer);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);

        ToggleReportButton(!isPlayer);

        if (isPlayer)
        {
            GetComponent<UISprite>().spriteName = "YourProfileTint";
        }
    }


    public void Init(GGUserModel user, bool hasFriendRequestBeenSent, Action<GGUserModel> onVisitClicked, Action<GGUserModel> onAddFriendClicked, Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);

        PlayerStatsContainer.SetActive(true);

        _onAddFriendClicked = onAddFriendClicked;
        _onVisitClicked = onVisitClicked;
        _onReportFriendClicked = onReportFriendClicked;

        // The request-sent flag chooses between the sent graphic and the add button.
        FriendAddedGraphic.SetActive(hasFriendRequestBeenSent);
        AddButton.SetActive(!hasFriendRequestBeenSent);

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        // The add section is hidden when the user is already a Friend.
        AddFriendContainer.SetActive(!(user is GGUserModel.Friend));
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(true);
    }

    public void Init(GGUserModel user, GGGiftModel gift, Action<GGGiftModel, Component_NGUI_FriendScrollItem> onCollectGiftClicked, Action<GGGiftModel, Component_NGUI_FriendScrollItem> onGiftDeclined, Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);

        PlayerStatsContainer.SetActive(false);

        // A non-null gift makes IsGift true, and the gift is what collect or decline later pass
        // on.
        _gift = gift;
        _onCollectGiftClicked = onCollectGiftClicked;
        _onGiftDeclined = onGiftDeclined;
        _onReportFriendClicked = onReportFriendClicked;

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(true);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(false);
    }

    public void Init(GGUserModel user, GGFriendRequestModel friendRequest, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onAcceptRequestClicked, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onDeclineRequestClicked, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onBlockRequestClicked, Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);

        PlayerStatsContainer.SetActive(false);

        // The accept, decline and block handlers pass this stored request along with this row.
        _friendRequestModel = friendRequest;
        _onAcceptRequestClicked = onAcceptRequestClicked;
        _onDeclineRequestClicked = onDeclineRequestClicked;
        _onBlockRequestClicked = onBlockRequestClicked;
        _onReportFriendClicked = onReportFriendClicked;

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(true);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(true);
    }

    private void SetUserInfo(GGUserModel user)
    {
        _user = user;
        // On null the field is still overwritten and the labels keep their earlier text. The
        // calling Init then carries on toggling containers.
        if (_user == null)
        {
            Debug.LogError("[Nakama] Scroll item set user info to null");
            return;
        }

        PlayerName.text = user.Name;
        // "N0" adds group separators for the current culture, so 1234567 shows as "1,234,567"
        // under en-US.
        DragonPower.text = user.DragonPower.ToString("N0");
        StarCount.text = user.StarCount.ToString();

        ProfilePic.Init(user.ProfilePicUrl, null);

        var friend = user as GGUserModel.Friend;
        if (user is GGUserModel.Friend && friend !=null && friend.ProfileType == 1)
        {
            ProfilePic.FbFrame.SetActive(false);
        }

        // Reads FbFrame's own active flag after ProfilePic.Init and the line above. The name color
        // is only ever set to blue here, never reset.
        if (ProfilePic.FbFrame.activeSelf)
        {
            PlayerName.color = Color.blue;
        }
    }

    public bool IsOwnProfile
    {
        get { return _user is GGUserModel.Player; }
    }

    public bool IsGift
    {
        get { return _gift != null; }
    }

    public GGGiftModel Gift
    {
        get { return _gift; }
    }

    public GGUserModel User
    {
        get { return _user; }
    }

    public bool IsFriendBlocked
    {
        // Returns false for any user that is not a Friend, including null.
        get { GGUserModel.Friend user = _user as GGUserModel.Friend;
              return user?.IsBlocked ?? false;}
        // Needs a Friend: the cast throws InvalidCastException for other types and
        // NullReferenceException for a null _user.
        set { ((GGUserModel.Friend) _user).IsBlocked = value; }
    }

    /// <summary>
    /// Sets hide button to hidden or active
    /// </summary>
    /// <param name="isActive">wether or not the show container will currently be active, triggered from the parent</param>
    /// <param name="isHidden">is the friend currently hidden</param>
    /// <param name="isBlocked">is the friend blocked</param>
    public void SetShowHideUIActive(bool isActive, bool isHidden = false, bool isBlocked = false)
    {
        // The own profile row ignores show/hide mode completely.
        if (IsOwnProfile)
        {
            return;
        }

        // Entering the mode hides gift/visit at once. Leaving it asks to show gift/visit again
        // next frame for any non-player user, including rows set up by the search or inbox
        // overloads.
        EnableGiftVisitContainer(!isActive);

        ShowHideFriendContainer.SetActive(isActive);

        if (isActive)
        {
            ToggleReportButton(false);
        }

        // Stored after the containers switch. Both Update calls then redraw, from this flag and
        // from the user's IsBlocked.
        _isFriendHidden = isHidden;

        UpdateShowHideButtonState();
        UpdateBlockButtonState();
    }
    
    
    public void OnToggleShowHideClicked()
    {
    }

    /// <summary>
    /// Updates UI to match friend hidden state
    /// </summary>
    private void UpdateShowHideButtonState()
    {
        // Hidden friends get a green "Show" button and visible ones a red "Hide". normalSprite is
        // set as well so UIButton state changes return to the new sprite.
        ShowHideButtonSprite.spriteName = _isFriendHidden ? "SimpleButtonGreen" : "SimpleButtonRed";
        ShowHideButtonSprite.GetComponent<UIButton>().normalSprite = ShowHideButtonSprite.spriteName;
        ShowHideLabel.text = _isFriendHidden ? I2.Loc.ScriptLocalization.Script.Friend_Show : I2.Loc.ScriptLocalization.Script.Friend_Hide;
    }

    public void OnToggleBlockFriendClicked()
    {
        // With reporting enabled the flag is not flipped here, so the callback receives the
        // unchanged value.
        if (!MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
        {
            IsFriendBlocked = !IsFriendBlocked;
        }
        UpdateBlockButtonState();

        // For example, with reporting disabled an unblocked friend becomes blocked, the button
        // turns green with the unblock text, and the callback gets (user, true).
        _onBlockFriendClicked.Invoke(_user, IsFriendBlocked);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    private void UpdateBlockButtonState()
    {
        // Not blocked shows orange with the block text; blocked shows green with the unblock text.
        // Labels come from localization keys.
        BlockButtonSprite.spriteName = IsFriendBlocked ? "SimpleButtonGreen" : "SimpleButtonOrange";
        BlockButtonSprite.GetComponent<UIButton>().normalSprite = BlockButtonSprite.spriteName;
        BlockLabel.text = I2.Loc.ScriptLocalization.Get(IsFriendBlocked ? "Dialogs/Friend_Unblock_Button" : "Dialogs/Friend_Block_Button");
    }

    public void UpdateGiftButtonState()
    {
        var friendService = GGServices.GetFriendService();

        // The sent check runs first, so an already-gifted user shows "sent" even when no gifts are
        // left. A null _user reaches the service here before the null test below.
        if (friendService.HasUserBeenSentGift(_user))
        {
            GiftAvailableContainer.SetActive(false);
            GiftSentContainer.SetActive(true);
            GiftDisabledContainer.SetActive(false);
            GiftingButton.isEnabled = false;
        }
        else if (_user == null || friendService.GetNumberOfGiftsLeftToSend() <= 0)
        {
            GiftAvailableContainer.SetActive(false);
            GiftSentContainer.SetActive(false);
            GiftDisabledContainer.SetActive(true);
            GiftingButton.isEnabled = false;
        }
        else
        {
            GiftAvailableContainer.SetActive(true);
            GiftSentContainer.SetActive(false);
            GiftDisabledContainer.SetActive(false);
            GiftingButton.isEnabled = true;
        }
    }

    private void ToggleReportButton(bool isActive)
    {
    }

    public void OnSendGiftClicked()
    {
        // The click is ignored, with no sound, when no gifts remain or the sent state is already
        // showing.
        if (GGServices.GetFriendService().GetNumberOfGiftsLeftToSend() > 0
            && !GiftSentContainer.activeSelf)
        {
            _onSendGiftClicked.Invoke(_user, this);
        }
    }

    public void ShowGiftSentFX()
    {
        // The FX spawns at the sent container's world position as a child of this row, with its
        // local scale forced to one.
        var fxGO = Instantiate(GiftFX, GiftSentContainer.transform.position, Quaternion.identity, transform);
        fxGO.transform.localScale = Vector3.one;

        var textGO = FloatingText.CreateGameObject(InfoTextColorID.Green);
        var textLabel = I2.Loc.ScriptLocalization.Dialogs.Friend_Sent_Button;
        
        FloatingText.InitTextToggler(textGO, textLabel);
        
        // Floating text is positioned at TextEffectContainer, drawn over the gifting icon, then
        // reparented there.
        FloatingText
            .FinishCreation(textGO, textLabel, TextTypeID.Text, TextEffectContainer.transform.position, 0.2f, 0f, 0f)
            .OverUI(GiftingIcon)
            .Reparent(TextEffectContainer);
        
        // Runs on this component, so the coroutine stops if the row is disabled or destroyed
        // first; a destroyed row takes the child FX with it.
        StartCoroutine(DestroyGiftFXAfterDelay(fxGO));
    }

    private IEnumerator DestroyGiftFXAfterDelay(GameObject giftFX)
    {
        yield return new WaitForSeconds(2f);

        Destroy(giftFX);
    }

    public void OnCollectGiftClicked(bool forceCollect = false)
    {
        // The only handler that tolerates a missing callback. forceCollect only silences the
        // sound.
        if (_onCollectGiftClicked != null)
        {
            _onCollectGiftClicked.Invoke(_gift, this);
        }
        if (!forceCollect)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_CollectGift);
        }
    }

    public void OnGiftDeclined()
    {
        _onGiftDeclined.Invoke(_gift, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    public void OnVisitClicked()
    {
        _onVisitClicked.Invoke(_user);
    }

    public void OnAddFriendClicked()
    {
        // The row switches to the sent graphic before the callback runs, whatever the callback
        // then does.
        FriendAddedGraphic.SetActive(true);
        AddButton.SetActive(false);
        _onAddFriendClicked.Invoke(_user);
    }

    public void OnAcceptFriendClicked()
    {
        _onAcceptRequestClicked.Invoke(_friendRequestModel, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_AcceptFriend);
    }

    public void OnDeclineFriendClicked()
    {
        _onDeclineRequestClicked.Invoke(_friendRequestModel, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    public void OnBlockFriendClicked()
    {
        _onBlockRequestClicked.Invoke(_friendRequestModel, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    public void OnProfileClicked()
    {
		// Opens the camp edit dialog stacked on top, and it cannot be closed by tapping outside.
		// _user is not used.
		PopupManager.Show (ModalDialogDefinition.Create ("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
	}

    public void OnReportClicked()
    {
        if (!MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
        {
            return;
        }

        var user = _user as GGUserModel.Friend;
        // Report is refused for Friends with ProfileType 1 and for the own player row. Other
        // users, including ones that are not Friends, pass.
        var isFirstFriend = user != null && user.ProfileType == 1;
        bool canReport =
            MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED &&
            !isFirstFriend &&
            !IsOwnProfile;

        if (!canReport)
        {
            return;
        }
        
        _onReportFriendClicked.Invoke(_user);
        // The sound plays only after the callback has been invoked.
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }
}
