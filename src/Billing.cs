/*
 * Connects the game's premium shop to Unity IAP. A single Billing instance registers every
 * PremiumCurrencyPackDefinition as a store product, tracks setup in the shared static State, and
 * starts purchases requested by the shop UI. Unity IAP calls back into ProcessPurchase, which
 * reads the iapvpolicy setting to decide whether a reward is granted at once, only after
 * GGIAPStoreHelper verification, or at once with verification reported later. postProcessPurchase
 * then grants the reward for the pack's type, records metrics and analytics, and saves. Initialize
 * must run, and OnInitialized must fire, before TryMakePurchase can reach the store.
 */
using UnityEngine;
using System;
using BrataRen.Framework.Context;
using UnityEngine.Purchasing;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;

/// <summary>
/// Implements IStoreListener, so Unity IAP drives OnInitialized, OnInitializeFailed,
/// ProcessPurchase and OnPurchaseFailed on the instance that was passed to
/// UnityPurchasing.Initialize.
/// </summary>
public class Billing : IStoreListener
{
	// Initialization Data
	static IStoreController m_StoreController = null;
	static IExtensionProvider m_StoreExtensionProvider;
	/// <summary>
	/// Changes to Ready or Error only through the initialization callbacks. TryMakePurchase refuses
	/// while the value is Error or Uninitialized and sends any other value on to the store.
	/// </summary>
	public static BillingStateID State = BillingStateID.Uninitialized;  // We start not initialized    
	public static Billing Instance = null;
	/// <summary>
	/// Raised only after a successful initialization, once remote store data has been merged into
	/// the pack definitions. A failed initialization never raises it.
	/// </summary>
	public static event Action OnReady;

	/// <summary>
	/// Returns null until OnInitialized has stored a controller, so callers must null-check before
	/// reading products.
	/// </summary>
	public static UnityEngine.Purchasing.ProductCollection RemoteStoreProducts{
		get{ return m_StoreController == null ? null : m_StoreController.products; }
	}

	/// <summary>
	/// Ready follows State, while Initialized checks the stored controller and extensions. Both
	/// become true together inside OnInitialized.
	/// </summary>
	public static bool Ready
	{
		get{ return State == BillingStateID.Ready; }
	}
	
	public static bool Initialized
	{
		get{ return m_StoreController != null && m_StoreExtensionProvider != null; }
	}
	
	/// <summary>
	/// Creates the shared instance lazily and then starts store setup. After a successful setup,
	/// later calls return early inside InitializeInstance, so calling this again is harmless.
	/// </summary>
	public static void Initialize()
	{
		if( Instance == null )
		{
			Instance = new Billing();
		}
		Instance.InitializeInstance();
	}
    public Billing()
    {
    }


    // Step 1 of : Initialize. 
    private void InitializeInstance()
	{		
		// Once a controller and extensions are stored, the catalogue is not rebuilt and Unity IAP
		// is not initialized a second time.
		if( Initialized )
		{
			return;
		}

		// Definitions must be loaded before the loop below, because each one becomes a store
		// product.
		PremiumCurrencyPackDefinition.LoadDefinitions();

		ConfigurationBuilder builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );

		// Build up contents into builder
		foreach( PremiumCurrencyPackDefinition def in PremiumCurrencyPackDefinition.Definitions )
		{
			ProductType productType = ProductType.Consumable;
			productType = def.ProductType;
			
			// Registers the pack under its UnityID, the key later used by TryMakePurchase and
			// looked up in DefinitionMap. Each store gets its own product ID, and the Amazon store
			// reuses the Google Play ID.
			builder.AddProduct( def.UnityID, productType, new IDs() 
			        {
					    { def.AppleProductID, AppleAppStore.Name },
					    { def.GooglePlayProductID, GooglePlay.Name },
						{ def.GooglePlayProductID, AmazonApps.Name }
			        }
				);
		}

