/*
 * Grants the contents of purchased CRM offers and premium land offers, decides whether an offer is
 * valid or its popup may be shown, and tracks daily logins to request loyalty and welcome back
 * offers. One lazily created instance is shared through Instance. Item offers spawn objects or
 * credit currencies for each OfferItem. Land purchases set flags in ShopSaveManager, which
 * IsValidOffer later reads to reject land already owned. UpdateLoginCounter waits for server time
 * from GetCurrentDate, compares it with the last login stored in the GGServices DB, and writes
 * both the new time and the consecutive login count back there.
 */
namespace BrataRen.MergeDragons
{
    using global::BrataRen.Framework.Logger;
    using System;
    using UnityEngine;
    using UnityEngine.Purchasing;

    using global::BrataRen.Framework.Services.GameBackend.Common;
    using global::BrataRen.Framework.Services.GameBackend;

    public class CRMOfferManager
    {
        /// <summary>
        /// DB key holding the last login as a UTC file time; reading back the default -1 means
        /// nothing has been stored yet.
        /// </summary>
        private const string PERSISTENCY__LAST_LOGIN_DATE_KEY = "crm_lastlogindate";
        /// <summary>
        /// DB key holding the consecutive-day login count, which drops back to 0 after a gap of
        /// more than one day.
        /// </summary>
        private const string PERSISTENCY__LOGIN_COUNT_KEY = "crm_logincount";

        private LogWriter logger;
        /// <summary>
        /// Copy of the persisted count, reloaded from the DB at the start of each
        /// UpdateLoginCounter callback before it is changed.
        /// </summary>
        private int loginCounter;

        private static CRMOfferManager instance;
        /// <summary>
        /// Creates the instance on first access and returns that same object afterwards.
        /// </summary>
        public static CRMOfferManager Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new CRMOfferManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private CRMOfferManager()
        {
            this.logger = GGLogger.GetLogWriter(this.GetType(), false);
        }

