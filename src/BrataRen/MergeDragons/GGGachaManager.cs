using System;
using System.Linq;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The current event's gacha: its definition as the event sent it, and its draws. The small draw
	/// is free once per unlock period; the others, and the small one in between, cost their tier's
	/// price in gems.
	/// </summary>
	public static class GGGachaManager
	{
		public enum GachaLevel
		{
			Small,
			Medium,
			Large,
			ExtraLarge
		}

		/// <summary>
		/// The definition's key of each GachaLevel, in order.
		/// </summary>
		private static readonly string[] TIER_KEYS = { "small", "medium", "large", "extra_large" };

		private static TimeSpan s_unlockPeriod;
		private static LiveEventGachaRO s_definition;

		public static void SetGachaUnlockPeriod(TimeSpan i_period)
		{
			s_unlockPeriod = i_period;
		}

		public static void SetGachaDefinition(LiveEventGachaRO i_definition)
		{
			s_definition = i_definition;
		}

		public static LiveEventGachaRO GetGachaDefinition()
		{
			return s_definition;
		}

		/// <summary>
		/// True once the unlock period has passed since the current event's last free draw.
		/// </summary>
		public static bool IsGachaFree()
		{
			SaveData_Event save = GGEventManager.GetEventSaveDataForCurrentEvent();
			return save != null && GGServices.GetTimerService().UtcNow() >= GGDate.FromUnixTime(save.m_timeOfLastFreeGacha) + s_unlockPeriod;
		}

		/// <summary>
		/// Draws the tier's prize by the weights of its items, gives between its MinResource and
		/// MaxResource event points and drops the prize: in the camp, or among the rewards brought home
		/// from an event level. Too few gems shows the not-enough prompt and draws nothing. The callback
		/// tells whether a prize was drawn.
		/// </summary>
		public static void TryPurchaseGacha(GachaLevel i_level, Action<bool> i_callback)
		{
			SaveData_Event save = GGEventManager.GetEventSaveDataForCurrentEvent();
			LiveEventGachaTierRO tier = null;
			if (save == null || s_definition == null || !s_definition.GachaTierMap.TryGetValue(TIER_KEYS[(int)i_level], out tier))
			{
				i_callback?.Invoke(false);
				return;
			}

			if (i_level == GachaLevel.Small && IsGachaFree())
			{
				save.m_timeOfLastFreeGacha = (long)(GGServices.GetTimerService().UtcNow() - GGDate.FromUnixTime(0)).TotalSeconds;
			}
			else if (Currencies.CanAfford(CurrencyID.Premium, tier.Cost))
			{
				Currencies.Charge(CurrencyID.Premium, tier.Cost);
			}
			else
			{
				Currencies.ShowNotEnoughPremiumCurrency(false, false);
				i_callback?.Invoke(false);
				return;
			}

			int pick = UnityEngine.Random.Range(0, tier.Items.Sum(item => item.Weight));
			string prize = tier.Items.First(item => (pick -= item.Weight) < 0).RewardId;
			GGEventManager.RecieveEventCurrency(UnityEngine.Random.Range(tier.MinResource, tier.MaxResource + 1));
			if (Game.InAHomeArea)
			{
				DrawnObject.CreateAtPointAndSwoopToFreeCell(prize, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
			}
			else
			{
				SaveLoad.AddItemToSavedBringHomeRewards(prize);
			}
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
			i_callback?.Invoke(true);
		}
	}
}
