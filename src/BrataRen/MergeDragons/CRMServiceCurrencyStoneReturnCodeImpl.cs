using System;

using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// this is an implementation of <see cref="ICRMServiceRedeemCodeImpl"/> for redeeming return of a currency item in exchange of a code.
	/// The response object from CRM will hold data that will be used to initialize an instance of this class
	/// </summary>
	public class CRMServiceCurrencyStoneReturnCodeImpl : ICRMServiceRedeemCodeImpl
	{
		[Obsolete("use GetProductType instead")]
		public const string ProductType = "merge_dragons_stone_return";
		
		public CRMServiceCurrencyStoneReturnCodeImpl()
		{
		}

		public string GetProductType()
		{
			return ProductType;
		}

		/// <summary>
		/// Takes back stones that a code granted. It returns false with no change when the product
		/// differs or the balance is below Amount, so the charge is all or nothing.
		/// </summary>
		public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
		{
			if (i_redeemedCodeData.Product == GetProductType())
			{
				// The balance is checked before Charge, so the charge never runs on a balance that
				// cannot cover Amount.
				if (!Currencies.CanAfford(CurrencyID.Stone, i_redeemedCodeData.Amount))
				{
					return false;
				}
				
				Currencies.Charge(CurrencyID.Stone, i_redeemedCodeData.Amount, EnumEconSpendType.CODE_RETURN);
				GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Stone, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

				return true;
			}

			return false;
		}
	}
}