        /// <summary>
        /// Applies each offered item in list order, and item types without a case are skipped. For
        /// item and monster entries, an Amount of zero or less grants nothing because the loop body
        /// never runs.
        /// </summary>
        public void OnPurchaseCRMOffer(MDCRMOffer offer)
        {
            foreach (OfferItem offerItem in offer.OfferedItems)
            {
                switch (offerItem.Type)
                {
                    case OfferItemType.IN_GAME_ITEM:
                    case OfferItemType.MONSTER:
                        // One saved object is built per unit of Amount, so an Amount of 3 yields
                        // three separate objects.
                        for (int count = 0; count < offerItem.Amount; count++)
                        {
                            MatchObjectDefinition matchObjectDef = MatchObjectDefinition.Definitions[offerItem.ItemId];
                            SaveData_DrawnObject item = DrawnObject.Create_SaveData(matchObjectDef);
                            item.m_onTapCostPaid = true;

                            // Outside a home area the object is not spawned; it is added to the
                            // saved bring-home rewards instead.
                            if (!Game.InAHomeArea)
                            {
                                SaveLoad.AddItemToSavedBringHomeRewards(item);
                            }
                            else
                            {
                                // In a home area the object is loaded as a live entity, placed at
                                // the screen centre in world space, then sent to a free meta cell
                                // or into an orb with the shop buy impact effect.
                                DrawnObject drawnObject = DrawnObject.LoadFromSave_Entity(item, false);
                                drawnObject.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
                                Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(drawnObject, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true);
                            }
                        }
                        
                        break;

                    case OfferItemType.COIN:
                        // The coin type credits the Emblems currency. The offer itself is passed
                        // along, while the pack and product arguments are null.
                        Currencies.Credit(CurrencyID.Emblems, offerItem.Amount, EnumEconEarnType.CRM_OFFER, null, (PremiumCurrencyPackDefinition)null, (Product)null, offer);
                        break;

                    case OfferItemType.STONE:
                        Currencies.Credit(CurrencyID.Stone, offerItem.Amount, EnumEconEarnType.CRM_OFFER, null, (PremiumCurrencyPackDefinition)null, (Product)null, offer);
                        break;

                    case OfferItemType.GEM:
                        // The gem type credits the Premium currency.
                        Currencies.Credit(CurrencyID.Premium, offerItem.Amount, EnumEconEarnType.CRM_OFFER, null, (PremiumCurrencyPackDefinition)null, (Product)null, offer);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the id against the land offer groups in this order, and only the first matching
        /// group is applied. Combined offers buy both lands, lower number first. An id found in no
        /// group buys nothing but is still logged as purchased.
        /// </summary>
        public void OnPurchasePremiumLandOffer(string unityID)
        {
            if (CRMOfferConstants.OFFER_PL_1.Contains(unityID))
            {
                PurchasePL1();
            }
            else if (CRMOfferConstants.OFFER_PL_2.Contains(unityID))
            {
                PurchasePL2();
            }
            else if (CRMOfferConstants.OFFER_PL_3.Contains(unityID))
            {
                PurchasePL3();
            }
            else if(CRMOfferConstants.OFFER_PL_1AND2.Contains(unityID))
            {
                PurchasePL1();
                PurchasePL2();
            }
            else if (CRMOfferConstants.OFFER_PL_2AND3.Contains(unityID))
            {
                PurchasePL2();
                PurchasePL3();
            }

            logger.Info(string.Format("Purchased Premium Land Offer '{0}'.", unityID));
        }

        /// <summary>
        /// Grants land 1 at most once: if the flag is already set it returns before touching goals
        /// or UI, so repeat purchases do nothing. Otherwise the flag is set first, the land goal is
        /// force-completed if one exists, and the in-level UI is notified only when that handler
        /// exists.
        /// </summary>
        private void PurchasePL1()
        {
            if (ShopSaveManager.DidPurchasePremiumLand)
            {
                this.logger.Info("User already has premium land 1");
                return;
            }
            ShopSaveManager.DidPurchasePremiumLand = true;
            Goal premiumLandGoal = GoalManager.GetPremiumLandGoal();
            if (premiumLandGoal != null)
            {
                premiumLandGoal.ForceComplete();
            }
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase();
            }

            logger.Info("Purchased Premium Land 1 via CRM Offer.");
        }

        /// <summary>
        /// Same steps as PurchasePL1, using the land 2 flag, goal and UI call.
        /// </summary>
        private void PurchasePL2()
        {
            if (ShopSaveManager.DidPurchasePremiumLand2)
            {
                this.logger.Info("User already has premium land 2");
                return;
            }
            ShopSaveManager.DidPurchasePremiumLand2 = true;
            Goal premiumLandGoal2 = GoalManager.GetPremiumLandGoal2();
            if (premiumLandGoal2 != null)
            {
                premiumLandGoal2.ForceComplete();
            }
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2();
            }

            logger.Info("Purchased Premium Land 2 via CRM Offer.");
        }

        /// <summary>
        /// Same steps as PurchasePL1, using the land 3 flag, goal and UI call.
        /// </summary>
        private void PurchasePL3()
        {
            if (ShopSaveManager.DidPurchasePremiumLand3)
            {
                this.logger.Info("User already has premium land 3");
                return;
            }
            ShopSaveManager.DidPurchasePremiumLand3 = true;
            Goal premiumLandGoal3 = GoalManager.GetPremiumLandGoal3();

            if (premiumLandGoal3 != null)
            {
                premiumLandGoal3.ForceComplete();
            }
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3();
            }

            logger.Info("Purchased Premium Land 3 via CRM Offer.");
        }

