/*
 * Presents a single CRM offer and routes its purchase. Show fills the labels, then either builds
 * item rows in the grid or fetches the offer image. It plays the transition, subscribes to the
 * offer update and expiry events and sends an analytics event. Hide and OnHide undo this and then
 * ask the CRM service to show an offer. The buy handler either spends premium currency directly or
 * records a pending store purchase; a player short of gems is sent to the not-enough-currency
 * flow, and isOnShop with CloseShopClicked brings the popup back. Closing a one-time offer adds a
 * confirmation step that expires the offer.
 */
using UnityEngine;
using BrataRen.Framework.Core.EventSystem;
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.MergeDragons;
using I2.Loc;

public class Modal_CRMOffer : MonoBehaviour
{
    #region serialized params

    [SerializeField] private Component_NGUI_UITransition transition;
    [SerializeField] private UILabel packNameLabel;
    [SerializeField] private UILabel remainingTimeLabel;
    [SerializeField] private UILabel buyLabel;
    [SerializeField] private UILabel savingsLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UIButton buyButton;
    [SerializeField] private UISprite backgroundSprite;
    [SerializeField] private UITexture offerImage;
    [SerializeField] private UIGrid offerGrid;
    [SerializeField] private GameObject gemIcon;

    #region OneTime Close Popup
    /// <summary>
    /// Confirmation panel for closing a one-time offer; the item grid is hidden while it is up.
    /// </summary>
    [Header("OneTimeClosePopup")]
    [SerializeField] private GameObject modal;
    #endregion

    #endregion

    /// <summary>
    /// Offer on screen. It is null after OnHide, which is what IsShowingOffer and CloseShopClicked
    /// test.
    /// </summary>
    private BrataRen.MergeDragons.MDCRMOffer activeCRMOffer;
    /// <summary>
    /// Rows created by PopulateOfferMenu; stays null until an offer without an image has been
    /// shown.
    /// </summary>
    private List<GameObject> offeredItemObjects;
    private bool isFromShop;
    /// <summary>
    /// Set when the player is sent away for lacking gems; cleared by CloseShopClicked.
    /// </summary>
    private bool isOnShop;

