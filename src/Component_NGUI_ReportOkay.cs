/*
 * Confirmation shown after a report is accepted; its exit hides it and plays the close sound.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_ReportOkay : MonoBehaviour
{
    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }

        gameObject.SetActive(false);
        AudioManager.PlayDialogClosedSound();
    }
}
