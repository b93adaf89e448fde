using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons.Core;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Timed bundles: each bundle's offer runs on a timer of the timer service named by its id.
	/// </summary>
	public class BundleService : IService
	{
		public const string FILE_BUNDLES = "_Data_TimedBundles";

		private readonly Dictionary<string, BundleData> offers = new Dictionary<string, BundleData>();

		/// <summary>
		/// Reads the bundle sheet; a bundle whose timer has never run is offered now, a bought or
		/// expired one is not again.
		/// </summary>
		public void Start()
		{
			foreach (ExcelRow row in new ExcelTextDatabase(FILE_BUNDLES).Rows)
			{
				var config = new BundleConfig { PurchaseType = (BundlePurchaseType)Enum.Parse(typeof(BundlePurchaseType), (string)row["Purchase Type"]), GemCost = (int)row["Gem Cost"] };
				var items = ((string)row["Items"]).Split(',').Select(i => new BundleItem(i.Trim(), BundleItemType.Item)).ToList();
				var bundle = new BundleData((string)row["ID"], null, null, BundleType.TimedBundle, config, new BundleEnableConfig(), items);
				offers[bundle.ID] = bundle;
				if (GGServices.GetTimerService().GetTimer(bundle.ID) == null)
				{
					OfferBundle(bundle, (int)row["Offer Seconds"]);
				}
			}
		}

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
