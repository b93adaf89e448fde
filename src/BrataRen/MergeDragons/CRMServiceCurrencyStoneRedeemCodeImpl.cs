using System;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// this is an implementation of <see cref="ICRMServiceRedeemCodeImpl"/> for redeeming a currency item in exchange of a code.
	/// The response object from CRM will hold data that will be used to initialize an instance of this class
	/// </summary>
	public class CRMServiceCurrencyStoneRedeemCodeImpl : ICRMServiceRedeemCodeImpl
	{
		[Obsolete("use GetProductType instead")]
		public const string ProductType = "merge_dragons_stone";

		public CRMServiceCurrencyStoneRedeemCodeImpl()
		{
		}

		public string GetProductType()
		{
			return ProductType;
		}

		/// <summary>
		/// Returns false with no change when the product does not match. On a match it credits
		/// stones, places the credited amount in the camp, saves, and reports the requested Amount.
		/// It returns true even when nothing was credited.
		/// </summary>
		public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
		{
			if (i_redeemedCodeData.Product == GetProductType())
			{
				int totalAdded = Currencies.Credit(CurrencyID.Stone, i_redeemedCodeData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);
				if (totalAdded > 0)
				{
					// Only the amount actually credited is placed, so a zero credit places
					// nothing.
					Currencies.CreateCurrencyInCamp(CurrencyID.Stone, totalAdded);
				}

				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
				GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Stone, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

				return true;
			}

			return false;
		}
	}
}
