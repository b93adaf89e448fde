/*
 * Shows a purchase confirmation dialog built from a ModalConfirmPurchaseDefinition.
 * InitFromDefinition fills the labels and icons, stores the cost, currency and both callbacks, and
 * starts the show transition. Start reads the obscure-screen flag that InitFromDefinition stores,
 * so InitFromDefinition needs to run first. Confirming checks affordability again before calling
 * the confirm callback, while the close box and an outside tap call the cancel callback instead.
 */
using UnityEngine;
using System;

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalConfirmPurchase : MonoBehaviour, IModalDialog
{
  public Component_NGUI_UITransition m_uiTransitioner;
  public UILabel m_header;
  public UILabel m_body_tall;
  public UILabel m_body_short;
  public UILabel m_costLabel;

  public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
  public UIButton m_confirmButton;

  public UISprite m_screenBackdrop;

  public GameObject m_spinningRays;
  public Component_NGUI_DrawnObjectIcon m_drawnFocalObject;
  public Component_NGUI_LootInfoButton m_lootInfoButton;

  private Action m_purchaseConfirmedCallback;
  private Action m_purchaseCancelledCallback;
  private bool m_obscureScreen;
  private CurrencyID m_currencyType;
  private int m_currencyAmount;


  public void InitFromDefinition(ModalDialogDefinition def)
  {
    ModalConfirmPurchaseDefinition defInfo = def as ModalConfirmPurchaseDefinition;
    // A definition of any other type deactivates the dialog; deactivating an active object runs
    // OnDisable, which destroys it.
    if(defInfo == null)
    {
      this.gameObject.SetActive(false);
      return;
    }
    
    m_header.text = defInfo.HeaderText;
    m_currencyType = defInfo.CurrencyType;
    m_currencyAmount = defInfo.Cost;
    // The n0 format groups thousands and drops decimals, so 12500 shows as "12,500" under an en-US
    // culture.
    m_costLabel.text = String.Format("{0:n0}", defInfo.Cost);

    m_purchaseConfirmedCallback = defInfo.ConfirmCallback;
    m_purchaseCancelledCallback = defInfo.CloseCallback;
    m_obscureScreen = defInfo.ObscureScreen;

    // With no focal object, the tall body label takes the space and the loot info button is
    // hidden; with one, the short label leaves room for the icon.
    if(defInfo.FocalObjectDefinition == null)
      {
      m_body_tall.text = defInfo.BodyText;
      m_body_short.enabled = false;
      m_body_tall.enabled = true;

      m_lootInfoButton.gameObject.SetActive(false);
    }
    else
      {
      m_body_short.text = defInfo.BodyText;
      m_body_short.enabled = true;
      m_body_tall.enabled = false;

      // The info button is hidden for the opted-out category or a null TapBehavior; otherwise the
      // app config flag decides whether it shows.
      if(defInfo.FocalObjectDefinition.HasCategory(CategoryID.HideLootInfoButtonInBuyConf) ||
         defInfo.FocalObjectDefinition.TapBehavior == null)
        {
        m_lootInfoButton.gameObject.SetActive(false);
      }
      else
        {
        m_lootInfoButton.gameObject.SetActive(MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED);
        m_lootInfoButton.SetObject(defInfo.FocalObjectDefinition);
      }

      DrawnObject.CreateIcon_ForNGUI(defInfo.FocalObjectDefinition.PrefabName, m_drawnFocalObject);
      m_spinningRays.SetActive(defInfo.ShowRaysForFocalObject);

      Component_GameObjBaseAnimTween snap = m_drawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
      // The base anim tween is switched off only for BeingDefinition focal icons.
      if(snap != null && defInfo.FocalObjectDefinition is BeingDefinition)
        snap.enabled = false;
    }

    // Only non-premium currencies disable the button; for premium it stays enabled so
    // ConfirmButtonPressed can show the not-enough prompt.
    if(!Currencies.CanAfford(defInfo.CurrencyType, defInfo.Cost) && defInfo.CurrencyType != CurrencyID.Premium)
      m_confirmButton.enabled = false;

    DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[defInfo.CurrencyType], m_drawnCurrencyIcon, false);
    
    if(m_uiTransitioner == null){
      m_uiTransitioner = GetComponent<Component_NGUI_UITransition>();
    }
    m_uiTransitioner.Show();

    // A null confirm callback is only reported; the dialog still shows, and confirming then does
    // nothing beyond hiding.
    if(defInfo.ConfirmCallback == null)
    {
      GuiManager.ErrorMessage("A purchase confirmation callback must be passed in to the Purchase Confirmation Modal dialog. Currently, null is being passed.");
    }
  }

  private void Start()
  {
    if(m_obscureScreen)
    {
      m_screenBackdrop.gameObject.SetActive(true);
      GuiManager.StretchBackdropSpriteAcrossScreen(m_screenBackdrop, UIPanelManager.Instance.ModalPanel.transform);
    }
    else
      m_screenBackdrop.gameObject.SetActive(false);
    
    
    Component_NGUI_CloseWithExternalTap closeWithExternal = GetComponent<Component_NGUI_CloseWithExternalTap>();
    if(closeWithExternal != null)
    {
      // Ties an outside tap to the cancel path, so the cancel callback runs as with the close box.
      closeWithExternal.Event_ToCallWhenHideIsActivated += Event_HiddenWithExternalTap;
    }

  }


  public void ConfirmButtonPressed()
  {
    // The dialog hides first, so an unaffordable press closes it without running the confirm
    // callback.
    m_uiTransitioner.Hide();

    if(!Currencies.CanAfford(m_currencyType, m_currencyAmount))
    {
      // For non-premium currencies no prompt is shown; the press simply closes the dialog.
      if(m_currencyType == CurrencyID.Premium)
        Currencies.ShowNotEnoughPremiumCurrency();
      m_uiTransitioner.Hide();
      return;
    }

    if(m_purchaseConfirmedCallback != null)
      m_purchaseConfirmedCallback();
  }


  public void Event_HiddenWithExternalTap(){
    Cancelled();
  }

  public void CloseBoxPressed()
  {
    m_uiTransitioner.Hide();
    Cancelled();
  }

  private void Cancelled()
  {
    if(m_purchaseCancelledCallback != null)
      m_purchaseCancelledCallback();
  }

  private void OnDisable()
  {
    // Any deactivation destroys the dialog, so an instance is never reused.
    Destroy(this.gameObject);
  }
}
