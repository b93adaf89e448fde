/*
 * Progress widget for the social dragon reward. While the widget is enabled, a coroutine refreshes
 * the invite cooldown text each second. UpdateUI draws the reward icon, invite progress and
 * dragons left, and each refresh also tries to claim a dragon. A successful claim drops the dragon
 * into the camp through the friend gift path, shows a popup and refreshes again. Once the claim
 * limit is reached, the widget hides itself.
 */
using System.Collections;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Friends;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_SocialDragonProgress : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon RewardIcon;
    public UILabel ProgressLabel;
    public UISprite ProgressFill;
    public UILabel DragonsLeft;
    
    /// <summary>
    /// Most social dragons a player can claim; both the claim check and the dragons-left count use
    /// it.
    /// </summary>
    private static int SocialDragonClaimLimit = 9;
    private string _rewardId;
    private bool _isCooldownCoroutineActive;

    /// <summary>
    /// Read from the friend service on every access, so it includes claims made since the last
    /// refresh.
    /// </summary>
    private int socialDragonClaimed => GGServices.GetFriendService().GetMyUserModel().RewardsClaimed;

    private void Awake()
    {
        // Hidden until UpdateUI has chosen the reward and drawn its icon.
        RewardIcon.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        StartCoroutine(RefreshInviteCooldown());
    }

    private IEnumerator RefreshInviteCooldown()
    {
        while (true)
        {
            if (GGServices.GetFriendService().IsSocialInviteInCooldown())
            {
                ProgressLabel.text = GGServices.GetFriendService().GetFormattedInviteCooldown();
            }
            else
            {
                ProgressLabel.text = ScriptLocalization.Dialogs.Friend_Social_Dragon_Desc_Short_Daily;
            }

            yield return new WaitForSeconds(1f);
        }
    }
    
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    
    public void TryClaimDragon()
    {
        if (!GGServices.GetGameBackendService().IsAvailable)
        {
            return;
        }

        // A claim needs the backend up, fewer than 9 claims so far, and the friend service's own
        // permission. Otherwise the call does nothing and shows nothing.
        var needsMore = socialDragonClaimed < SocialDragonClaimLimit;
        if (needsMore && GGServices.GetFriendService().CanClaimSocialDragon())
        {
            GGServices.GetFriendService().TryClaimSocialDragon(success =>
            {
                if (success)
                {
                    AwardDragon();
                    // Refreshing here calls TryClaimDragon again, so claims go on one at a time
                    // while the service still allows them.
                    UpdateUI();
                    
                    
                    GGAnalyticsHelper.SendFriendsEvent("get_social_dragon", null, null);
                }
                else
                {
                    // If the backend is reachable, the failure shows as a generic error; if not,
                    // as a connection error.
                    var message = GGServices.GetGameBackendService().IsAvailable
                        ? ScriptLocalization.Script.Friend_Generic_Error
                        : ScriptLocalization.Get("Dialogs/Friends_Connection_Error");
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Empty, message, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
                }
            });
        }
    }

    public void UpdateUI()
    {
        if (socialDragonClaimed < SocialDragonClaimLimit)
        {
            DrawnObject.CreateIcon_ForNGUI("Dragon_Friend_0", RewardIcon, false);
            // The bar fills at four invites: 2 sent gives 0.5, and 5 or more clamp to 1.
            ProgressFill.fillAmount = Mathf.Clamp01(GGServices.GetFriendService().GetMyUserModel().InvitesSent / 4f);
            // With 6 claimed this shows 3 left; Max keeps the count from going negative.
            var dragonsLeft = Mathf.Max(SocialDragonClaimLimit - socialDragonClaimed, 0);
            DragonsLeft.text = string.Format(ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, dragonsLeft);
            _rewardId = "Dragon_Friend_0";
            RewardIcon.gameObject.SetActive(true);
            TryClaimDragon();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void AwardDragon()
    {
        // Looks up the definition first, so the popup can name the dragon and be given its
        // definition.
        var socialDragon = MatchObjectDefinition.Definitions[_rewardId];
        GGFriendUtils.DropGiftsInCamp(new System.Collections.Generic.List<string> { _rewardId });

        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            ScriptLocalization.Script.Friend_Social_Dragon_Title,
            string.Format(ScriptLocalization.Script.Friend_Social_Dragon_Obtained, socialDragon.Name),
            ScriptLocalization.Script.Button_Okay,
            buttonSfx: true,
            socialDragon),
            PopupAdditionMode.STACK);
        
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SocialDragonGet, 1f);
    }

    public void OnSocialDragonClicked()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SocialDragonProgress, 1f);
        // Relies on _rewardId having been set by UpdateUI to find the dragon shown in the info
        // popup.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Friend_Social_Dragon_Title, ScriptLocalization.Dialogs.Friend_Social_Dragon_Desc, ScriptLocalization.Script.Button_Okay, buttonSfx: true, MatchObjectDefinition.Definitions[_rewardId]), 
            PopupAdditionMode.STACK);
    }
}