		// This call is asynchronous. Unity IAP answers later through OnInitialized or
		// OnInitializeFailed on this instance.
		UnityPurchasing.Initialize (this, builder);
	}

	// Step 2 of : Initilize The following handlers will be fired when either OnInitialized or OnInitializeFailed is complete:
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
        // Second half of setup. Both references are stored even if one is null, and only with both
        // present does State become Ready. Otherwise State becomes Error and a message is shown.
        Debug.Log( "Billing OnInitialized: PASS" );

		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		if( m_StoreController != null && m_StoreExtensionProvider != null )
		{
			State = BillingStateID.Ready;

			// So auto-format effects that rely on PackDefinitions in LanguageDB
			PremiumCurrencyPackDefinition.UpdateWithRemoteStoreData();

			if( OnReady != null )
			{
				OnReady();    // Final call off of Initialize stack sequence
			}
		}
		else
		{
			State = BillingStateID.Error;
			GuiManager.ErrorMessage ("Error while initializing Billing.");
		}
	}

	/// <summary>
	/// Sets Error so that later TryMakePurchase calls show the not-available popup. No message is
	/// shown here and OnReady is not raised.
	/// </summary>
	public void OnInitializeFailed( InitializationFailureReason error )
	{
		Debug.Log( "BILLING ERROR - OnInitializeFailed with reason:" + error );
        State = BillingStateID.Error;
	}
		
						
	//  Called from (at the time of this extremely early comment) WorldMap_ShopMainWM.cs in
	//  appropriate OnPress_* methods triggered off of buying through the store UI.
	public void TryMakePurchase( PremiumCurrencyPackDefinition premiumPack )
	{
		// Each failure path (refused state, missing or unavailable product, exception) sends one
		// fail funnel event. The pack flag that matches first picks it: premium land, premium land
		// 2, starter pack, timed bundle, CRM offer, then generic iap. Success is never reported
		// here; the outcome arrives later through ProcessPurchase or OnPurchaseFailed.
		if (State == BillingStateID.Error)
		{
			GuiManager.ErrorMessage ("Billing could not be initialized. No purchases can be made this session. Try again soon!");
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				ScriptLocalization.Script.Dialog_Purchase_Error,
				ScriptLocalization.Script.Dialog_Purcahase_NotAvailable_Body), PopupAdditionMode.STACK);

			// The placement argument is "camp" for land, starter and timed packs. For other packs
			// it depends on whether the game is on the world map.
			if (premiumPack.IsPremiumLand)
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
			else if (premiumPack.IsPremiumLand2)
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
			else if (premiumPack.IsStarterPack)
            {
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");
                // The starter-pack timer is looked up under a fixed key, while timed bundles use
                // the pack's lower-cased UnityID. RemainingTime is read without a null check, so
                // the timer must exist.
                var timeLeft = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
                GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", timeLeft);
            }
            else if (premiumPack.IsTimedBundle)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");
                TimerData t = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, t.RemainingTime);
            }
            else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
            {
                // In the Error case the pending CRM offer is reported as failed before it is
                // cleared, and a generic iap fail event is sent too. The other refusal paths only
                // clear the pending offer.
                MDCRMOffer offer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
                GGAnalyticsHelper.SendCRMOfferEvent("fail", offer);
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
                // carry out normal IAP purchase sequence as well
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game"));
			}
			else
            {
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game"));
			}

			// Checked separately from the chain above, so an alarm-bonus pack that also carries
			// another flag gets both events. The alarm event is skipped when no alarm clock
			// matches the UnityID.
			if (premiumPack.IsAlarmBonus){
				var alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
				if (alarmClock != null)
					GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
			}

			// Returns before m_StoreController is touched; that field is still null when
			// initialization failed.
			return;
		}
		else if( State == BillingStateID.Uninitialized)
		{
			// Reached when Initialize has not been called or Unity IAP has not answered yet.
			// Unlike the Error case, no GuiManager message is shown, only the popup.
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				ScriptLocalization.Script.Dialog_Purchase_Error, 
				ScriptLocalization.Script.Dialog_Purcahase_NotInitialized_Body), PopupAdditionMode.STACK);

			if (premiumPack.IsPremiumLand)
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
			else if (premiumPack.IsPremiumLand2)
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
			else if (premiumPack.IsStarterPack)
            {
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");
                var timeLeft = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
                GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", timeLeft);
            }
            else if (premiumPack.IsTimedBundle)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");
                TimerData t = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, t.RemainingTime);
            }
            else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
            {
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
            }
            else
            {
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game"));
			}

			if (premiumPack.IsAlarmBonus){
				var alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
				if (alarmClock != null)
					GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
			}
			return;
		}

		// Any other State goes on to the store. Exceptions from the lookup or from
		// InitiatePurchase are caught below and reported like a refusal.
		try
		{
			// Look up the product associated with our ID
			UnityEngine.Purchasing.Product product = m_StoreController.products.WithID( premiumPack.UnityID );
			
			// If the look up found a product for this device's store and that product is ready to be sold 
			if( product != null && product.availableToPurchase )
			{
				// Asynchronously purchase the product
				Debug.Log (string.Format("Initiating purchase of product asychronously: '{0}'", product.definition.id));
				// This only opens the store flow. No reward is granted and no success analytics
				// are sent until Unity IAP calls back.
				m_StoreController.InitiatePurchase(product);
			}
            else
            {
                // Covers both an unknown ID and a product the store reports as not available to
                // purchase. No popup is shown in this path, only fail analytics.
                Debug.Log( "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase" );
                if( premiumPack.IsPremiumLand )
                    GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
                else if (premiumPack.IsPremiumLand2)
                    GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
                else if( premiumPack.IsStarterPack)
                {
					GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");
                    var timeLeft = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
                    GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", timeLeft);
                }
                else if (premiumPack.IsTimedBundle)
                {
                    GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");
                    TimerData t = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                    GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, t.RemainingTime);
                }
                else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
                {
                    GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
                }
                else
                {
					GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game"));
				}

				if (premiumPack.IsAlarmBonus){
					var alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
					if (alarmClock != null)
						GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
				}
			}
		}
		catch( Exception e )
		{
            // The exception is logged together with the pack's UnityID so the failing product can
            // be identified.
            GuiManager.ErrorMessage(e, "TryMakePurchase() failed in Billing.cs when trying to purchase pack: " + premiumPack.UnityID + "; " + e.Message);

			if (premiumPack.IsPremiumLand)
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
			else if (premiumPack.IsPremiumLand2)
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
			else if (premiumPack.IsStarterPack)
            {
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");
                // In this path the starter-pack timer is looked up by the pack's lower-cased
                // UnityID, and the timed event is sent only if that timer exists.
                TimerData t = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                if (t != null)
                {
                    GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", t.RemainingTime);
                }
            }
            else if (premiumPack.IsTimedBundle)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");

                TimerData t = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                if (t != null)
                {
                    GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, t.RemainingTime);
                }
            }
            else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
            {
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
            }
            else
            {
				// send analytics for ('iap') type demand for premium currency
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game") );
			}

            if (premiumPack.IsAlarmBonus){
				var alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
				if (alarmClock != null)
					GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
			}
		}
	}
	
	// UnityIAP: This method is chained into all code in this class involved in handling a purchase. 
	// This TryMakePurchase and its methods are mostly from Unity's Sample C# code. 
	// ---------------------------------------------------------------------------------

	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args )
	{
		// Unity IAP calls this for each completed store transaction. Policy 0 grants at once with
		// no verification. Policy 1 grants only when the verifier calls the sync success handler,
		// and shows a failure popup otherwise. Policy 2 and any other value grant at once and also
		// run verification, whose async handlers only update metrics and revenue. For example,
		// under policy 2 the gems arrive immediately and revenue is reported only if verification
		// later succeeds.
		int iapvpolicy = (int)Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
		Debug.LogFormat(">>>>>> ProcessPurchase policy:{0}", iapvpolicy);
		switch (iapvpolicy)
		{
			case 0: {
				this.onVerifyPurchaseSuccessSync(string.Empty, args);
				break;
			}
			case 1: {
				verifyPurchase(args, onVerifyPurchaseSuccessSync, onVerifyPurchaseFailedSync);
				break;
			}
			case 2: {
				verifyPurchase(args, onVerifyPurchaseSuccessAsync, onVerifyPurchaseFailedAsync);
				this.onVerifyPurchaseSuccessSync(string.Empty, args);
				break;
			}
			default: {
				verifyPurchase(args, onVerifyPurchaseSuccessAsync, onVerifyPurchaseFailedAsync);
				this.onVerifyPurchaseSuccessSync(string.Empty, args);
				break;
			}
		}
		// Complete is returned in every branch, whatever the verification outcome. Unity IAP
		// therefore treats the transaction as finished and does not deliver it again.
		return PurchaseProcessingResult.Complete;
	}
	
	public void onVerifyPurchaseSuccessSync(string i_reason, PurchaseEventArgs i_args)
	{
		Debug.Log(">>>>>> onVerifyPurchaseSuccessSync");
		// Grants the reward first. The revenue event below is sent only for policies 0 and 1,
		// because under other policies onVerifyPurchaseSuccessAsync sends it, so a purchase gets
		// at most one revenue event.
		postProcessPurchase( i_args );
		string productId = i_args.purchasedProduct.definition.id;
		// Direct indexing requires the purchased product ID to be present in DefinitionMap.
		PremiumCurrencyPackDefinition premiumDef = PremiumCurrencyPackDefinition.DefinitionMap[productId];

		int iapvpolicy = (int)Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
		if (iapvpolicy == 0
					|| iapvpolicy == 1) {
			GGAnalyticsHelper.SendRevenueEvent(premiumDef, i_args.purchasedProduct);
		}
	}

	public void onVerifyPurchaseFailedSync(string i_reason, PurchaseEventArgs i_args)
	{
		// Used only under policy 1, where nothing has been granted yet. It marks the player as
		// having failed verification and shows the unavailable popup through OnPurchaseFailed.
		InnerMetrics.HasEverFailedIapVerification = true;
		OnPurchaseFailed(i_args.purchasedProduct, PurchaseFailureReason.ProductUnavailable);
	}

	public void onVerifyPurchaseSuccessAsync(string i_reason, PurchaseEventArgs i_args)
	{
		// Used under policy 2 and above, after the reward has already been granted. It adds to the
		// verified spend and saves metrics.
		string productId = i_args.purchasedProduct.definition.id;
		PremiumCurrencyPackDefinition premiumDef = PremiumCurrencyPackDefinition.DefinitionMap[productId];

		int iapvpolicy = (int)Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
		if (iapvpolicy != 0
				&& iapvpolicy != 1) {
			GGAnalyticsHelper.SendRevenueEvent(premiumDef, i_args.purchasedProduct);
		}
		// Cost is converted to cents. Convert.ToInt32 rounds to the nearest integer, so a Cost of
		// 4.99, whose float product may come out just under 499, still adds 499.
		InnerMetrics.DollarsSpentVerified += Convert.ToInt32(premiumDef.Cost * 100.00f);
		GGSaveLoad.SaveMetrics(InnerMetrics.GetSaveDataObject());
	}

	public void onVerifyPurchaseFailedAsync(string i_reason, PurchaseEventArgs i_args)
	{
		// Only records the failure. The reward granted earlier in ProcessPurchase is not taken
		// back.
		InnerMetrics.HasEverFailedIapVerification = true; 
	}


	// The logical code below must be called only once per purchase.
	// Here we do iap logic as well as analytics and regular analytics at the end.
	private void postProcessPurchase(PurchaseEventArgs args)
	{
		// Grants exactly one reward kind, chosen by the first matching flag in this order:
		// subscription, premium land 1, 2 and 3, starter pack, baby dragon pack 2, timed bundle,
		// alarm bonus, event offer, CRM offer, CRM premium-land offer, and otherwise plain gems.
		// It then updates purchase counters, tracking and sound, and saves essentials. An unknown
		// product ID stops it before any grant or counter change.
		string productId = args.purchasedProduct.definition.id;
		Debug.LogFormat(">>>>>> postProcessPurchase args: definitionId: {0}", productId);
		if( !PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey( productId ) )
		{
			GuiManager.ErrorMessage( "THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + productId );
			return;
		}

		PremiumCurrencyPackDefinition premiumDef = PremiumCurrencyPackDefinition.DefinitionMap[productId];

		// This shop record is made before the type branches and apart from them. Timed bundles are
		// recorded as a chest purchase, and every pack that is not premium land or a starter pack
		// counts as a hard-coin purchase, including subscriptions and offers.
		if (premiumDef.IsTimedBundle)
		{
			ShopSaveManager.PurchasedTimedBundleChest(premiumDef.SaveID);
		}
		else if (!premiumDef.IsPremiumLand
			&& !premiumDef.IsPremiumLand2
			&& !premiumDef.IsPremiumLand3
			&& !premiumDef.IsStarterPack)
		{
			ShopSaveManager.HardCoinPurchaseMade(premiumDef);
		}

		if( premiumDef.IsSubscription )
		{
			// Subscriptions start a daily pass and also drop the pack's bundle items, but no gems
			// are credited.
			DailyPass.NewDailyPassPurchased(premiumDef);
			DropBonusItemsFromGemPack( premiumDef );
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumDef, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game"), args.purchasedProduct?.transactionID);
		}
		else if (premiumDef.IsPremiumLand) 
		{
			ShopSaveManager.DidPurchasePremiumLand = true;
			// The premium-land goal is force-completed if it exists, and the in-level UI is
			// notified only while it is loaded. The flag on ShopSaveManager is set either way.
			Goal premGoal = GoalManager.GetPremiumLandGoal();
			if( premGoal != null)
			{
				premGoal.ForceComplete();
			}
			if (Singleton<InLevel_UIEventHandler>.Exists)
		        Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase();
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "success", premiumDef, "camp", args.purchasedProduct?.transactionID);		
		}
		else if (premiumDef.IsPremiumLand2)
		{
			ShopSaveManager.DidPurchasePremiumLand2 = true;
			Goal premGoal = GoalManager.GetPremiumLandGoal2();
			if( premGoal != null)
			{
				premGoal.ForceComplete();
			}

			if (Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2();
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "success", premiumDef, "camp", args.purchasedProduct?.transactionID);	
		}
		else if (premiumDef.IsPremiumLand3)
		{
			ShopSaveManager.DidPurchasePremiumLand3 = true;
			Goal premGoal = GoalManager.GetPremiumLandGoal3();
			if( premGoal != null)
			{
				premGoal.ForceComplete();
			}

			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3();
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "success", premiumDef, "camp", args.purchasedProduct?.transactionID);	
		}
		else if (premiumDef.IsStarterPack) 
		{
			ShopSaveManager.DidPurchaseStarterPack = true;
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "success", premiumDef, "camp", args.purchasedProduct?.transactionID);
			// RemainingTime is read before StopBundleTimer, so the event reports the time that was
			// left at purchase.
			double timeLeft = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
			GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_success", "starter_pack", timeLeft);
			GGServices.GetBundleService().StopBundleTimer("starter_pack_bundle");
			// Unlocks and detaches the progress bar of every placed starter-bundle object. Skipped
			// when that category has no entry in CategoryObjects.
			if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.StarterBundle_1))
			{
				foreach(DrawnObject d in DrawnObject.CategoryObjects[CategoryID.StarterBundle_1])
				{
					d.TryRemoveLock ();
					d.DetachProgressBar ();
				}
			}
		}
		else if( premiumDef.IsBabyDragonPack2 )
		{
            // Contents are awarded once for each UI handler that exists, with placement "camp" or
            // "map". If neither handler exists, nothing is awarded here.
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumDef, "camp", args.purchasedProduct?.transactionID);
            }
            if (Singleton<WorldMap_UIEventHandler>.Exists)
            {
                Singleton<WorldMap_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumDef, "map", args.purchasedProduct?.transactionID);
            }
		}
        else if (premiumDef.IsTimedBundle)
        {
            // The timer must exist, because RemainingTime is read without a null check. It is read
            // before StopBundleTimer stops it.
            TimerData t = GGServices.GetTimerService().GetTimer(premiumDef.UnityID.ToLower());
            GGServices.GetDB().SetInt(premiumDef.UnityID.ToLower(), 2, false);
            GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_success", premiumDef.UnityID, t.RemainingTime);
            GGServices.GetBundleService().StopBundleTimer(premiumDef.SaveID);

            if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.TreasureChests))
            {
                foreach (DrawnObject d in DrawnObject.CategoryObjects[CategoryID.TreasureChests])
                {
                    // PrefabName is lower-cased but SaveID is not, so a chest can match only if
                    // its SaveID is already lower case.
                    if (d.Definition.PrefabName.ToLower().Equals(premiumDef.SaveID))
                    {
                        d.TryRemoveLock();
                        d.DetachProgressBar();
                    }
                }
            }
        }
        else if (premiumDef.IsAlarmBonus)
        {
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumDef, "camp", args.purchasedProduct?.transactionID);
			GGAlarmClockManager.OnPurchaseAlarm(premiumDef.UnityID);
		}
        else if (premiumDef.IsEventOffer)
        {
            // Placement is "camp" in a home area and "event" otherwise. The event offer is
            // resolved against the current event.
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("event_offer", "success", premiumDef, (Game.InAHomeArea ? "camp" : "event"), args.purchasedProduct?.transactionID);
            GGTimedEventOfferManager.OnPurchaseEventOffer(GGEventManager.GetCurrentEvent());
        }
        else if (premiumDef.IsCRMOffer)
        {
            // The offer comes from the pending slot that was set when the purchase started. If
            // that slot is empty, no offer is granted, but the slot is still reset below.
            MDCRMOffer offer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
            if(offer != null)
            {
                CRMOfferManager.Instance.OnPurchaseCRMOffer(offer);
                GGAnalyticsHelper.SendCRMOfferEvent("success", offer, args.purchasedProduct?.transactionID);
                GGServices.GetCRMOfferService().ExpireOffer(offer.Id);

                // this should take care of harvesting other offer(s) if any, and so forth
                GGServices.GetCRMOfferService().OnOfferPurchased(offer.Id);
            }
            GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
        }
        else if (premiumDef.IsCRMPremiumLandOffer)
        {
            // Unlike the CRM offer branch, the land is granted by UnityID whether or not a pending
            // offer is present.
            CRMOfferManager.Instance.OnPurchasePremiumLandOffer(premiumDef.UnityID);

            MDCRMOffer offer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
            if (offer != null)
            {
                GGAnalyticsHelper.SendCRMOfferEvent("success", offer, args.purchasedProduct?.transactionID);
                GGServices.GetCRMOfferService().ExpireOffer(offer.Id);

                // this should take care of harvesting other offer(s) if any, and so forth
                GGServices.GetCRMOfferService().OnOfferPurchased(offer.Id);
            }
            GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
        }
        else
        {
			// Plain gem packs credit NumberOfGems as IAP earnings and save player data
			// immediately, before the popup and bonus items.
			Currencies.Credit(CurrencyID.Premium, premiumDef.NumberOfGems, EnumEconEarnType.IAP, null/*caller*/, premiumDef, args.purchasedProduct);
			GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumDef, ((Game.GameState == GameStateID.WorldMap ) ? "map" : "in_game" ), args.purchasedProduct?.transactionID);
			
			InnerMetrics.GemsPurchased += premiumDef.NumberOfGems;
			
			// Prepare and show popup
			PopupManager.Show( new BoughtGemsPopupDefinition( premiumDef ), PopupAdditionMode.STACK );
					
			DropBonusItemsFromGemPack( premiumDef );
		}

		// Incremented after the grant for every pack type, so Track.PurchaseGems receives a count
		// that includes this purchase. A player's third purchase reports 3.
		InnerMetrics.NumPurchasesMade++;
		Debug.Log(">>>>>> changing MostRecentSpend");
		InnerMetrics.MostRecentSpend = TimeStamp.Current;
		
		AdjustEvents.OnPurchase();
		// NumberOfGems is passed for every pack type, not only for gem packs.
		Track.PurchaseGems( premiumDef, InnerMetrics.NumPurchasesMade, premiumDef.NumberOfGems );
		if( Singleton<AudioManager>.Exists )
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_PremiumPurchased, 1.0f );
		// Saved last, so the counters and timestamp above are included.
		GGSaveLoad.SaveEssentials();
	}
	
	private void DropBonusItemsFromGemPack( PremiumCurrencyPackDefinition def )
	{
		// Bonus items drop only when the second premium shop state is 1 and the pack has at least
		// one bundle item.
		if( MergeDragonsAppConfig.PREMIUM_SHOP_2_STATE == 1
			&& def.BundleItems != null
			&& def.BundleItems.Count > 0 )
		{
			// In a home level the items spawn on the board. Elsewhere, including when no level is
			// loaded, they are saved as bring-home rewards.
			if( Game.Instance.CurrentLevel != null
				&& Game.Instance.CurrentLevel.IsHomeLevel() )
			{
				// Drop directly in home area
				Vector3 buyPoint = GuiManager.GetScreenCenterInScreenSpace();
				Vector3 buyPointWordSpace = CameraManager.Camera.ScreenToWorldPoint( buyPoint );
				
				DrawnObject itemD = null;
				// Each entry spawns Amount separate objects, all aimed at the screen centre in
				// world space. For example, entries A×2 and B×1 create A, A, B, and the camera
				// then follows B.
				for( int i = 0; i < def.BundleItems.Count; i++ )
				{
					for( int j = 0; j < def.BundleItems[i].Amount; j++ )
					{
						itemD = DrawnObject.CreateInFreeCell( def.BundleItems[i].BundleItemID, PrefabDB.GetPrefab( "ParticleRoot_ShopBuyImpact" ), true, true, true, buyPointWordSpace );
						FloatingText.CreateInfoText( "+" + itemD.Definition.Name + "!", InfoTextColorID.Green, itemD, TextAppearLocationID.Right );
					}
				}
				CameraManager.Instance.SetFollowTarget( itemD, true );  // smoothly pan to the new item (as last spawned)
			    CameraManager.Instance.SetCameraCenterOffset( 0, 0, 0, 0 );
			}
			else
			{
				// Drop in bring home rewards area
				for( int i = 0; i < def.BundleItems.Count; i++ )
				{
					for( int j = 0; j < def.BundleItems[i].Amount; j++ )
					{
						// One saved reward is added per unit, so an Amount of 3 adds the same ID
						// three times.
						SaveLoad.AddItemToSavedBringHomeRewards( def.BundleItems[i].BundleItemID );
					}
				}
			}
		}
	}

    private bool verifyPurchase(PurchaseEventArgs i_args,
	        Action<string, PurchaseEventArgs> i_onSuccess,
	        Action<string, PurchaseEventArgs> i_onFail)
    {
		// Passes both handlers through. GGIAPStoreHelper decides which one runs and when.
		return GGIAPStoreHelper.VerifyPurchase(i_args, i_onSuccess, i_onFail);
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
		// Called by Unity IAP when a purchase fails, and by onVerifyPurchaseFailedSync with
		// ProductUnavailable. For known packs it sends the alarm fail event or clears the pending
		// CRM offer. It then shows a popup that matches the reason.
		if( PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey( product.definition.id ) )
        {
            var premiumDef = PremiumCurrencyPackDefinition.DefinitionMap[product.definition.id];
            if (premiumDef.IsAlarmBonus){
                var alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumDef.UnityID);
                if (alarmClock != null)
                    GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
            }
            else if (premiumDef.IsCRMOffer || premiumDef.IsCRMPremiumLandOffer)
            {
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
            }
        }

		// The same Okay label is used for every popup below.
		string t_BtnOkayText = ScriptLocalization.Script.Button_Okay;

		if( failureReason == PurchaseFailureReason.ExistingPurchasePending )
		{
			PopupManager.Show( 
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title,
					ScriptLocalization.Script.Dialog_Purcahse_StillPending_Body, t_BtnOkayText ), PopupAdditionMode.STACK );
		}
		else if( failureReason == PurchaseFailureReason.PaymentDeclined )
		{
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Dialog_Purcahase_Declined_Title,
					ScriptLocalization.Script.Dialog_Purcahse_Declined_Body, t_BtnOkayText ), PopupAdditionMode.STACK );
		}
		else if (failureReason == PurchaseFailureReason.ProductUnavailable)
		{
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Dialog_Purcahase_Unavailable_Title,
					ScriptLocalization.Script.Dialog_Purcahse_Unavailable_Body, t_BtnOkayText ), PopupAdditionMode.STACK );
		}
		else if( failureReason == PurchaseFailureReason.PurchasingUnavailable )
		{
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title,
					ScriptLocalization.Script.Dialog_Purcahse_BillingNotReady_Body, t_BtnOkayText ), PopupAdditionMode.STACK );
		}
		else if( failureReason == PurchaseFailureReason.UserCancelled )
		{
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Dialog_Purcahase_Cancelled_Title,
					ScriptLocalization.Script.Dialog_Purcahse_UserCancelled_Body, t_BtnOkayText ), PopupAdditionMode.STACK );
		}
		else if( failureReason == PurchaseFailureReason.DuplicateTransaction
				&& Application.platform == RuntimePlatform.Android )
		{
			// On Android a duplicate transaction means the item was already bought, so one-time
			// unlocks are granted again instead of showing a popup. On other platforms this reason
			// falls through to the unknown-error popup.
			AttemptToRestorePurchase( product );
		}
		else {
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title,
					ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, t_BtnOkayText ), PopupAdditionMode.STACK );
		}

		// Logged and tracked for every reason, including the duplicate-transaction restore.
		GuiManager.ErrorMessage(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason) );
		Track.PurchaseGems_Failed( failureReason.ToString() );
	}
	
	private void AttemptToRestorePurchase( UnityEngine.Purchasing.Product product )
	{
		// Duplicate transaction on Android. Restore what was already bought
		if( Application.platform == RuntimePlatform.Android )
		{
			string productId = product.definition.id;  // I didn't add 'storeSpecificId' to PremiumCurrencyPackDefinition
			// An unknown ID stops here with an error message and grants nothing.
			if( !PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey( productId ) )
			{
				GuiManager.ErrorMessage( "THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + productId );
				return;
			}
			
			PremiumCurrencyPackDefinition premiumDef = PremiumCurrencyPackDefinition.DefinitionMap[productId];
			
			// Only premium land 1 to 3 and the CRM premium-land offer are restored. Any other pack
			// gets the unknown-error popup instead of a second credit. Restores skip the counters,
			// tracking and save done at the end of postProcessPurchase.
			if (premiumDef.IsPremiumLand)
			{
				ShopSaveManager.DidPurchasePremiumLand = true;
				Goal premGoal = GoalManager.GetPremiumLandGoal();
				if (premGoal != null)
				{
					premGoal.ForceComplete();
				}
				if (Singleton<InLevel_UIEventHandler>.Exists)
					Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "restore", premiumDef, "camp", product?.transactionID);		
			}
			else if (premiumDef.IsPremiumLand2)
			{
				ShopSaveManager.DidPurchasePremiumLand2 = true;
				Goal premGoal = GoalManager.GetPremiumLandGoal2();
				if (premGoal != null)
				{
					premGoal.ForceComplete();
				}

				if (Singleton<InLevel_UIEventHandler>.Exists)
					Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "restore", premiumDef, "camp", product?.transactionID);	
			}
			else if (premiumDef.IsPremiumLand3)
			{
				ShopSaveManager.DidPurchasePremiumLand3 = true;
				Goal premGoal = GoalManager.GetPremiumLandGoal3();
				if (premGoal != null)
				{
					premGoal.ForceComplete();
				}

				if(Singleton<InLevel_UIEventHandler>.Exists)
					Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "restore", premiumDef, "camp", product?.transactionID);	
			}
            else if (premiumDef.IsCRMPremiumLandOffer)
            {
                CRMOfferManager.Instance.OnPurchasePremiumLandOffer(premiumDef.UnityID);
                // Sent with the "restore" action, so the event is kept apart from first-time
                // purchases.
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("crm_premium_land_bundle", "restore", premiumDef, (Game.GameState == GameStateID.WorldMap ? "map" : "in_game"), product?.transactionID);
            }
            else
            {
				PopupManager.Show( 
	                ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, 
					ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK );
			}
		}
	}
	
	
	public void RestorePurchases(Action<bool> completion){
		// Requires a stored controller and extensions. Otherwise it logs an error and returns
		// without calling completion.
		if(!Initialized)
		{
			GuiManager.ErrorMessage("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// Fetch the currently subscribed products
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.OSXPlayer) 
		{
			Debug.Log("RestorePurchases started ...");
			
			// On iOS call Restore rather than fetching purchases; a login screen will be displayed
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();
						
			// Restored transactions are delivered through ProcessPurchase. This callback only
			// reports whether the restore request succeeded, and completion may be null.
			apple.RestoreTransactions ((result) => 
			{	
				Debug.Log ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				if(completion != null)
					completion(result);
			});
		} 
		else 
		{
			Debug.Log("RestorePurchases not supported on this platform. Current = " + Application.platform );
		}
	}
	
	
	private void SendPurchaseInfoToChartboost(PurchaseEventArgs args, PremiumCurrencyPackDefinition def)
	{
		if(args == null || def == null)
			return;

		if(Track.Disabled)
		{
			return;	
		}
		
		string currencyPackName = string.Empty;
		
		if(args.purchasedProduct?.transactionID != null)
			currencyPackName = args.purchasedProduct?.transactionID;
	}
}
