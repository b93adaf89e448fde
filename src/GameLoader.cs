/*
 * Brings the game up from its first frame. Awake registers every service with the service locator,
 * starts them all in one call, reports the user id and app version, then loads the game data,
 * store, HUDs and the Game component before loading the home camp and checking for a live event.
 * Update ticks the timer service, and quitting shuts the locator down. The order inside Awake
 * matters: messages go through log, which needs the startup logging service, so nothing is logged
 * before that service is registered.
 */
using System;
using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameTimer;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

/// <summary>
/// The game's start: the first object in the scene. It creates the services, starts them, shows
/// the start-up diagnostics and keeps the services ticking.
/// </summary>
public class GameLoader : MonoBehaviour
{
	public static GameLoader Instance { get; private set; }

	/// <summary>
	/// The screen's long side over its short side, with 0.05 either way allowed: 1920x1080 gives
	/// 1.778, which matches 16:9, and 2048x1536 gives 1.333, which matches 4:3.
	/// </summary>
	public static bool UseAspect16x9 { get { return Math.Abs(aspect() - 16f / 9f) < 0.05f; } }
	public static bool UseAspect4x3 { get { return Math.Abs(aspect() - 4f / 3f) < 0.05f; } }

	public GGStartupLoggingUI GGStartupLoggingUI;

	/// <summary>
	/// Null until Awake registers the startup logging service; log must not run before then.
	/// </summary>
	private IStartupLogging startupLogging;

	private static float aspect()
	{
		// Max over min keeps the ratio at least 1 whether the screen is held upright or sideways;
		// the float cast stops integer division from rounding it down.
		return (float)Math.Max(Screen.width, Screen.height) / Math.Min(Screen.width, Screen.height);
	}

	void Awake()
	{
		Instance = this;
		GGStartupLoggingUI = createStartupLoggingUI();

		ServiceLocator locator = ServiceLocator.Instance;
		locator.Register(new PersistencyService(), typeof(IPersistencyService));
		locator.Register(new UserService(), typeof(IUserService));
		locator.Register(new AnalyticsService(), typeof(IAnalyticsService));
		locator.Register(new TimerServiceManager());
		locator.Register(new VelvinexService(), typeof(IVelvinexService));
		locator.Register(new ZIDService(), typeof(IZIDService));
		locator.Register(new ABTestService());
		locator.Register(new BundleService());
		locator.Register(new FacebookAdapter(), typeof(IFacebook));
		locator.Register(new GameBackendService(), typeof(IGameBackendService));
		var nakamaSession = new GGNakamaSessionApi(GGNakamaSessionApi.ServerProfile.FromContext());
		locator.Register(new GGNakamaFriendService(nakamaSession), typeof(ISocialModuleFriendService));
		locator.Register(new GGNakamaCloudService(nakamaSession), typeof(ICloudService));
		locator.Register(new AssetBundleService(), typeof(IAssetBundleService));
		locator.Register(new GameStatsService(), typeof(IGameStatsService));
		// Puts the CRM context in place before the CRM service is registered and before the
		// services are started.
		putCRMContext();
		locator.Register(new BrataRenCRMService(), typeof(ICRMService));
		// Register hands back the service it was given, so the segmentation service can be kept
		// here for the fetch at the end of Awake.
		ICRMUserSegmentationService segmentation = locator.Register(new CRMUserSegmentationService(), typeof(ICRMUserSegmentationService));
		locator.Register(WellezoCRMServiceForOffer.Instance, typeof(ICRMServiceForOffer));
		startupLogging = locator.Register(new GGStartupLogging(), typeof(IStartupLogging));
		// Runs only after every registration above; the user id below is read from the started
		// user service.
		locator.StartServices();

		string userId = GGServices.GetUserService().GetUserID();
		startupLogging.DisplayUserId(userId);
		startupLogging.DisplayAppVersion(GGApp.AppVersion);
		Debug.Log("User id: " + userId);
		Debug.Log("App version: " + GGApp.AppVersion);
		log("Services started: persistency, user, analytics, timers, moderation, player id, A/B tests, bundles, asset bundles, game stats, game backend, Facebook, friends, cloud, startup logging");

		LanguageManager.Init();
		GameData.Load();
		InnerMetrics.Init(GGSaveLoad.LoadMetrics());
		Billing.Initialize();
		GGEggBankItemDropManager.Init();
		log("Store: " + Billing.State + ", " + PremiumCurrencyPackDefinition.Definitions.Count + " packs");
		Instantiate(Resources.Load<GameObject>("HUD")).name = "HUD";
		Instantiate(Resources.Load<GameObject>("WorldMapHUD")).name = "WorldMapHUD";
		// Adding Game here runs its Awake, which sets Game.Instance; the cloud save is then
		// started before the home camp is loaded.
		Game game = gameObject.AddComponent<Game>();
		startCloudSave(game.CloudSaveManager);
		game.LoadHomeCamp();
		log("Home camp: " + DrawnObject.GuidMap.Count + " objects, dragon power " + DrawnObject.TotalDragonPower);

		GGEventManager.Init();
		if (GGEventManager.ShouldTryLoadEvent())
		{
			GGEventManager.LoadEvent();
		}

		// On success the hype modal shows the fetched segments; on failure only a log line is
		// written.
		segmentation.FetchUserSegments(() => InLevel_UIEventHandler.Instance.ModalHype.Show(segmentation.GetUserSegments()), () => log("User segments couldn't be fetched"));
		CRMOfferManager.Instance.UpdateLoginCounter();
	}

