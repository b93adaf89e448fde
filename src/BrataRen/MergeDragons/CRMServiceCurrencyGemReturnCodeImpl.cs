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
	public class CRMServiceCurrencyGemReturnCodeImpl : ICRMServiceRedeemCodeImpl
	{
		[Obsolete("use GetProductType instead")]
		public const string ProductType = "merge_dragons_gem_return";
		
		public CRMServiceCurrencyGemReturnCodeImpl()
		{
		}

		public string GetProductType()
		{
			return ProductType;
		}

		public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
		{
			if (i_redeemedCodeData.Product == GetProductType())
			{
				// The balance is checked before Charge, so a partial take-back never happens.
				if (!Currencies.CanAfford(CurrencyID.Premium, i_redeemedCodeData.Amount))
				{
					return false;
				}
				
				Currencies.Charge(CurrencyID.Premium, i_redeemedCodeData.Amount, EnumEconSpendType.CODE_RETURN);
				GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Premium, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

				return true;
			}

			return false;
		}
	}
}
