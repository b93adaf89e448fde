/*
 * Shows a time-limited purchase offer and completes its purchase. Show fills either the generic or
 * the custom layout from a BundleData, counting duplicate items, and stores bundleId, bundleConfig
 * and itemsAndQuantity. OnPurchase, AwardBundleContents and Update all read those fields
 * afterwards, so Show must run first. OnPurchase sends gem bundles to
 * PurchaseAndCreditTimedBundle, which charges premium currency and then either unlocks matching
 * treasure chests or awards the counted items, and sends other bundles to Billing. Update
 * refreshes the remaining-time text each frame from the timer service.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using BrataRen.MergeDragons.Core;

namespace BrataRen.MergeDragons.Components
{

	public class Modal_TimedBundle : MonoBehaviour
	{
                                        
		public GameObject GenericOfferContainer;
        public GameObject CustomOfferContainer;

        [Header("Generic UI")]
        
		public List<Component_NGUI_DrawnObjectIcon> drawnObjectIcons;
		public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;

		public List<UILabel> names;
		public List<UILabel> extraDescription;
		public UILabel timerLabel;
		public UILabel timer;
		public Component_NGUI_UITransition transitioner;
		public UILabel buttonLabel;

        [Header("Custom Offer UI")]

        public UILabel timerLabelCustom;
        public UILabel buttonLabelCustom;
        public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon_Custom;

        public UILabel Discount;

        /// <summary>
        /// Maps each item ID to how many times it appears in the bundle; rebuilt by each Show and
        /// read by AwardBundleContents.
        /// </summary>
        private Dictionary<string, int> itemsAndQuantity;
        private string bundleId = null;
        private BundleConfig bundleConfig = null;

        /// <summary>
        /// Chooses which container is visible and which timer label Update writes to.
        /// </summary>
        private bool isGenericOffer = false;

        public void Awake()
		{                                        
			// Fills the time-left template with an empty value so the label reads correctly before
			// Update supplies a time; for the custom layout Update later overwrites this label as
			// a whole.
			timerLabel.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, string.Empty);
            timerLabelCustom.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, string.Empty);
        }

        public void Hide()
		{
			transitioner.Hide();
		}

		public void Show(BundleData bundleData)
		{                                        
			// A missing or empty bundle returns without showing anything and keeps the fields from
			// any earlier Show.
			if (bundleData == null || bundleData.BundleItems == null || bundleData.BundleItems.Count <= 0)
			{
				return;
			}
            
			bundleId = bundleData.ID;
            bundleConfig = bundleData.Config;

            // bundleId must already be set here, because the layout choice looks up the currency
            // definition by it.
            isGenericOffer = !IsBabyDragonPack();
            // A fixed literal shown in the Discount label whatever the bundle is.
            string discountAmount = "85%";

            GenericOfferContainer.SetActive(isGenericOffer);
            CustomOfferContainer.SetActive(!isGenericOffer);

            Discount.text = string.Format(ScriptLocalization.Script.Discount_Off, discountAmount);

            itemsAndQuantity = new Dictionary<string, int>();
			// Duplicates collapse into a count, e.g. items [A, A, B] give A:2 and B:1.
			for (int i = 0; i < bundleData.BundleItems.Count; i++)
			{
				string itemKey = bundleData.BundleItems[i].BundleItemID;
				if (!itemsAndQuantity.ContainsKey(itemKey))
				{
					itemsAndQuantity.Add(itemKey, 1);
				}
				else
				{
					itemsAndQuantity[itemKey]++;
				}
			}
			int itemCount = 0;
			foreach (string key in itemsAndQuantity.Keys)
			{
				// Items beyond the number of name labels are not displayed; drawnObjectIcons must
				// have at least as many entries as names, since both use the same index.
				if (itemCount >= names.Count)
				{
					break;
				}
				names[itemCount].text = MatchObjectDefinition.Definitions[key].Name;
				if (itemsAndQuantity[key] > 1)
				{
					// A count of 2 turns "Name" into "Name x2".
					names[itemCount].text += " x" + itemsAndQuantity[key];
				}
				DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[key].PrefabName, drawnObjectIcons[itemCount], false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
				itemCount++;
			}
			// Gem bundles show the computed gem price beside a currency icon; other bundles hide
			// the icon and show the store's localized price.
			if (bundleConfig.PurchaseType == BundlePurchaseType.GEM)
			{
				m_drawnCurrencyIcon.gameObject.SetActive(true);
                m_drawnCurrencyIcon_Custom.gameObject.SetActive(true);

                buttonLabel.text = GetPremiumCostForTimedBundle().ToString();
                buttonLabelCustom.text = GetPremiumCostForTimedBundle().ToString();

                DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[CurrencyID.Premium], m_drawnCurrencyIcon, false);
			}
			else
			{
                m_drawnCurrencyIcon.gameObject.SetActive(false);
                m_drawnCurrencyIcon_Custom.gameObject.SetActive(false);

                buttonLabel.text = GetCurrencyDefinition().LocalizedCost;
                buttonLabelCustom.text = GetCurrencyDefinition().LocalizedCost;
            }
            
			transitioner.Show();
			
		}

		public void OnPurchase()
		{
            // When purchasing is unavailable, a stacked one-button dialog explains it and nothing
            // is charged.
            if (!Game.CanMakePurchase())
            {
                PopupManager.Show(
                    ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                        ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title,
                        ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body
                    ),
                    PopupAdditionMode.STACK
                );
                return;
            }
            
            // Gem Purchasing
            if (bundleConfig.PurchaseType == BundlePurchaseType.GEM)
			{
				PurchaseAndCreditTimedBundle(GetPremiumCostForTimedBundle());
				return;
			}
            
            // Real Money Purchasing
            Hide();
            // The modal is hidden before the store purchase starts; the outcome is left to
            // Billing.
            Billing.Instance.TryMakePurchase(GetCurrencyDefinition());
		}

		/// <summary>
		/// Looks up the pack definition and its timer by bundleId; the timer only supplies the
		/// remaining time for analytics. Affordability is checked before any charge, so a failed
		/// purchase spends nothing and closes the modal.
		/// </summary>
		private void PurchaseAndCreditTimedBundle(int cost)
		{
            PremiumCurrencyPackDefinition definition = PremiumCurrencyPackDefinition.DefinitionMap[bundleId];
            TimerData tdata = GGServices.GetTimerService().GetTimer(definition.UnityID.ToLower());

            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", definition.UnityID, tdata.RemainingTime);
                Currencies.ShowNotEnoughPremiumCurrency(false, false);
                Hide();
                return;
            }

            // Timed bundle chests are charged, marked purchased with DB value 2 under the
            // lowercased UnityID, and have their timer stopped. Every drawn treasure chest whose
            // lowercased prefab name equals SaveID is then unlocked and loses its progress bar.
            // Other packs are charged and get their items through AwardBundleContents.
            if (definition.IsTimedBundle)
			{
                Currencies.Charge(CurrencyID.Premium, cost);
                // Spend events report the current level's ID, or "World_Map" when no level is
                // loaded.
                string level = Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.Data.LevelID : "World_Map";
                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BUY_BUNDLE, level, null, -1, cost, null, null);

                ShopSaveManager.PurchasedTimedBundleChest(definition.SaveID);
                GGServices.GetDB().SetInt(definition.UnityID.ToLower(), 2, false);

                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_success", definition.UnityID, tdata.RemainingTime);
				GGServices.GetBundleService().StopBundleTimer(definition.SaveID);
				if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.TreasureChests))
				{
					foreach (DrawnObject drawnObject in DrawnObject.CategoryObjects[CategoryID.TreasureChests])
					{
						if (drawnObject.Definition.PrefabName.ToLower().Equals(definition.SaveID))
						{
							drawnObject.TryRemoveLock(true);
							drawnObject.DetachProgressBar();
						}
					}
				}
			}
			else
			{
                Currencies.Charge(CurrencyID.Premium, cost);
                AwardBundleContents();
			}
            Hide();
		}
        
        //This function gets bundle items, and adds them to player's backpack
        public void AwardBundleContents()
        {
            //Create fake loot bundle to give particle stuff back to player as if it was from a treasure chest
            LootBundle fakeTreasureChestLootBundle = new LootBundle();

            // Each unit is handled separately, so A:2 is added twice.
            foreach (KeyValuePair<string, int> items in itemsAndQuantity)
            {
                //Add items to savemanager
                for (int i = 0; i < items.Value; i++)
                {
                    if (MatchObjectDefinition.Definitions.ContainsKey(items.Key))
                    {
                        MatchObjectDefinition matchObjectDef = MatchObjectDefinition.Definitions[items.Key];

                        // Items that belong to a chain are marked just discovered and unlockable.
                        if (matchObjectDef.HasChain)
                        {
                            matchObjectDef.m_discoveryState = DiscoveryItemStateID.JustDiscoveredAndUnlockable;
                        }
                    }

                    // In a home area the items gather into one loot bundle that is opened on the
                    // spot; elsewhere each item is saved as a reward to bring home.
                    if (Game.InAHomeArea)
                    {
                        fakeTreasureChestLootBundle.AddLoot(items.Key);
                    }
                    else
                    {
                        SaveLoad.AddItemToSavedBringHomeRewards(items.Key);
                    }
                }
            }

            if (Game.InAHomeArea)
            {
                //PLAY TREASURE CHEST RELATED HOME STUFF
                DrawnObject buyImpact = DrawnObject.CreateInFreeCell("Chest_Baby_Dragons", PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, true, Vector3.zero, -0.5f, false);
                buyImpact.CustomLootBundle = fakeTreasureChestLootBundle;
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GachaHit, 1f);
                CameraManager.Instance.SetFollowTarget(buyImpact, true);
            }

			// These steps key on bundleId itself rather than on a definition's UnityID or SaveID;
			// only the DB key is lowercased.
			TimerData tdata = GGServices.GetTimerService().GetTimer(bundleId);
            ShopSaveManager.PurchasedTimedBundleChest(bundleId);
			GGServices.GetDB().SetInt(bundleId.ToLower(), 2, false);
			GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_success", bundleId, tdata.RemainingTime);
			GGServices.GetBundleService().StopBundleTimer(bundleId);
			transitioner.Hide();
		}

		private PremiumCurrencyPackDefinition GetCurrencyDefinition()
		{
			// The starter pack ID is matched exactly, with case; every other ID is lowercased for
			// the timed bundle chest lookup.
			if (bundleId.Equals("starter_pack_bundle"))
			{
				return PremiumCurrencyPackDefinition.GetStarterPackDefinition();
			}
			return PremiumCurrencyPackDefinition.GetTimedBundleChestDefinition(bundleId.ToLower());
		}

        private bool IsBabyDragonPack()
        {
            return GetCurrencyDefinition().IsBabyDragonPack2;
        }


        private void Update()
		{
            TimerData tdata = GGServices.GetTimerService().GetTimer(bundleId);
			
			// Without a timer for the bundle the text stays as it was.
			if (tdata != null)
            {
                if (isGenericOffer)
                {
                    timer.text = FormatTimeSpanWithUnits(TimeSpan.FromSeconds(tdata.RemainingTime));
                }
                else
                {
                    timerLabelCustom.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, FormatTimeSpanWithUnits(TimeSpan.FromSeconds(tdata.RemainingTime)));
                }
            }
		}

		private string FormatTimeSpanWithUnits(TimeSpan timeSpan)
		{
			// A negative span, once the timer has passed zero, shows zero seconds.
			if (timeSpan.Ticks < 0)
			{
				return string.Format(ScriptLocalization.Script.Time_Second_Unit, 0);
			}
			// Days fold into hours: 1 day 2 h 3 min 4 s shows 26 hours, 3 minutes, 4 seconds, each
			// through its localized unit template.
			if (timeSpan.Hours > 0 || timeSpan.Days > 0)
			{
				int numHours = timeSpan.Hours + (timeSpan.Days * 24);
				string text = string.Format(ScriptLocalization.Script.Time_Hour_Unit, numHours);
				return string.Format("{0} {1} {2}", text, string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes), string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds));
			}
			// Any positive span under an hour lands here, so 45 seconds shows as 0 minutes 45
			// seconds; only an exact zero reaches the seconds-only form.
			if (timeSpan.TotalMinutes > 0.0)
			{
				return string.Format("{0} {1}", string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes), string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds));
			}
			return string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
		}

		private int GetPremiumCostForTimedBundle()
		{
			// Each step of the configured state above 1 adds 100 gems: GemCost 500 with state 3
			// costs 500 + 100 × 2 = 700, while state 1 costs exactly GemCost.
			int visualState = MergeDragonsAppConfig.PREMIUM_TIMED_BUNDLE_CHESTS_STATE;
			int num = bundleConfig.GemCost + 100 * (visualState - 1);
			return num;
		}
    }

}
