/*
 * Fetches CRM offers from EOS experiments and runs them in the game. RequestOffer first obtains
 * the ZID asynchronously, then builds a get-assignments request for the event's experiment with a
 * payer flag. The success handler turns each assignment that has a variant into an MDCRMOffer
 * passed to the CRM offer service's MakeNewOffer. A made offer holds a countdown timer, sits in
 * _offers while running, and waits in _offersToShow until ShowOffer can display it. Expiry removes
 * it from _offers, which makes ShowOffer skip it, and a purchase records its id so MakeNewOffer
 * refuses that offer from then on.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BrataRen.Framework.Core;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.GameTimer;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Request;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Response;
using Newtonsoft.Json;

using static BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.WellezoEosServiceConsts;

namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo
{
    public class WellezoCRMServiceForOffer : ICRMServiceForOffer
    {
        //=================================================
        // Fields
        //=================================================

        private static WellezoCRMServiceForOffer _instance;

        private WellezoEosService _eosService;

        /// <summary>
        /// Offers currently running, in the order made. ExpireOffer removes entries and shows the
        /// first remaining one on the button.
        /// </summary>
        private readonly List<MDCRMOffer> _offers = new List<MDCRMOffer>();
        /// <summary>
        /// Offers waiting for a popup. Entries are not removed on expiry but are dropped by
        /// ShowOffer once they are no longer in _offers.
        /// </summary>
        private readonly Queue<MDCRMOffer> _offersToShow = new Queue<MDCRMOffer>();
        /// <summary>
        /// Ids recorded by OnOfferPurchased; MakeNewOffer refuses any offer whose id is here.
        /// </summary>
        private readonly HashSet<string> _purchasedOfferIds = new HashSet<string>();
        /// <summary>
        /// Offer stored and returned by the pending-purchase accessors; this class only holds it.
        /// </summary>
        private MDCRMOffer _pendingPurchaseOffer;
        /// <summary>
        /// Created on the first GetOfferImage call and reused afterwards.
        /// </summary>
        private CRMImageDownloader _imageDownloader;

        //========================================
        //  Methods
        //========================================

        private WellezoCRMServiceForOffer()
        {
            _eosService = new WellezoEosService(
                "YOUR_EOS_APP_ID",
                "1");
        }

        /// <summary>
        /// Lazily creates the single instance on first read; the private constructor keeps other
        /// instances from being made.
        /// </summary>
        public static ICRMServiceForOffer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WellezoCRMServiceForOffer();
                }
                return _instance;
            }
        }

        /// <summary>
        /// When the ZID lookup fails, nothing is sent and only a log line is written. On success
        /// the ZID is stored on the EOS service before the request, since both the body and the
        /// signature read it.
        /// </summary>
        public void RequestOffer(string i_eventName, string i_eventValue)
        {
            GGServices.GetZIDService().GetZID
            (
                (s) =>
                {
                    _eosService.ZID = s;
                    DoRequest(i_eventName, i_eventValue);
                },
                () =>
                {
                    Debug.Log("[WellezoCRMServiceForOffer] ZID retrieval failed");
                }
            );
        }

        private void DoRequest(string i_eventName, string i_eventValue)
        {
            switch (i_eventName)
            {
                case WellezoCRMConstants.DragonPowerChangedEvent:
                    // The dragon-power value must be an integer string, as Int32.Parse throws
                    // FormatException otherwise; the other two events pass their value on as text.
                    getOffersForDragonPowerChange(Int32.Parse(i_eventValue));
                    break;
                case WellezoCRMConstants.LevelCompletedEvent:
                    getOffersForLevelCompleted(i_eventValue);
                    break;
                case WellezoCRMConstants.LoyaltyEvent:
                    getOffersForDayChanged(i_eventValue);
                    break;
                default:
                    Debug.LogError("Not handled event for CRM request offer");
                    break;
            }
        }

        /// <summary>
        /// Asks for the md_dragon_power_offer experiment with the new power as a number and the
        /// payer flag. The base identity fields are filled in later by GetAssignments.
        /// </summary>
        private void getOffersForDragonPowerChange(int newDragonPower)
        {
            EosGetAssignmetsRequest request = new EosGetAssignmetsRequest();

            request.Assignments = new List<Dictionary<string, System.Object>>
            {
                new Dictionary<string, System.Object>
                {
                    { "experiment", "md_dragon_power_offer" }
                }
            };

            request.Attributes = new Dictionary<string, System.Object>
            {
                { "request.custom.dragon_power", newDragonPower },
                { "request.custom.is_payer_user", isPayerUser() }
            };

            Debug.Log("[WellezoCRMServiceForOffer] Request for dragon power: " + newDragonPower);

            _eosService.GetAssignments(request, EOSGetAssignmentsSuccessHandler, EOSGetAssignmentsErrorHandler);

        }

        /// <summary>
        /// Same shape as the dragon-power request, for the md_level_complete_offer experiment with
        /// the level sent as text.
        /// </summary>
        private void getOffersForLevelCompleted(string completedLevel)
        {
            EosGetAssignmetsRequest request = new EosGetAssignmetsRequest();

            request.Assignments = new List<Dictionary<string, System.Object>>
            {
                new Dictionary<string, System.Object>
                {
                    { "experiment", "md_level_complete_offer" }
                }
            };

            request.Attributes = new Dictionary<string, System.Object>
            {
                { "request.custom.completed_level", completedLevel },
                { "request.custom.is_payer_user", isPayerUser() }
            };

            Debug.Log("[WellezoCRMServiceForOffer] Request for level change: " + completedLevel);

            _eosService.GetAssignments(request, EOSGetAssignmentsSuccessHandler, EOSGetAssignmentsErrorHandler);
        }

        /// <summary>
        /// Loyalty request for md_loyalty_offer, sending the login count as text under day_count.
        /// </summary>
        private void getOffersForDayChanged(string currentLoginCount)
        {
            EosGetAssignmetsRequest request = new EosGetAssignmetsRequest();

            request.Assignments = new List<Dictionary<string, System.Object>>
            {
                new Dictionary<string, System.Object>
                {
                    { "experiment", "md_loyalty_offer" }
                }
            };

            request.Attributes = new Dictionary<string, System.Object>
            {
                { "request.custom.day_count", currentLoginCount },
                { "request.custom.is_payer_user", isPayerUser() }
            };

            Debug.Log("[WellezoCRMServiceForOffer] Request for consecutive logins: " + currentLoginCount);

            _eosService.GetAssignments(request, EOSGetAssignmentsSuccessHandler, EOSGetAssignmentsErrorHandler);
        }

        /// <summary>
        /// Null or empty data makes no offer. Each assignment with a non-empty Variant becomes one
        /// offer, with Duration read as seconds (3600 gives one hour) and Items parsed from its
        /// JSON text into the item list. Assignments without a variant are skipped.
        /// </summary>
        private void EOSGetAssignmentsSuccessHandler(EosGetAssignmentsResponse i_response, string i_rawResponse)
        {
            Debug.Log("<color=#00aa00ff>EOS success</color>");
            Debug.Log(i_rawResponse);

            // process here and build offer
            if (i_response.Data != null && i_response.Data.Count > 0)
            {
                foreach (EOSAssignmentsData data in i_response.Data)
                {
                    if (!string.IsNullOrEmpty(data.Variant))
                    {
                        MDCRMOffer offer = new MDCRMOffer()
                        {
                            Id = data.Variables.Id,
                            OfferType = data.Variables.OfferType,
                            BundleId = data.Variables.BundleId,
                            Description = data.Variables.Description,
                            Duration = TimeSpan.FromSeconds(data.Variables.Duration),
                            Name = data.Variables.Name,
                            Price = data.Variables.Price,
                            Savings = data.Variables.Savings,
                            OfferedItems = JsonConvert.DeserializeObject<List<OfferItem>>(data.Variables.Items),
                            ImageLink = data.Variables.ImageLink,
                            Currency = data.Variables.Currency,
                            IsOneTime = data.Variables.IsOneTime
                        };

                        GGServices.GetCRMOfferService().MakeNewOffer(offer);
                    }
                }
            }
        }

        /// <summary>
        /// Failures are only logged; no retry is made and no offer state changes.
        /// </summary>
        private void EOSGetAssignmentsErrorHandler(EosErrorResponse i_response, string i_rawResponse)
        {
            Debug.Log("<color=#aa0000ff>EOS error</color>");
            Debug.Log(i_rawResponse);
        }

        /// <summary>
        /// A new offer counts down on a timer from now: every frame it tells crm_offer_event_update
        /// (offer_id, timer: the seconds left), and at zero it expires. The HUD's offer button
        /// shows it and it waits to show as a popup. An offer already running or bought is not
        /// made again.
        /// </summary>
        public void MakeNewOffer(MDCRMOffer i_offer)
        {
            // There are three refusals: an offer with the same id already running, an id already
            // purchased, or an offer the offer manager rejects. A refused offer starts no timer
            // and shows nothing.
            if (_offers.Exists(o => o.Id == i_offer.Id) || _purchasedOfferIds.Contains(i_offer.Id) || !CRMOfferManager.Instance.IsValidOffer(i_offer))
            {
                return;
            }
            TimerServiceManager timers = GGServices.GetTimerService();
            i_offer.StartDate = timers.UtcNow();
            // The timer id is crm_offer_ plus the offer id, so id 42 gives crm_offer_42.
            // RemainingTime starts at the full duration in seconds and is then kept current by the
            // timer listener.
            i_offer.TimerId = "crm_offer_" + i_offer.Id;
            i_offer.RemainingTime = i_offer.Duration.TotalSeconds;
            // BundleId must name a premium currency pack in DefinitionMap, whose localized cost is
            // copied as the displayed price.
            i_offer.LocalizedPrice = PremiumCurrencyPackDefinition.DefinitionMap[i_offer.BundleId].LocalizedCost;
            _offers.Add(i_offer);
            timers.AddTimer(new TimerData(i_offer.TimerId, i_offer.StartDate, i_offer.RemainingTime));
            // Each timer tick stores the remaining seconds and sends crm_offer_event_update. On
            // EXPIRED status it calls ExpireOffer, which removes the timer.
            timers.AddListener(i_offer.TimerId, (i_timerId, i_duration, i_remaining, i_status) =>
            {
                i_offer.RemainingTime = i_remaining;
                EventDispatcher.DispatchEvent("crm_offer_event_update", new Dictionary<string, object> { { "offer_id", i_offer.Id }, { "timer", i_remaining } });
                if (i_status == EnumTimerStatus.EXPIRED)
                {
                    ExpireOffer(i_offer.Id);
                }
            });
            // The button shows the newest offer, then the offer joins the popup queue and
            // ShowOffer tries to display the head of the queue.
            Singleton<InLevel_UIEventHandler>.Instance.CRMOfferButton.Show(i_offer);
            _offersToShow.Enqueue(i_offer);
            ShowOffer();
        }

        public List<MDCRMOffer> GetOffers()
        {
            return _offers;
        }

        public MDCRMOffer GetPendingPurchaseOffer()
        {
            return _pendingPurchaseOffer;
        }

        public void SetPendingPurchaseOffer(MDCRMOffer i_offer)
        {
            _pendingPurchaseOffer = i_offer;
        }

        /// <summary>
        /// The offer leaves the running offers and tells crm_offer_event_expire (offer_id); the
        /// offer button moves on to another running offer.
        /// </summary>
        public void ExpireOffer(string i_offerId)
        {
            MDCRMOffer offer = _offers.Find(o => o.Id == i_offerId);
            // Unknown or already expired ids return without effect, so a second expiry for the
            // same offer does nothing.
            if (offer == null)
            {
                return;
            }
            _offers.Remove(offer);
            GGServices.GetTimerService().RemoveTimer(offer.TimerId);
            EventDispatcher.DispatchEvent("crm_offer_event_expire", new Dictionary<string, object> { { "offer_id", offer.Id } });
            if (_offers.Count > 0)
            {
                Singleton<InLevel_UIEventHandler>.Instance.CRMOfferButton.Show(_offers[0]);
            }
        }

        /// <summary>
        /// Only records the id. The running offer keeps its timer and stays in _offers until it
        /// expires, but MakeNewOffer refuses that id from now on.
        /// </summary>
        public void OnOfferPurchased(string i_offerId)
        {
            _purchasedOfferIds.Add(i_offerId);
        }

        /// <summary>
        /// Shows the first offer that waits to be shown, when the offer manager allows its type now.
        /// </summary>
        public bool ShowOffer()
        {
            // Expired offers at the head of the queue are dropped first. With queue [A expired, B]
            // and B's type allowed, A is discarded and B is shown.
            while (_offersToShow.Count > 0 && !_offers.Contains(_offersToShow.Peek()))
            {
                _offersToShow.Dequeue();
            }
            // When the manager disallows the head's type, the offer stays queued and false is
            // returned, so a later call can show it.
            if (_offersToShow.Count == 0 || !CRMOfferManager.Instance.CanShowPopup(_offersToShow.Peek().OfferType))
            {
                return false;
            }
            ShowPopup(_offersToShow.Dequeue(), true, false);
            return true;
        }

        public void ShowPopup(MDCRMOffer i_offer, bool i_isFirstTime, bool i_fromShop)
        {
            // Game.InWorld picks the world-map modal; otherwise the in-level one is used.
            Modal_CRMOffer popup = global::Game.InWorld ? Singleton<WorldMap_UIEventHandler>.Instance.ModalCRMOffer : Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer;
            popup.Show(i_offer, i_isFirstTime, i_fromShop);
        }

        public void GetOfferImage(MDCRMOffer i_offer, Action<Texture2D> i_onLoaded)
        {
            // The downloader is built with the game database on first use only.
            if (_imageDownloader == null)
            {
                _imageDownloader = new CRMImageDownloader(GGServices.GetDB());
            }
            _imageDownloader.GetImage(i_offer.ImageLink, i_onLoaded);
        }

        /// <summary>
        /// Counts as a payer when any gems were purchased or any purchase was made; the value is
        /// logged before being returned.
        /// </summary>
        private bool isPayerUser()
        {
            Debug.Log("[WellezoCRMServiceForOffer] Is payer user: " + (InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0));
            return InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0;
        }
    }
}
