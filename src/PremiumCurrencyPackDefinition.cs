using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Purchasing;

/// <summary>
/// One thing sold in the store, as the pack sheet (_Data_PremiumCurrencyPacks) lists it: its store
/// ids, price, gems and the items that come with it. The definitions are held by Unity IAP id.
/// </summary>
public class PremiumCurrencyPackDefinition
{
	public const string FILE_PACKS = "_Data_PremiumCurrencyPacks";

	public static List<PremiumCurrencyPackDefinition> Definitions = new List<PremiumCurrencyPackDefinition>();
	public static Dictionary<string, PremiumCurrencyPackDefinition> DefinitionMap = new Dictionary<string, PremiumCurrencyPackDefinition>();

	/// <summary>
	/// An item that the pack drops, and how many of it.
	/// </summary>
	public class BundleItem
	{
		public string BundleItemID;
		public int Amount;
	}

	public string UnityID;
	public string AppleProductID;
	public string GooglePlayProductID;
	public ProductType ProductType;
	/// <summary>
	/// What the pack is: Gems, PremiumLand, PremiumLand2, PremiumLand3, StarterPack, TimedBundle,
	/// CRMOffer, CRMPremiumLandOffer, AlarmBonus, BabyDragonPack2, EventOffer, DailyPass.
	/// </summary>
	public string PackType;
	public float Cost;
	public int NumberOfGems;
	public string SaveID;
	public List<BundleItem> BundleItems = new List<BundleItem>();
	/// <summary>
	/// The price as shown; the store's own price string replaces it once billing is ready.
	/// </summary>
	public string LocalizedCost;

	public bool IsPremiumLand { get { return PackType == "PremiumLand"; } }
	public bool IsPremiumLand2 { get { return PackType == "PremiumLand2"; } }
	public bool IsPremiumLand3 { get { return PackType == "PremiumLand3"; } }
	public bool IsStarterPack { get { return PackType == "StarterPack"; } }
	public bool IsTimedBundle { get { return PackType == "TimedBundle"; } }
	public bool IsCRMOffer { get { return PackType == "CRMOffer"; } }
	public bool IsCRMPremiumLandOffer { get { return PackType == "CRMPremiumLandOffer"; } }
	public bool IsAlarmBonus { get { return PackType == "AlarmBonus"; } }
	public bool IsBabyDragonPack2 { get { return PackType == "BabyDragonPack2"; } }
	public bool IsEventOffer { get { return PackType == "EventOffer"; } }
	public bool IsSubscription { get { return ProductType == ProductType.Subscription; } }

	/// <summary>
	/// Reads the pack sheet. "Bundle Items" lists prefab:amount pairs separated by commas.
	/// </summary>
	public static void LoadDefinitions()
	{
		Definitions = new List<PremiumCurrencyPackDefinition>();
		DefinitionMap = new Dictionary<string, PremiumCurrencyPackDefinition>();
		foreach (ExcelRow row in new ExcelTextDatabase(FILE_PACKS).Rows)
		{
			var def = new PremiumCurrencyPackDefinition();
			def.UnityID = (string)row["Unity ID"];
			def.AppleProductID = (string)row["Apple Product ID"];
			def.GooglePlayProductID = (string)row["Google Play Product ID"];
			def.ProductType = (ProductType)System.Enum.Parse(typeof(ProductType), (string)row["Product Type"]);
			def.PackType = (string)row["Pack Type"];
			def.Cost = (float)row["Cost"];
			def.NumberOfGems = (int)row["Gems"];
			def.SaveID = (string)row["Save ID"];
			def.LocalizedCost = def.Cost.ToString("$0.00", CultureInfo.InvariantCulture);
			if (row["Bundle Items"].HasValue)
			{
				foreach (string item in ((string)row["Bundle Items"]).Split(','))
				{
					string[] parts = item.Split(':');
					def.BundleItems.Add(new BundleItem { BundleItemID = parts[0].Trim(), Amount = int.Parse(parts[1], CultureInfo.InvariantCulture) });
				}
			}
			Definitions.Add(def);
			DefinitionMap[def.UnityID] = def;
		}
	}

	public static PremiumCurrencyPackDefinition GetStarterPackDefinition()
	{
		return Definitions.Find(def => def.IsStarterPack);
	}

	/// <summary>
	/// The pack of a timed bundle by its lowercase Unity IAP id; null for an unknown id.
	/// </summary>
	public static PremiumCurrencyPackDefinition GetTimedBundleChestDefinition(string i_bundleId)
	{
		return Definitions.Find(def => def.UnityID.ToLower() == i_bundleId);
	}

	/// <summary>
	/// The CRM offer pack (bundle or premium land) with this Unity ID, or null if there is none.
	/// </summary>
	public static PremiumCurrencyPackDefinition GetCRMOffer(string i_bundleId)
	{
		PremiumCurrencyPackDefinition def;
		if (i_bundleId != null && DefinitionMap.TryGetValue(i_bundleId, out def) && (def.IsCRMOffer || def.IsCRMPremiumLandOffer))
		{
			return def;
		}
		return null;
	}

	/// <summary>
	/// Takes the store's price strings for the packs that the store knows.
	/// </summary>
	public static void UpdateWithRemoteStoreData()
	{
		ProductCollection products = Billing.RemoteStoreProducts;
		if (products == null)
		{
			return;
		}
		foreach (PremiumCurrencyPackDefinition def in Definitions)
		{
			Product product = products.WithID(def.UnityID);
			if (product != null && !string.IsNullOrEmpty(product.metadata.localizedPriceString))
			{
				def.LocalizedCost = product.metadata.localizedPriceString;
			}
		}
	}
}
