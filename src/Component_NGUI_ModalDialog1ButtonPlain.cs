/*
 * Shows a generic one-button dialog from a ModalGeneric1ButtonDefinition, with header, body,
 * button text and an optional focal icon with rays. The main button runs the confirm callback and
 * then hides; the close box only hides. Disabling calls the close callback at most once and
 * destroys the object, so the close callback also follows a main-button press.
 */
using UnityEngine;
using System;


using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalDialog1ButtonPlain : MonoBehaviour, IModalDialog
{
  public Component_NGUI_UITransition m_uiTransitioner;
  
  public UILabel Header;
  public UILabel Body;
  public UILabel Button;

  public UIScrollView ScrollView;

  public GameObject SpinningRays;
  public Component_NGUI_DrawnObjectIcon DrawnFocalObject;

  [HideInInspector]
  protected Action ModalClosedCallback;
  [HideInInspector]
  protected Action ButtonPressed;

  // Use this for initialization
  public virtual void InitFromDefinition(ModalDialogDefinition def)
  {
    ModalGeneric1ButtonDefinition defInfo = (def as ModalGeneric1ButtonDefinition);
    Header.text = defInfo.HeaderText;
    Body.text = defInfo.BodyText;
    Button.text = defInfo.ConfirmButtonLabel;

    ModalClosedCallback = defInfo.CloseCallback;
    ButtonPressed = defInfo.ConfirmCallback;

    if(defInfo.FocalObjectDefinition != null)
    {
      DrawnFocalObject.enabled = true;
      DrawnObject.CreateIcon_ForNGUI(defInfo.FocalObjectDefinition.PrefabName, DrawnFocalObject);
      SpinningRays.SetActive(defInfo.ShowRaysForFocalObject);
      // Red colour markup is prefixed to the body only when a focal object is shown.
      Body.text = Globals.k_defaultDialogTextColorRed + Body.text;

      Component_GameObjBaseAnimTween snap = DrawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
      if(snap != null && defInfo.FocalObjectDefinition is BeingDefinition)
        snap.enabled = false;
    }
    else
    {
      // These null checks let prefabs omit the icon or rays when no focal object is given.
      if(DrawnFocalObject != null)
        DrawnFocalObject.enabled = false;

      if(SpinningRays != null)
        SpinningRays.SetActive(false);
    }

    if(ScrollView)
      ScrollView.SetDragAmount(0, 0, false);
  }

  void Start()
  {
    // The collider is resized after the body text is set.
    Body.ResizeCollider();
  }

  public void MainButtonPressed()
  {
    if(ButtonPressed != null)
      ButtonPressed();
    
    Hide();
  }

  public void Event_CloseBoxPressed()
  {
    Hide();
  }

  private void OnDisable()
  {
    if(ModalClosedCallback != null)
    {
      ModalClosedCallback();
      // Cleared so a repeated disable before destruction cannot run it twice.
      ModalClosedCallback = null;
    }

    Destroy(this.gameObject);
  }

  protected void Hide(){
    // Falls back to a transition component on the same object when none is assigned.
    if(m_uiTransitioner == null){
      m_uiTransitioner = GetComponent<Component_NGUI_UITransition>();
    }
    m_uiTransitioner.Hide();
  }

}
