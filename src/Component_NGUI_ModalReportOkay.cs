/*
 * Confirmation shown after a report succeeds. It needs no data, and closing it hides it and
 * removes its own entry from the popup queue.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_ModalReportOkay : MonoBehaviour, IModalDialog
{
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();
        PopupManager.RemoveFromQueue("Modal_ReportOkay");

        AudioManager.PlayDialogClosedSound();
    }
}
