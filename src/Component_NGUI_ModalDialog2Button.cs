/*
 * Takes its labels and callbacks from a ModalGeneric2ButtonDefinition when the popup is set up.
 * Either button runs its own callback and then hides the dialog through its transition. Disabling
 * the dialog, whichever button caused it, runs the close callback and destroys the object.
 */
using System;
using UnityEngine;

using BrataRen.MergeDragons.Components;

/// <summary>
/// The question dialog of ModalGeneric2ButtonDefinition: a confirm and a cancel button.
/// </summary>
public class Component_NGUI_ModalDialog2Button : MonoBehaviour, IModalDialog
{
  public UILabel Header;
  public UILabel Body;
  public UILabel ConfirmButton;
  public UILabel CancelButton;

  protected Action ConfirmPressed;
  protected Action CancelPressed;
  protected Action ModalClosedCallback;

  public void InitFromDefinition(ModalDialogDefinition def)
  {
    // The cast throws for any other definition type, so this dialog only works with
    // ModalGeneric2ButtonDefinition.
    ModalGeneric2ButtonDefinition defInfo = (ModalGeneric2ButtonDefinition)def;
    Header.text = defInfo.HeaderText;
    Body.text = defInfo.BodyText;
    ConfirmButton.text = defInfo.ConfirmButtonLabel;
    CancelButton.text = defInfo.CancelButtonLabel;

    ConfirmPressed = defInfo.ConfirmCallback;
    CancelPressed = defInfo.CancelCallback;
    ModalClosedCallback = defInfo.CloseCallback;
  }

  public void ConfirmButtonPressed()
  {
    // The callback runs before Hide, while the dialog is still showing.
    if(ConfirmPressed != null)
      ConfirmPressed();

    GetComponent<Component_NGUI_UITransition>().Hide();
  }

  public void CancelButtonPressed()
  {
    if(CancelPressed != null)
      CancelPressed();

    GetComponent<Component_NGUI_UITransition>().Hide();
  }

  private void OnDisable()
  {
    // The callback is cleared after it runs, so it runs at most once even if the object is
    // disabled again before it is destroyed.
    if(ModalClosedCallback != null)
    {
      ModalClosedCallback();
      ModalClosedCallback = null;
    }

    Destroy(this.gameObject);
  }
}
