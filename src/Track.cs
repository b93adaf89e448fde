using System.Collections.Generic;

/// <summary>
/// The game's tracking events, handed to the analytics service. Nothing is sent while Disabled.
/// </summary>
public static class Track
{
	public static bool Disabled { get; set; }

	public static void PurchaseGems(PremiumCurrencyPackDefinition i_pack, int i_purchaseNumber, int i_gems)
	{
		send("purchase_gems", new Dictionary<string, string> { { "pack", i_pack.UnityID }, { "purchase_number", i_purchaseNumber.ToString() }, { "gems", i_gems.ToString() } });
	}

	public static void PurchaseGems_Failed(string i_reason)
	{
		send("purchase_gems_failed", new Dictionary<string, string> { { "reason", i_reason } });
	}

	public static void SettingChanged(string i_setting, bool i_on)
	{
		send("setting_changed", new Dictionary<string, string> { { "setting", i_setting }, { "on", i_on.ToString() } });
	}

	/// <summary>
	/// Gems spent in a level on a reward package, named by its package.
	/// </summary>
	public static void SpendGems(string i_levelID, int i_gems, string i_reason)
	{
		send("spend_gems", new Dictionary<string, string> { { "level", i_levelID }, { "gems", i_gems.ToString() }, { "reason", i_reason } });
	}

	/// <summary>
	/// The player's answer to the rating dialog.
	/// </summary>
	public static void RatingPopUp_Okay()
	{
		send("rating_popup", new Dictionary<string, string> { { "answer", "okay" } });
	}

	public static void RatingPopUp_Never()
	{
		send("rating_popup", new Dictionary<string, string> { { "answer", "never" } });
	}

	public static void RatingPopUp_RemindMe()
	{
		send("rating_popup", new Dictionary<string, string> { { "answer", "remind_me" } });
	}

	public static void ResetTutorial()
	{
		send("reset_tutorial", new Dictionary<string, string>());
	}

	private static void send(string i_eventName, Dictionary<string, string> i_parameters)
	{
		if (!Disabled)
		{
			BrataRen.MergeDragons.GGAnalyticsHelper.send(i_eventName, i_parameters);
		}
	}
}
