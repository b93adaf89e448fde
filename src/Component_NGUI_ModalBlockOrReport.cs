/*
 * First dialog of the block and report flow. Blocking replaces this popup with a block
 * confirmation that carries the block action. Reporting stacks the report dialog on top and hides
 * this one.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using System;
using UnityEngine;
using I2.Loc;
using BrataRen.Framework.Services.Velvinex;

public class Component_NGUI_ModalBlockOrReport : MonoBehaviour, IModalDialog
{
    public UILabel profileNameLabel;
    public UIButton reportButton;
    public UILabel actionLabel;

    private GGUserModel _friend;
    private Action _onBlockAction;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var modalBlockOrReportDefinition = definition as ModalBlockOrReportDefinition;
        _friend = modalBlockOrReportDefinition.friend;
        _onBlockAction = modalBlockOrReportDefinition.onBlockAction;
        profileNameLabel.text = _friend.Name;

        var velvinex = GGServices.GetVelvinexService();
        // Reporting is offered only if the reporting service exists and allows a report on this
        // player. Otherwise the label says the user was already reported. The report button is
        // then disabled both visually and by turning off its collider, so it takes no taps.
        var canReport = velvinex != null && velvinex.CanReport(_friend.ServogramId);
        actionLabel.text = canReport ? ScriptLocalization.Dialogs.Block_Report_Question : ScriptLocalization.Dialogs.Block_Reporting_User_Already_Reported;
        
        reportButton.GetComponent<Collider>().enabled = canReport;
        reportButton.SetState(canReport ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
    }

    public void OnBlockUserClicked()
    {
        PopupManager.Show(new ModalBlockUnBlockDefinition(true, _friend, _onBlockAction), PopupAdditionMode.REPLACE);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnReportUserClicked()
    {
        PopupManager.Show(new ModalReportDefinition(_friend), PopupAdditionMode.STACK);
        var transition = GetComponent<Component_NGUI_UITransition>();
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
