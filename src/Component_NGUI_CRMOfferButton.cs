/*
 * Shows a HUD button for one CRM offer. Show binds the offer, activates the button and subscribes
 * to the dispatcher's offer update and expire events. Those handlers refresh the countdown label,
 * or hide the button, when an event carries this offer's id. Hide and OnDestroy both unsubscribe,
 * and pressing the button opens the offer menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class Component_NGUI_CRMOfferButton : MonoBehaviour
{
    public UISprite Background;
    public UILabel m_remainingTime;

    /// <summary>
    /// Show sets this before it registers the event handlers that read it.
    /// </summary>
    private BrataRen.MergeDragons.MDCRMOffer m_offer;

    public void Show(BrataRen.MergeDragons.MDCRMOffer offer)
    {
        m_offer = offer;
        this.gameObject.SetActive(true);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_expire", OnCRMOfferEnded);

        // The sprite name comes from the offer type, so an offer type X selects the sprite
        // "X_button".
        Background.spriteName = string.Format("{0}_button", offer.OfferType);
    }

    void OnDestroy()
    {
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }


    public void Event_Pressed()
    {
        Component_NGUI_CRMOfferMenu.TriggerMenu();
        BrataRen.MergeDragons.GGAnalyticsHelper.SendCRMOfferEvent("store_open");

    }

    void OnCRMOfferUpdated(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string offer_id = (string)i_eventpayload["offer_id"];
        double timer = (double)i_eventpayload["timer"];

        // Every button receives every offer's events, so payloads for other offers are ignored.
        if (!m_offer.Id.Equals(offer_id)) { return; }
        m_remainingTime.text = Timer.GetDisplayString((float)timer, false, 2);
    }

    void OnCRMOfferEnded(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string offer_id = (string)i_eventpayload["offer_id"];

        if (!m_offer.Id.Equals(offer_id)) { return; }

        Hide();
    }

    
}
