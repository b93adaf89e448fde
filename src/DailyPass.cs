using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

/// <summary>
/// The daily pass: a subscription that gives its pack's gems once a day for a number of days.
/// Its state is kept in the DB: days left, gems a day and the last day collected.
/// </summary>
public static class DailyPass
{
	private const int k_passDays = 30;
	private const string k_daysLeftKey = "dailypass/days_left";
	private const string k_gemsPerDayKey = "dailypass/gems_per_day";
	private const string k_lastCollectedKey = "dailypass/last_collected";

	/// <summary>
	/// A new pass adds its days to those left and sets the gems a day to the pack's.
	/// </summary>
	public static void NewDailyPassPurchased(PremiumCurrencyPackDefinition def)
	{
		IPersistencyService db = GGServices.GetDB();
		db.SetInt(k_daysLeftKey, db.GetInt(k_daysLeftKey, 0) + k_passDays);
		db.SetInt(k_gemsPerDayKey, def.NumberOfGems, true);
		Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
	}

	public static int DaysLeft
	{
		get { return GGServices.GetDB().GetInt(k_daysLeftKey, 0); }
	}

	/// <summary>
	/// Gives today's gems while the pass has days left and today's are not collected yet, and shows
	/// what today gave.
	/// </summary>
	public static void ShowDailyGemsCollectedDialogAndTryGiveGems()
	{
		IPersistencyService db = GGServices.GetDB();
		string today = System.DateTime.UtcNow.ToString("yyyy-MM-dd");
		int gems = 0;
		if (DaysLeft > 0 && db.GetString(k_lastCollectedKey, string.Empty) != today)
		{
			gems = db.GetInt(k_gemsPerDayKey, 0);
			Currencies.Credit(CurrencyID.Premium, gems, EnumEconEarnType.IAP, null);
			db.SetInt(k_daysLeftKey, DaysLeft - 1);
			db.SetString(k_lastCollectedKey, today, true);
		}
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Get("Script/Dialog_DailyPass_Title"), string.Format(I2.Loc.ScriptLocalization.Get("Script/Dialog_DailyPass_Body"), gems, DaysLeft)), PopupAdditionMode.STACK);
	}

	/// <summary>
	/// A CRM gift of the daily pass: the store's pass, credited without a purchase.
	/// </summary>
	public static void CRM_CreditDailyGemPack()
	{
		NewDailyPassPurchased(PremiumCurrencyPackDefinition.Definitions.Find(def => def.PackType == "DailyPass"));
	}

	public static void Debug_ClearDailyPass()
	{
		IPersistencyService db = GGServices.GetDB();
		db.Remove(k_daysLeftKey);
		db.Remove(k_gemsPerDayKey);
		db.Remove(k_lastCollectedKey);
		db.PersistData();
	}

	public static void Debug_SetTodayAsNotCollected()
	{
		IPersistencyService db = GGServices.GetDB();
		db.Remove(k_lastCollectedKey);
		db.PersistData();
	}

	public static void Debug_SetDaysLeft(int numDaysLeft)
	{
		GGServices.GetDB().SetInt(k_daysLeftKey, numDaysLeft, true);
	}
}
