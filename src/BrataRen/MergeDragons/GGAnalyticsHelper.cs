using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The game's analytics events, handed to the analytics service.
	/// </summary>
	public static class GGAnalyticsHelper
	{
		public static void SendUIEvent(string i_screen, string i_action)
		{
			send("ui", new Dictionary<string, string> { { "screen", i_screen }, { "action", i_action } });
		}

		public static void SendProfileEvent(string i_campName)
		{
			send("profile", new Dictionary<string, string> { { "camp_name", i_campName } });
		}

		public static void SendFriendsEvent(string i_event, string i_servogramId, string i_tag)
		{
			send("friends", new Dictionary<string, string> { { "event", i_event }, { "servogram_id", i_servogramId }, { "tag", i_tag } });
		}

		/// <summary>
		/// How many items of each level the player has, per breed.
		/// </summary>
		public static void SendDragonBookEvent(Dictionary<string, int[]> i_countsPerBreed)
		{
			var parameters = new Dictionary<string, string>();
			foreach (KeyValuePair<string, int[]> breed in i_countsPerBreed)
			{
				parameters[breed.Key] = string.Join(",", breed.Value);
			}
			send("dragon_book", parameters);
		}

		public static void SendStoreFunnelIAPEvent(string i_kind, string i_step, PremiumCurrencyPackDefinition i_pack, string i_location, string i_transactionId = null)
		{
			send("store_funnel_iap", new Dictionary<string, string> { { "kind", i_kind }, { "step", i_step }, { "pack", i_pack == null ? string.Empty : i_pack.UnityID }, { "location", i_location }, { "transaction_id", i_transactionId ?? string.Empty } });
		}

		public static void SendRevenueEvent(PremiumCurrencyPackDefinition i_pack, UnityEngine.Purchasing.Product i_product)
		{
			send("revenue", new Dictionary<string, string> { { "pack", i_pack.UnityID }, { "cost", i_pack.Cost.ToString(System.Globalization.CultureInfo.InvariantCulture) }, { "transaction_id", i_product.transactionID ?? string.Empty } });
		}

		public static void SendTimedBundleEvent(string i_kind, string i_step, string i_bundleId, double i_timeLeft)
		{
			send("timed_bundle", new Dictionary<string, string> { { "kind", i_kind }, { "step", i_step }, { "bundle_id", i_bundleId }, { "time_left", ((int)i_timeLeft).ToString() } });
		}

		/// <summary>
		/// Currency spent: on what, where, for which object (may be null), how much.
		/// </summary>
		public static void SendEconSpendEvent(CurrencyID i_currency, EnumEconSpendType i_spendType, string i_location, MatchObjectDefinition item_id, long quantity, int amountSpent, string i_offerId = null, string i_transactionId = null)
		{
			send("econ_spend", new Dictionary<string, string> { { "currency", i_currency.ToString() }, { "type", i_spendType.ToString() }, { "location", i_location }, { "item", item_id == null ? string.Empty : item_id.PrefabName }, { "quantity", quantity.ToString() }, { "amount", amountSpent.ToString() }, { "offer_id", i_offerId ?? string.Empty }, { "transaction_id", i_transactionId ?? string.Empty } });
		}

		public static void SendCRMOfferEvent(string i_step, MDCRMOffer i_offer = null, string i_transactionId = null)
		{
			send("crm_offer", new Dictionary<string, string> { { "step", i_step }, { "offer_id", i_offer == null ? string.Empty : i_offer.Id.ToString() }, { "transaction_id", i_transactionId ?? string.Empty } });
		}

		/// <summary>
		/// Gems spent on a CRM offer.
		/// </summary>
		public static void SendCRMOfferEconSpendEvent(string i_offerId, int i_amount)
		{
			send("econ_spend", new Dictionary<string, string> { { "source", "crm_offer" }, { "offer_id", i_offerId }, { "amount", i_amount.ToString() } });
		}

		public static void SendAlarmFunnelEvent(string i_step, string i_alarmId, ulong i_drawnObjectGuid)
		{
			send("alarm_funnel", new Dictionary<string, string> { { "step", i_step }, { "alarm_id", i_alarmId }, { "object_guid", i_drawnObjectGuid.ToString() } });
		}

		public static void SendEventFunnelEvent(string i_eventName, string i_step)
		{
			send("event_funnel", new Dictionary<string, string> { { "event", i_eventName }, { "step", i_step } });
		}

		public static void SendEventRewardEvent(string i_eventName, string i_tier, MatchObjectDefinition i_reward)
		{
			send("event_reward", new Dictionary<string, string> { { "event", i_eventName }, { "tier", i_tier }, { "reward", i_reward.PrefabName } });
		}

		public static void SendEventScoreEvent(string i_eventName, string i_action, string i_objectName, int i_points, int i_total)
		{
			send("event_score", new Dictionary<string, string> { { "event", i_eventName }, { "action", i_action }, { "object", i_objectName }, { "points", i_points.ToString() }, { "total", i_total.ToString() } });
		}

		/// <summary>
		/// The end-of-event offer closed: whether its reward was bought, the reward, and the progress
		/// and price shown.
		/// </summary>
		public static void SendEventOverPopupEvent(string i_purchased, MatchObjectDefinition i_reward, int i_step, string i_progress, string i_cost)
		{
			send("event_over_popup", new Dictionary<string, string> { { "purchased", i_purchased }, { "reward", i_reward.PrefabName }, { "step", i_step.ToString() }, { "progress", i_progress }, { "cost", i_cost } });
		}

		/// <summary>
		/// Currency that a CRM code (or, with a gift's ID, a CRM gift) granted or took back.
		/// </summary>
		public static void SendCRMCodeRedeemEconEarnEvent(CurrencyID i_currency, int i_amount, string i_code)
		{
			send("econ_earn", new Dictionary<string, string> { { "source", "crm_code" }, { "currency", i_currency.ToString() }, { "amount", i_amount.ToString() }, { "code", i_code } });
		}

		public static void SendCRMGiftRedeemEconEarnEvent(CurrencyID i_currency, int i_amount, string i_giftId)
		{
			send("econ_earn", new Dictionary<string, string> { { "source", "crm_gift" }, { "currency", i_currency.ToString() }, { "amount", i_amount.ToString() }, { "code", i_giftId } });
		}

		public static void SendCRMCodeReturnEconSpendEvent(CurrencyID i_currency, int i_amount, string i_code)
		{
			send("econ_spend", new Dictionary<string, string> { { "source", "crm_code_return" }, { "currency", i_currency.ToString() }, { "amount", i_amount.ToString() }, { "code", i_code } });
		}

		public static void SendHypeEvent(string i_popup, string i_action)
		{
			send("popup", new Dictionary<string, string> { { "popup", i_popup }, { "action", i_action } });
		}

		/// <summary>
		/// One attempt at a bundle: from the shipped file or the remote server, and whether it loaded.
		/// </summary>
		public static void SendAssetBundleEvent(string i_bundleName, string i_source, bool i_success)
		{
			send("asset_bundle", new Dictionary<string, string> { { "bundle", i_bundleName }, { "source", i_source }, { "success", i_success.ToString() } });
		}

		public static void SendNoPurchaseModeEvent(bool i_on)
		{
			send("no_purchase_mode", new Dictionary<string, string> { { "on", i_on.ToString() } });
		}

		/// <summary>
		/// A progression dupe's step (visible, click, purchase, expire), its item, the time left on
		/// its case and the gems spent (-1: none).
		/// </summary>
		public static void SendProgressionDupeEvent(string i_step, MatchObjectDefinition i_item, int i_quantity, double i_timeLeft, int i_cost)
		{
			send("progression_dupe", new Dictionary<string, string> { { "step", i_step }, { "item", i_item.PrefabName }, { "quantity", i_quantity.ToString() }, { "time_left", ((int)i_timeLeft).ToString() }, { "cost", i_cost.ToString() } });
		}

		public static void SendEggBankEvent(string i_step, string i_levelId)
		{
			send("egg_bank", new Dictionary<string, string> { { "step", i_step }, { "level", i_levelId } });
		}

		public static void SendEggBankEconSpendEvent(int i_amount, CurrencyID i_currency)
		{
			send("econ_spend", new Dictionary<string, string> { { "currency", i_currency.ToString() }, { "type", "EGG_BANK" }, { "amount", i_amount.ToString() } });
		}

		/// <summary>
		/// A cloud save step (i_action) taken on a screen; i_detail may be null.
		/// </summary>
		public static void SendCloudSaveEvent(string i_action, string i_screen, string i_detail)
		{
			send("cloud_save", new Dictionary<string, string> { { "action", i_action }, { "screen", i_screen }, { "detail", i_detail ?? string.Empty } });
		}

		/// <summary>
		/// A save sync event, such as an error code or a refused progress loss.
		/// </summary>
		public static void SendSaveEvent(string i_event)
		{
			send("save", new Dictionary<string, string> { { "event", i_event ?? string.Empty } });
		}

		/// <summary>
		/// Where the player is: the game's state.
		/// </summary>
		public static string GetCurrentScreenId()
		{
			return Game.GameState.ToString();
		}

		internal static void send(string i_eventName, Dictionary<string, string> i_parameters)
		{
			IAnalyticsService analytics = ServiceLocator.Instance.GetService<IAnalyticsService>();
			if (analytics != null)
			{
				analytics.TrackEvent(i_eventName, i_parameters);
			}
		}
	}
}
