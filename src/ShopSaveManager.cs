/*
 * Keeps the shop purchase record as one JSON document in the DB. Each getter reads and
 * deserializes that document afresh, and each setter or recording method loads it, changes it and
 * writes the whole document back. No copy is cached between calls, so the DB value is the only
 * state. A missing or empty value reads as a fresh State with nothing bought.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using Newtonsoft.Json;

/// <summary>
/// What the player has bought in the shop: the one-time packs, how many times each gem pack was
/// bought, and the timed entries (bundle chests, event offers) already taken. Kept in the DB under
/// one key and written through at each change.
/// </summary>
public static class ShopSaveManager
{
	private const string k_dbKey = "shop_save";

	private class State
	{
		public bool premiumLand;
		public bool premiumLand2;
		public bool premiumLand3;
		public bool starterPack;
		public Dictionary<string, int> hardCoinPurchases = new Dictionary<string, int>();
		public List<string> timedEntries = new List<string>();
	}

	public static bool DidPurchasePremiumLand
	{
		get { return load().premiumLand; }
		set { State s = load(); s.premiumLand = value; save(s); }
	}

	public static bool DidPurchasePremiumLand2
	{
		get { return load().premiumLand2; }
		set { State s = load(); s.premiumLand2 = value; save(s); }
	}

	public static bool DidPurchasePremiumLand3
	{
		get { return load().premiumLand3; }
		set { State s = load(); s.premiumLand3 = value; save(s); }
	}

	public static bool DidPurchaseStarterPack
	{
		get { return load().starterPack; }
		set { State s = load(); s.starterPack = value; save(s); }
	}

	public static void HardCoinPurchaseMade(PremiumCurrencyPackDefinition def)
	{
		State s = load();
		int count;
		// TryGetValue leaves count at 0 for an ID not yet bought, so the first purchase stores 1
		// and a third purchase stores 3.
		s.hardCoinPurchases.TryGetValue(def.UnityID, out count);
		s.hardCoinPurchases[def.UnityID] = count + 1;
		save(s);
	}

	public static void PurchasedTimedBundleChest(string saveId)
	{
		// The prefixes keep bundle, dupe and event IDs apart in one list: an ID "x" is saved as
		// "bundle/x", "dupe/x" or "event/x".
		addTimedEntry("bundle/" + saveId);
	}

	public static void PurchasedProgressionDupe(string dupeId)
	{
		addTimedEntry("dupe/" + dupeId);
	}

	public static bool HasPurchasedProgressionDupe(string dupeId)
	{
		return load().timedEntries.Contains("dupe/" + dupeId);
	}

	public static void EventTimedOfferPurchased(string eventId)
	{
		addTimedEntry("event/" + eventId);
	}

	public static void Debug_ResetOneTimePurchases()
	{
		State s = load();
		// Only the four one-time flags are cleared; gem pack counts and timed entries stay as they
		// are.
		s.premiumLand = s.premiumLand2 = s.premiumLand3 = s.starterPack = false;
		save(s);
	}

	public static void Debug_ResetShopUnlocks()
	{
		State s = load();
		s.hardCoinPurchases.Clear();
		save(s);
	}

	public static void Debug_ResetTimedShopEntries()
	{
		State s = load();
		s.timedEntries.Clear();
		save(s);
	}

	private static void addTimedEntry(string entry)
	{
		State s = load();
		// An entry already in the list is neither added again nor saved, so recording the same
		// purchase twice leaves the record unchanged.
		if (!s.timedEntries.Contains(entry))
		{
			s.timedEntries.Add(entry);
			save(s);
		}
	}

	private static State load()
	{
		string json = GGServices.GetDB().GetString(k_dbKey, null);
		return string.IsNullOrEmpty(json) ? new State() : JsonConvert.DeserializeObject<State>(json);
	}

	private static void save(State s)
	{
		GGServices.GetDB().SetString(k_dbKey, JsonConvert.SerializeObject(s), true);
	}
}