	/// <summary>
	/// The CRM context: the impl that completes each product's promo codes, and the gift impl.
	/// </summary>
	private static void putCRMContext()
	{
		// The redeem-code impls are keyed by product type, so ToDictionary throws if two of them
		// report the same product type.
		ContextBuilder.Create().BeginContext(CRMServiceConsts.CTX_CRM_SERVICE)
			.PutData(CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_CODE_IMPL, new ICRMServiceRedeemCodeImpl[]
			{
				new CRMServiceCurrencyGemRedeemCodeImpl(), new CRMServiceCurrencyGemReturnCodeImpl(),
				new CRMServiceCurrencyEmblemRedeemCodeImpl(), new CRMServiceCurrencyEmblemReturnCodeImpl(),
				new CRMServiceCurrencyStoneRedeemCodeImpl(), new CRMServiceCurrencyStoneReturnCodeImpl(),
			}.ToDictionary(i_impl => i_impl.GetProductType()), true)
			.PutData(CRMServiceConsts.CTX_CRM_SVC_KEY_REDEEM_GIFT_IMPL, new CRMServiceRedeemGiftImpl(), true);
	}

	void Update()
	{
		GGServices.GetTimerService().Update();
	}

	void OnApplicationQuit()
	{
		// Prefs are written to disk after the services have shut down, and the static instance is
		// cleared last.
		ServiceLocator.Shutdown();
		PlayerPrefs.Save();
		Instance = null;
	}

	/// <summary>
	/// Signs in to the backend for the cloud save, then uploads what is pending, and starts the sync
	/// manager against the save server, syncing while the cloud save is on.
	/// </summary>
	private void startCloudSave(GGCloudSaveManager i_cloudSave)
	{
		// The callback logs whether the cloud save is on and then uploads any pending save.
		i_cloudSave.Initialize(() =>
		{
			log("Cloud save: " + (i_cloudSave.isActive ? "on" : "off"));
			GGSaveLoad.CloudSavePending();
		});
		// Uses isActive as it stands when Initialize returns.
		GGSyncManager.SetEnabled(i_cloudSave.isActive);
		// The backend URL is read from the context; it comes out null when the value stored there
		// is not a string.
		string url = BrataRen.Framework.Context.Context.GetInstance().GetData(GameBackendService.CONTEXT, GameBackendService.KEY__URL) as string;
		GGSyncManager.CreateInstance(new GGHttpSyncManager(url, this), this);
	}

	private void log(string i_message)
	{
		Debug.Log(i_message);
		startupLogging.Log(i_message);
	}

	/// <summary>
	/// The loader screen's three labels, set up before the screen wakes as the scene would.
	/// </summary>
	private GGStartupLoggingUI createStartupLoggingUI()
	{
		var screen = new GameObject("GGStartupLoggingUI");
		// With the object inactive, the screen component's Awake is held back until the three
		// labels are assigned and the object is turned on again.
		screen.SetActive(false);
		screen.transform.SetParent(transform);
		var ui = screen.AddComponent<GGStartupLoggingUI>();
		ui.UserIdLabel = createLabel(screen, "UserIdLabel");
		ui.VersionLabel = createLabel(screen, "VersionLabel");
		ui.LogLabel = createLabel(screen, "LogLabel");
		screen.SetActive(true);
		return ui;
	}

	private static UILabel createLabel(GameObject i_parent, string i_name)
	{
		var label = new GameObject(i_name);
		label.transform.SetParent(i_parent.transform);
		return label.AddComponent<UILabel>();
	}
}
