/*
 * Applies waiting CRM gifts to the player's currencies. CompleteRedeem walks the gift list, picks
 * a private static helper by product string, and shows the award popup after each gift that
 * succeeds. Redeem helpers credit gems, emblems or stones and save player data, and emblems and
 * stones are also placed in the camp when the credit is positive. Return helpers charge only when
 * the balance covers the amount, and the gem-pack helper hands off to DailyPass. Each helper
 * rechecks its own product string and returns false for any other product.
 */
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	public class CRMServiceRedeemGiftImpl : ICRMServiceRedeemGiftImpl
	{
		private static Dictionary<string, int> giftAmounts;

		private LogWriter logger = GGLogger.GetLogWriter(typeof(CRMServiceRedeemGiftImpl), false);

		public CRMServiceRedeemGiftImpl()
		{
		}

		/// <summary>
		/// A null or empty list returns false. The result reflects only the last waiting gift.
		/// The award popup is shown after every successful gift, with that gift's amounts only.
		/// </summary>
		public bool CompleteRedeem(List<RedeemGiftData> i_redeemedGifts)
		{
			bool success = false;
			
			int totalGems = 0;
			int totalEmblems = 0;
			int totalStones = 0;

			bool gemPack30DayPurchased = false;

			if (i_redeemedGifts != null && i_redeemedGifts.Count > 0)
			{
				for (int i = 0; i < i_redeemedGifts.Count; i++)
				{
					// A gift missing its product or its status is skipped and leaves the running
					// result as it was.
					if (string.IsNullOrEmpty(i_redeemedGifts[i].Product) == false &&
					    string.IsNullOrEmpty(i_redeemedGifts[i].Status) == false)
					{
						// Only WAITING gifts are acted on, and each one resets the flag and totals
						// first. So for [gem WAITING, unknown WAITING], gems are credited yet
						// false is returned.
						if (i_redeemedGifts[i].Status == "WAITING")
						{
							success = false;
							totalGems = totalEmblems = totalStones = 0;
							gemPack30DayPurchased = false;

							switch (i_redeemedGifts[i].Product)
							{
								// Redeem cases set success before the call and ignore the helper's
								// result, since the switch has already matched the helper's
								// product string.
								case "merge_dragons_gem":
									success = true;
									redeemGems(i_redeemedGifts[i]);
									totalGems = i_redeemedGifts[i].Amount;
									break;

								// For returns the result comes from the helper. If the balance is
								// below Amount, nothing is charged, success stays false and no
								// popup appears, though the total is still set.
								case "merge_dragons_gem_return":
									success = returnGems(i_redeemedGifts[i]);
									totalGems = i_redeemedGifts[i].Amount;
									break;
									
								case "merge_dragons_coin":
									success = true;
									redeemEmblems(i_redeemedGifts[i]);
									totalEmblems = i_redeemedGifts[i].Amount;
									break;

								case "merge_dragons_coin_return":
									success = returnEmblems(i_redeemedGifts[i]);
									totalEmblems = i_redeemedGifts[i].Amount;
									break;

								case "merge_dragons_stone":
									success = true;
									redeemStones(i_redeemedGifts[i]);
									totalStones = i_redeemedGifts[i].Amount;
									break;

								case "merge_dragons_stone_return":
									success = returnStones(i_redeemedGifts[i]);
									totalStones = i_redeemedGifts[i].Amount;
									break;

								// Carries no amount, so the popup gets only the flag, with every
								// total at zero.
								case "merge_dragons_gempack30day":
									success = true;
									redeemGemPack30Day(i_redeemedGifts[i]);
									gemPack30DayPurchased = true;
									break;

								// An unknown product leaves success false, so no popup is shown
								// for it.
								default:
									break;
							}
							
							if (success)
							{
								GGUtils.ShowGemsAwardedPopup(totalGems, totalEmblems, totalStones, gemPack30DayPurchased);
							}
						}
					}
				}
			}

			return success;
		}

		private static bool redeemGems(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_gem")
			{
				int totalAdded = Currencies.Credit(CurrencyID.Premium, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);

				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
				// Analytics receives the credited total, and the gift ID is sent in place of a code.
				GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Premium, totalAdded, i_giftData.ID);

				return true;
			}

			return false;
		}

		private static bool returnGems(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_gem_return")
			{
				// The affordability check runs before Charge, so a short balance returns false
				// with nothing taken. The gift ID stands in for a code in the return event.
				if (!Currencies.CanAfford(CurrencyID.Premium, i_giftData.Amount))
				{
					return false;
				}
				
				Currencies.Charge(CurrencyID.Premium, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);
				GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Premium, i_giftData.Amount, i_giftData.ID);

				return true;
			}

			return false;
		}

		private static bool redeemEmblems(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_coin")
			{
				// Credit returns the amount actually added, and only a positive result is placed
				// in the camp, while analytics still reports the requested Amount. If Credit
				// reports 30 for an Amount of 50, 30 go to the camp and 50 is reported.
				int totalAdded = Currencies.Credit(CurrencyID.Emblems, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);
				if (totalAdded > 0)
				{
					Currencies.CreateCurrencyInCamp(CurrencyID.Emblems, totalAdded);
				}

				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
				GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Emblems, i_giftData.Amount, i_giftData.ID);

				return true;
			}

			return false;
		}

		private static bool returnEmblems(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_coin_return")
			{
				if (!Currencies.CanAfford(CurrencyID.Emblems, i_giftData.Amount))
				{
					return false;
				}
				
				Currencies.Charge(CurrencyID.Emblems, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);
				GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Emblems, i_giftData.Amount, i_giftData.ID);

				return true;
			}

			return false;
		}

		private static bool redeemStones(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_stone")
			{
				int totalAdded = Currencies.Credit(CurrencyID.Stone, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);
				if (totalAdded > 0)
				{
					Currencies.CreateCurrencyInCamp(CurrencyID.Stone, totalAdded);
				}

				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
				GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Stone, i_giftData.Amount, i_giftData.ID);

				return true;
			}

			return false;
		}

		private static bool returnStones(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_stone_return")
			{
				if (!Currencies.CanAfford(CurrencyID.Stone, i_giftData.Amount))
				{
					return false;
				}
				
				Currencies.Charge(CurrencyID.Stone, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);
				GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Stone, i_giftData.Amount, i_giftData.ID);

				return true;
			}

			return false;
		}

		private static bool redeemGemPack30Day(RedeemGiftData i_giftData)
		{
			if (i_giftData.Product == "merge_dragons_gempack30day")
			{
				// Crediting is left to DailyPass; this returns true whenever the product matches.
				DailyPass.CRM_CreditDailyGemPack();

				return true;
			}

			return false;
		}
	}
}