    /// <summary>
    /// Removes the listeners if the object is destroyed while an offer is still registered; OnHide
    /// is the other place they are removed.
    /// </summary>
    void OnDestroy()
    {
        EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    private void OnCRMOfferUpdated(string i_eventType, Dictionary<string, object> i_eventPayload)
    {
        string offerId = (string)i_eventPayload["offer_id"];
        double timer = (double)i_eventPayload["timer"];
        // Events for other offers are ignored. Listeners exist only between Show and OnHide, while
        // activeCRMOffer is set.
        if (!activeCRMOffer.Id.Equals(offerId))
        {
            return;
        }

        // Skips updates once the service no longer lists this offer.
        if (!BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers().Contains(activeCRMOffer))
        {
            return;
        }

        // One-time offers keep the fixed one-time text set in Show instead of a countdown.
        if (!activeCRMOffer.IsOneTime)
        {
            remainingTimeLabel.text = Timer.GetDisplayString((float)timer);
        }
    }

    private void OnCRMOfferEnded(string i_eventType, Dictionary<string, object> i_eventPayload)
    {
        string offerId = (string)i_eventPayload["offer_id"];
        if (!activeCRMOffer.Id.Equals(offerId))
        {
            return;
        }
        Hide();
    }

    public void Show(MDCRMOffer crmOffer, bool isFirstTime = false, bool fromShop = false)
    {
        offerGrid.gameObject.SetActive(true);
        isFromShop = fromShop;

        // Destroys the previous offer's rows before activeCRMOffer is replaced.
        UnpopulateOfferMenu();
        activeCRMOffer = crmOffer;
        packNameLabel.text = crmOffer.GetLocalizedName();
        // Gem offers show the numeric gem price next to the gem icon; store offers show the
        // localized price.
        buyLabel.text = crmOffer.IsGemPurchase ? crmOffer.Price.ToString() : crmOffer.LocalizedPrice.ToString();
        // Savings is a fraction: 0.355 gives FloorToInt(35.5) = 35 and the label "-35%". The
        // badge's parent is hidden when savings is 0 or less.
        savingsLabel.text = "-" + Mathf.FloorToInt(crmOffer.Savings * 100).ToString() + "%";
        savingsLabel.transform.parent.gameObject.SetActive(crmOffer.Savings > 0);
        descriptionLabel.text = crmOffer.GetLocalizedDescription();
        remainingTimeLabel.text = crmOffer.IsOneTime ? ScriptLocalization.Script.CRM_Offer_One_Time : string.Empty;
        gemIcon.SetActive(crmOffer.IsGemPurchase);
        // Cleared so a previous offer's image does not show while a new one loads.
        offerImage.mainTexture = null;

        // An offer shows either item rows or a fetched image, never both; the image arrives later
        // through the callback.
        if (!crmOffer.HasImage)
        {
            PopulateOfferMenu(crmOffer.OfferedItems);
        }
        else
        {
            GGServices.GetCRMOfferService().GetOfferImage(crmOffer, delegate(Texture2D texture)
            {
                offerImage.mainTexture = texture;
            });
        }

        transition.Show();
        EventDispatcher.AddEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        EventDispatcher.AddEventListener("crm_offer_event_expire", OnCRMOfferEnded);

        if (isFirstTime)
        {
            GGAnalyticsHelper.SendCRMOfferEvent("first_popup", crmOffer);
        }
        else
        {
            GGAnalyticsHelper.SendCRMOfferEvent("popup_shown", crmOffer);
        }
    }

    public void Hide()
    {
        transition.Hide();
        // OnHide runs immediately, not after the hide transition finishes.
        OnHide();
    }

    public void OnHide()
    {
        offerImage.mainTexture = null;
        activeCRMOffer = null;
        GGAnalyticsHelper.SendUIEvent("CRMOfferPopup", "Close");
        UnpopulateOfferMenu();
        EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
        // After teardown the service is asked to show an offer, so closing one popup can lead
        // straight to another.
        BrataRen.MergeDragons.GGServices.GetCRMOfferService().ShowOffer();
    }

    public bool IsShowingOffer()
    {
        // Counts as showing while the player is away for gems, even though the popup's object is
        // inactive then.
        return isOnShop || activeCRMOffer != null;
    }
    #region Offer Menu

    private void PopulateOfferMenu(List<OfferItem> offeredItems)
    {
        offeredItemObjects = new List<GameObject>();
        foreach (OfferItem item in offeredItems)
        {
            GameObject offerItemObject = NGUITools.AddChild(offerGrid.gameObject, PrefabDB.GetPrefab("NGUI_CRM_Offer_Menu_Item"));
            offeredItemObjects.Add(offerItemObject);
            offerItemObject.GetComponent<Component_NGUI_CRMOfferMenu_Item>().SetInfo(item.ItemId, item.Amount);
        }
        offerGrid.enabled = true;
    }

    private void UnpopulateOfferMenu()
    {
        if (offeredItemObjects == null)
        {
            return;
        }

        // Destroys each row created by the last PopulateOfferMenu.
        for (int i = offeredItemObjects.Count - 1; i >= 0; i--)
        {
            Destroy(offeredItemObjects[i]);
        }
    }

    #endregion

    public void OnClickBuyButton()
    {
        // Ignores clicks once the service no longer lists the offer, for example after it expired.
        if (!BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers().Contains(activeCRMOffer))
        {
            return;
        }

        GGAnalyticsHelper.SendCRMOfferEvent("click", activeCRMOffer);

        if (activeCRMOffer.IsGemPurchase)
        {
            // Gem path: analytics, charge, reward and Hide, all done locally without the store.
            if (Currencies.CanAfford(CurrencyID.Premium, activeCRMOffer.Price))
            {
                GGAnalyticsHelper.SendCRMOfferEvent("success", activeCRMOffer);
                GGAnalyticsHelper.SendCRMOfferEconSpendEvent(activeCRMOffer.Id, activeCRMOffer.Price);
                Currencies.Charge(CurrencyID.Premium, activeCRMOffer.Price);
                RewardOfferedItems(activeCRMOffer);
                Hide();
            }
            else
            {
                GGAnalyticsHelper.SendCRMOfferEvent("fail", activeCRMOffer);
                Currencies.ShowNotEnoughPremiumCurrency(false, true); 
                // Deactivates the popup during the not-enough-gems flow but keeps activeCRMOffer,
                // so CloseShopClicked can reactivate it.
                gameObject.SetActive(false);
                isOnShop = true;
            }
            return;
        }

        // The store path returns silently when billing is not ready or another offer purchase is
        // already pending; only one pending offer is kept.
        if (!Billing.Ready)
        {    
            return;
        }

        if (BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetPendingPurchaseOffer() != null)
        {
            GGLogger.GetLogWriter(this.GetType()).Info(string.Format("There is already pending purchase for offers {0}", BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetPendingPurchaseOffer()));
            return;
        }
        PremiumCurrencyPackDefinition buyDef = PremiumCurrencyPackDefinition.GetCRMOffer(activeCRMOffer.BundleId);
        // The pending offer is recorded before the store call, and the popup hides without waiting
        // for the purchase result.
        BrataRen.MergeDragons.GGServices.GetCRMOfferService().SetPendingPurchaseOffer(activeCRMOffer);
        Billing.Instance.TryMakePurchase(buyDef);

        Hide();
    }

    public void OnClickCloseButton()
    {
        // One-time offers ask for confirmation first, because confirming the close expires them.
        if (activeCRMOffer.IsOneTime)
        {
            OneTimeClosePopup_Show();
        }
        else
        {
            Hide();
        }
    }

    private void RewardOfferedItems(MDCRMOffer offer)
    {
        // Grants the items first, then expires the offer and reports the purchase to the service.
        BrataRen.MergeDragons.CRMOfferManager.Instance.OnPurchaseCRMOffer(offer);
        BrataRen.MergeDragons.GGServices.GetCRMOfferService().ExpireOffer(offer.Id);
        BrataRen.MergeDragons.GGServices.GetCRMOfferService().OnOfferPurchased(offer.Id);

    }

    #region OneTimeClosePopup

    private void OneTimeClosePopup_Show()
    {
        modal.SetActive(true);
        offerGrid.gameObject.SetActive(false);
    }

    private void OneTimeClosePopup_Hide()
    {
        modal.SetActive(false);
        offerGrid.gameObject.SetActive(true);
    }

    public void OneTimeClosePopup_OnCloseButton()
    {
        OneTimeClosePopup_Hide();

        if (activeCRMOffer.IsOneTime)
        {
            BrataRen.MergeDragons.GGServices.GetCRMOfferService().ExpireOffer(activeCRMOffer.Id);
        }

        Hide();
    }

    public void OneTimeClosePopup_OnCancelButton()
    {
        // Cancel returns to the offer with the grid visible again.
        OneTimeClosePopup_Hide();
    }
    #endregion



    /// <summary>
    /// Reactivates the popup while an offer is still held. When returning from the shop with no
    /// offer, it asks the service to show one instead.
    /// </summary>
    public void CloseShopClicked()
    {
        if (activeCRMOffer != null)
        {
            gameObject.SetActive(true);
        }

        if (isOnShop)
        {
            isOnShop = false;
            if (activeCRMOffer == null)
            {
                BrataRen.MergeDragons.GGServices.GetCRMOfferService().ShowOffer();
            }
        }
    }
}
