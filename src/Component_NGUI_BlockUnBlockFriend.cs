/*
 * One confirmation dialog serves both blocking and unblocking. Init picks every label text from
 * isBlockAction and keeps the caller's callback. The action button runs that callback and then
 * hides the dialog, while exit skips it and returns to the friend hub.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_BlockUnBlockFriend : MonoBehaviour
{
	public UILabel title;
    public UILabel description;
    public UILabel question;
    public UILabel bottomInfoText;
    public UILabel profileNameLabel;
    public UILabel actionButtonLabel;

	private GGUserModel _friend;
	private System.Action _onAction;

	public void Init(bool isBlockAction, GGUserModel friend, System.Action onAction)
	{
		_friend = friend;
		// OnActionButtonClicked invokes this with no null check, so callers must pass a callback.
		_onAction = onAction;

        title.text = isBlockAction ? ScriptLocalization.Dialogs.Friend_Block_Button : ScriptLocalization.Dialogs.Friend_Unblock_Button;
        description.text = isBlockAction ? ScriptLocalization.Dialogs.Block_Desc : ScriptLocalization.Dialogs.Unblock_Report_Desc;
        question.text = isBlockAction ? ScriptLocalization.Dialogs.Block_Question : ScriptLocalization.Dialogs.Unblock_Question;
        bottomInfoText.text = isBlockAction ? ScriptLocalization.Dialogs.Block_Desc2 : ScriptLocalization.Dialogs.Unblock_Desc2;
        actionButtonLabel.text = isBlockAction ? ScriptLocalization.Dialogs.Friend_Block_Button : ScriptLocalization.Dialogs.Friend_Unblock_Button;
        profileNameLabel.text = friend.Name;
    }

    public void OnActionButtonClicked()
    {
        // The callback runs before the dialog hides; the exit path never runs it.
        _onAction.Invoke();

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

        Singleton<InLevel_UIEventHandler>.Instance.ShowFriendHubPanel();
        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }
}
