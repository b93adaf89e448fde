/*
 * Confirmation dialog shared by blocking and unblocking. The definition's isBlockAction picks the
 * title, description, question, bottom note and button text. The action the definition carries
 * runs when the player confirms.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using System;
using UnityEngine;
using I2.Loc;

public class Component_NGUI_ModalBlockUnBlock : MonoBehaviour, IModalDialog
{
    public UILabel title;
    public UILabel description;
    public UILabel question;
    public UILabel bottomInfoText;
    public UILabel profileNameLabel;
    public UILabel actionButtonLabel;

    private GGUserModel _friend;
    private Action _onAction;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var modalBlockUnBlockDefinition = definition as ModalBlockUnBlockDefinition;
        _friend = modalBlockUnBlockDefinition.friend;
        _onAction = modalBlockUnBlockDefinition.onAction;
        // The title and the action button show the same localized text in each mode.
        title.text = modalBlockUnBlockDefinition.isBlockAction ? ScriptLocalization.Dialogs.Friend_Block_Button : ScriptLocalization.Dialogs.Friend_Unblock_Button;
        description.text = modalBlockUnBlockDefinition.isBlockAction ? ScriptLocalization.Dialogs.Block_Desc : ScriptLocalization.Dialogs.Unblock_Report_Desc;
        question.text = modalBlockUnBlockDefinition.isBlockAction ? ScriptLocalization.Dialogs.Block_Question : ScriptLocalization.Dialogs.Unblock_Question;
        bottomInfoText.text = modalBlockUnBlockDefinition.isBlockAction ? ScriptLocalization.Dialogs.Block_Desc2 : ScriptLocalization.Dialogs.Unblock_Desc2;
        actionButtonLabel.text = modalBlockUnBlockDefinition.isBlockAction ? ScriptLocalization.Dialogs.Friend_Block_Button : ScriptLocalization.Dialogs.Friend_Unblock_Button;
        profileNameLabel.text = modalBlockUnBlockDefinition.friend.Name;
    }

    public void OnActionButtonClicked()
    {
        // The action runs before the dialog hides, so any service call it starts goes on after the
        // popup is gone. With the default block action, the friend is flagged blocked at once and
        // the service result arrives later.
        _onAction();

        if (gameObject == null)
        {
            return;
        }

        Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();

        AudioManager.PlayDialogClosedSound();
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();

        AudioManager.PlayDialogClosedSound();
    }
}
