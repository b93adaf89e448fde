using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Timed bundles: each bundle's offer runs on a timer of the timer service named by its id.
	/// </summary>
	public class BundleService : IService
	{
		private readonly Dictionary<string, BundleData> offers = new Dictionary<string, BundleData>();

		/// <summary>
		/// Offers the bundle for that many seconds: its timer starts.
		/// </summary>
		public void OfferBundle(BundleData i_bundle, double i_seconds)
		{
			offers[i_bundle.ID] = i_bundle;
			GGServices.GetTimerService().AddTimer(new TimerData(i_bundle.ID, GGServices.GetTimerService().UtcNow(), i_seconds));
		}

		/// <summary>
		/// The bundle on offer whose timer still runs; null when there is none.
		/// </summary>
		public BundleData GetOfferedBundle()
		{
			return offers.Values.FirstOrDefault(b => GGServices.GetTimerService().GetTimer(b.ID)?.Status == EnumTimerStatus.STARTED);
		}

		/// <summary>
		/// Stops the bundle's timer, once the bundle is bought.
		/// </summary>
		public void StopBundleTimer(string i_bundleId)
		{
			GGServices.GetTimerService().StopTimer(i_bundleId);
		}
	}
}