        /// <summary>
        /// Looks up the bundle definition by BundleId. CRM bundle offers are checked first, and
        /// land offer rules apply only when that flag is false.
        /// </summary>
        public bool IsValidOffer(MDCRMOffer offer)
        {
            // If it is a bundle offer, Check if item ID exists or not
            if (PremiumCurrencyPackDefinition.DefinitionMap[offer.BundleId].IsCRMOffer)
            {
                // Every item id must exist in MatchObjectDefinition.Definitions, the table
                // OnPurchaseCRMOffer indexes into; an empty item list passes.
                foreach (OfferItem d in offer.OfferedItems)
                {
                    if (!MatchObjectDefinition.Definitions.ContainsKey(d.ItemId))
                    {
                        logger.Info(string.Format("'{0}' is not a valid item ID.", d.ItemId));
                        return false;
                    }
                }
                return true;
            }

            // If it is a premuim land offer, check if it is not already purchased
            if(PremiumCurrencyPackDefinition.DefinitionMap[offer.BundleId].IsCRMPremiumLandOffer)
            {
                // A land offer is valid only while none of its lands is owned, and offers that
                // include land 3 also require land 1. For example, owning only land 1 makes the
                // 2-and-3 offer valid and the 1-and-2 offer invalid.
                if(CRMOfferConstants.OFFER_PL_1.Contains(offer.BundleId))
                {
                    return !ShopSaveManager.DidPurchasePremiumLand;
                }
                if (CRMOfferConstants.OFFER_PL_2.Contains(offer.BundleId))
                {
                    return !ShopSaveManager.DidPurchasePremiumLand2;
                }
                if (CRMOfferConstants.OFFER_PL_3.Contains(offer.BundleId))
                {
                    return !ShopSaveManager.DidPurchasePremiumLand3 && ShopSaveManager.DidPurchasePremiumLand;
                }
                if (CRMOfferConstants.OFFER_PL_1AND2.Contains(offer.BundleId))
                {
                    return !ShopSaveManager.DidPurchasePremiumLand && !ShopSaveManager.DidPurchasePremiumLand2;
                }
                if (CRMOfferConstants.OFFER_PL_2AND3.Contains(offer.BundleId))
                {
                    return !ShopSaveManager.DidPurchasePremiumLand2 && !ShopSaveManager.DidPurchasePremiumLand3 && ShopSaveManager.DidPurchasePremiumLand;
                }
            }

            // Reached for bundles that are neither kind, and for land offers whose id matches none
            // of the groups.
            return false;
        }

        /// <summary>
        /// The four listed types may show on the world map or in a home area, and camp entry only
        /// in a home area. Each is blocked while the current scene's CRM modal already shows an
        /// offer, and also needs that scene's UI handler to exist and Billing to be ready. Unknown
        /// types return false.
        /// </summary>
        public bool CanShowPopup(string offerType)
        {
            switch(offerType)
            {
                case "dragon_power_offer":
                case "level_offer":
                case "loyalty_offer":
                case "welcome_back_offer":
                    if (Game.InWorld && Singleton<WorldMap_UIEventHandler>.Instance.ModalCRMOffer.IsShowingOffer())
                    {
                        return false;
                    }
                    if (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer.IsShowingOffer())
                    {
                        return false;
                    }
                    return (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists || Game.InWorld && Singleton<WorldMap_UIEventHandler>.Exists) && Billing.Ready;
                case "camp_entry_offer":
                    if (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer.IsShowingOffer())
                    {
                        return false;
                    }
                    return Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists && Billing.Ready;
                default:
                    return false;
            }
        }

