/*
 * Gives the rest of the game one-line access to its services. Every method calls
 * ServiceLocator.Instance.GetService with its own type and returns the result unchanged. Nothing
 * is cached here, so each call repeats the lookup and sees whatever is registered at that moment.
 * Most getters ask for an interface, but a few ask for a concrete class.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameTimer;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The game's services, as GameLoader registered them with the ServiceLocator.
	/// </summary>
	public static class GGServices
	{
		public static IPersistencyService GetDB()
		{
			return ServiceLocator.Instance.GetService<IPersistencyService>();
		}

		/// <summary>
		/// Looked up by the concrete TimerServiceManager class rather than by an interface.
		/// </summary>
		public static TimerServiceManager GetTimerService()
		{
			return ServiceLocator.Instance.GetService<TimerServiceManager>();
		}

		public static IUserService GetUserService()
		{
			return ServiceLocator.Instance.GetService<IUserService>();
		}

		public static IVelvinexService GetVelvinexService()
		{
			return ServiceLocator.Instance.GetService<IVelvinexService>();
		}

		public static ISocialModuleFriendService GetFriendService()
		{
			return ServiceLocator.Instance.GetService<ISocialModuleFriendService>();
		}

		public static ICloudService GetCloudService()
		{
			return ServiceLocator.Instance.GetService<ICloudService>();
		}

		public static IGameBackendService GetGameBackendService()
		{
			return ServiceLocator.Instance.GetService<IGameBackendService>();
		}

		public static IFacebook GetFacebookAdapter()
		{
			return ServiceLocator.Instance.GetService<IFacebook>();
		}

		public static IZIDService GetZIDService()
		{
			return ServiceLocator.Instance.GetService<IZIDService>();
		}

		/// <summary>
		/// Like the timer getter, this asks for a concrete class rather than an interface.
		/// </summary>
		public static ABTestService GetABTestService()
		{
			return ServiceLocator.Instance.GetService<ABTestService>();
		}

		public static IAssetBundleService GetAssetBundleService()
		{
			return ServiceLocator.Instance.GetService<IAssetBundleService>();
		}

		/// <summary>
		/// A separate lookup keyed on the concrete BundleService class, distinct from the
		/// IAssetBundleService getter above.
		/// </summary>
		public static BundleService GetBundleService()
		{
			return ServiceLocator.Instance.GetService<BundleService>();
		}

		public static IGameStatsService GetGameStatsService()
		{
			return ServiceLocator.Instance.GetService<IGameStatsService>();
		}

		public static ICRMServiceForOffer GetCRMOfferService()
		{
			return ServiceLocator.Instance.GetService<ICRMServiceForOffer>();
		}
	}
}
