/*
 * Represents one offer row in the CRM menu. SetInfo fills price, name, discount and icon from the
 * offer and subscribes to the offer update and expire events; the handlers act only on this row's
 * offer id. Pressing the row opens the offer's popup unless the row is expired, the service no
 * longer lists the offer, or a purchase for it is pending. OnDestroy unsubscribes.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class Component_NGUI_CRMShopMenuScrollItem : MonoBehaviour
{
    public UIButton m_button;
    public UISprite m_icon;
    public UILabel m_productName;
    public UILabel m_cost;
    public UILabel m_remainingTime;
    public UILabel m_discount;
    public GameObject gemIcon;

    /// <summary>
    /// Public because the menu's once-per-second check compares it with the service's current
    /// offers.
    /// </summary>
    public BrataRen.MergeDragons.MDCRMOffer m_offer;

    bool isExpired;

    void OnDestroy()
    {
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Event_Pressed()
    {
        if (isExpired)
            return;

		// Rechecks the live list, since the offer can disappear between the menu's periodic
		// checks.
		if(!BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers().Contains(m_offer) || 
			BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetPendingPurchaseOffer() == m_offer)
		{
			return;
		}

        BrataRen.MergeDragons.GGAnalyticsHelper.SendCRMOfferEvent("item_click", m_offer);
        // HideMenu destroys every row, this one included; Unity defers Destroy to the end of the
        // frame, so the popup call below still runs.
        Component_NGUI_CRMOfferMenu.HideMenu();
        BrataRen.MergeDragons.GGServices.GetCRMOfferService().ShowPopup(m_offer, false, true);
    }

    public void SetInfo(BrataRen.MergeDragons.MDCRMOffer offer)
    {
        m_offer = offer;
        m_cost.text = (offer.IsGemPurchase) ? offer.Price.ToString() : offer.LocalizedPrice.ToString();
        m_productName.text = offer.GetLocalizedName();
        m_remainingTime.text = string.Empty;

        m_discount.transform.parent.gameObject.SetActive(offer.Savings > 0);
        // Savings is a fraction floored to a whole percent, so 0.257 gives "-25%".
        m_discount.text = "-" + Mathf.FloorToInt(offer.Savings * 100) + "%";
        gemIcon.SetActive(offer.IsGemPurchase);
        m_icon.spriteName = string.Format("{0}_icon", offer.OfferType);

        BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    void OnCRMOfferUpdated(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string offer_id = (string)i_eventpayload["offer_id"];
        double timer = (double)i_eventpayload["timer"];

        if (!m_offer.Id.Equals(offer_id)) { return; }
        m_remainingTime.text = Timer.GetDisplayString((float)timer, false);
    }

    void OnCRMOfferEnded(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string offer_id = (string)i_eventpayload["offer_id"];

        if (!m_offer.Id.Equals(offer_id)) { return; }
        m_remainingTime.text = "Expired";
        // The row stays visible as expired until the menu rebuilds, and this flag turns presses
        // into no-ops meanwhile.
        isExpired = true;
    }

}