        public void UpdateLoginCounter()
        {
            // All work runs in the server time callback, so if that request fails the counter and
            // the stored date stay unchanged.
            GetCurrentDate(currentDate => { 
                loginCounter = GGServices.GetDB().GetInt(PERSISTENCY__LOGIN_COUNT_KEY, 0);

                // On a first login this stores and returns the current time, so the day count
                // below comes out as 0.
                DateTime lastLoginDate = GetLastLoginDate(currentDate);
                // Cut off the time from lastLoginDate, to check if 1 or more days have passed
                // rather than calculating hours/minutes/seconds.
                lastLoginDate = lastLoginDate.AddHours(-lastLoginDate.Hour);
                lastLoginDate = lastLoginDate.AddMinutes(-lastLoginDate.Minute);
                lastLoginDate = lastLoginDate.AddSeconds(-lastLoginDate.Second);


                // Counts whole days from midnight of the last login to now. Last login at 23:00
                // and now 01:00 the next day gives 25 hours, which is 1 day. Later on the same day
                // gives 0, and nothing is requested. At 00:30 two days later it is 48.5 hours,
                // which is 2 days.
                int numberOfDaysPassed = (currentDate - lastLoginDate).Days;
                // More than one day means the streak broke: a welcome back offer is requested with
                // the day count, then the counter resets to 0.
                if (numberOfDaysPassed > 1)
                {
                    logger.Info(string.Format("[CRM] Welcome back Login Counter: {0}", numberOfDaysPassed));
                    GGCRMOfferHelper.RequestWelcomeBackOffer(numberOfDaysPassed.ToString());
                    ResetLoginCounter();
                }
                else if (numberOfDaysPassed == 1)
                {
                    // The counter is increased before the request, so the first consecutive day
                    // sends "1".
                    IncreaseLoginCounter();
                    GGCRMOfferHelper.RequestLoyaltyOffer(loginCounter.ToString());
                }

                // Stores the untruncated server time; the next call truncates it again.
                long lastDatetime = currentDate.ToFileTimeUtc();
                GGServices.GetDB().SetLong(PERSISTENCY__LAST_LOGIN_DATE_KEY, lastDatetime, true);

                logger.Info(string.Format("[CRM] Consecutive Login Counter: {0}", loginCounter));
            });
        }

        private void IncreaseLoginCounter()
        {
            loginCounter++;
            GGServices.GetDB().SetInt(PERSISTENCY__LOGIN_COUNT_KEY, loginCounter, true);
        }

        private void ResetLoginCounter()
        {
            loginCounter = 0;
            GGServices.GetDB().SetInt(PERSISTENCY__LOGIN_COUNT_KEY, 0, true);
        }
        private DateTime GetLastLoginDate(DateTime currentTime)
        {
            // Returns -1 when the key is missing, which is treated as a first login.
            long lastLoginFileTime = GGServices.GetDB().GetLong(PERSISTENCY__LAST_LOGIN_DATE_KEY, -1);
            //Assuming first time logging in
            if (lastLoginFileTime == -1)
            {
                long lastDatetime = currentTime.ToFileTimeUtc();
                GGServices.GetDB().SetLong(PERSISTENCY__LAST_LOGIN_DATE_KEY, lastDatetime, true);
                lastLoginFileTime = lastDatetime;
            }

            return DateTime.FromFileTimeUtc(lastLoginFileTime);
        }

        /// <summary>
        /// Turns the server's seconds since the Unix epoch into a UTC DateTime and passes it to
        /// onSuccess. On a backend exception it only logs, and onSuccess is never called.
        /// </summary>
        private void GetCurrentDate(Action<DateTime> onSuccess)
        {
            CommonGBSModule commonGBSModule = GGServices.GetGameBackendService().GetModule<CommonGBSModule>();
            commonGBSModule.GetCurrentServerUTC("consecutiveOfferSync", (i_callbackPayload, i_serverUTCAsS, i_serverUTCAsMS) =>
            {
                double serverUTCAsS = i_serverUTCAsS.Value;

                System.DateTime currentTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                currentTime = currentTime.AddSeconds(serverUTCAsS);

                onSuccess?.Invoke(currentTime);
            }, (GameBackendServiceException ex) =>
            {
                logger.Info(string.Format("Couldn't get server time Reason: {0}", ex));
            });
        }
    }
}
