/*
 * Shows the block-or-report choice for one friend. Init stores the friend, asks the Velvinex
 * service whether a report is still allowed, and enables or disables the report button and prompt
 * to match. Blocking opens a confirmation dialog. Its callback sets the block flag, calls the
 * friend service, and clears the flag again if that call fails. Reporting hands over to the report
 * dialog, and each action hides this panel.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_BlockOrReportAction : MonoBehaviour
{
    public UILabel profileNameLabel;
    public UIButton reportButton;
    public UILabel actionLabel;

	private GGUserModel _friend;

    public void Init(GGUserModel friend)
    {
        _friend = friend;
        profileNameLabel.text = friend.Name;

        // A missing Velvinex service counts as not able to report.
        bool canReport = GGServices.GetVelvinexService() != null && GGServices.GetVelvinexService().CanReport(friend.ServogramId);
        actionLabel.text = canReport ? ScriptLocalization.Dialogs.Block_Report_Question : ScriptLocalization.Dialogs.Block_Reporting_User_Already_Reported;
        // Turning off the collider stops taps on the button, while SetState switches it to the
        // disabled look.
        reportButton.GetComponent<Collider>().enabled = canReport;
        reportButton.SetState(canReport ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
    }

    public void OnBlockUserClicked()
    {
        Singleton<InLevel_UIEventHandler>.Instance.ShowBlockUnblockUser(_friend, true, () =>
            {
                // The block flag is set before the server call and undone if the call fails.
                _friend.IsBlocked = true;
                GGServices.GetFriendService().BlockPlayer(_friend,
                () =>
                {
                    GGAnalyticsHelper.SendFriendsEvent("block_friend", _friend.ServogramId, _friend.Tag);
                },
                () => { _friend.IsBlocked = false; ShowGenericError(); });
            }
        );

        // This panel hides at once, before the confirmation is answered; the confirmation callback
        // later works on the stored _friend.
        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnReportUserClicked()
    {
        Singleton<InLevel_UIEventHandler>.Instance.ShowReportUser(_friend);
        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        Singleton<InLevel_UIEventHandler>.Instance.ShowFriendHubPanel();
        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }

    private static bool IsConnectionActive()
    {
        return GGServices.GetGameBackendService().IsAvailable && Application.internetReachability != NetworkReachability.NotReachable;
    }

    private static void ShowGenericError()
    {
        // The message depends on connectivity: an available backend plus a reachable network gives
        // the generic error, anything else the connection error.
        string errorMessage = IsConnectionActive()
            ? ScriptLocalization.Script.Friend_Generic_Error
            : ScriptLocalization.Dialogs.Friends_Connection_Error;
        GuiManager.ShowModal_1Button(string.Empty, errorMessage, ScriptLocalization.Script.Button_Okay, true);
    }
}
