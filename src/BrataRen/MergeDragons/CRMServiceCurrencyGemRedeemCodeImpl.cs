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
	public class CRMServiceCurrencyGemRedeemCodeImpl : ICRMServiceRedeemCodeImpl
	{
		[Obsolete("use GetProductType instead")]
		public const string ProductType = "merge_dragons_gem";

		public CRMServiceCurrencyGemRedeemCodeImpl()
		{
		}

		public string GetProductType()
		{
			return ProductType;
		}

		/// <summary>
		/// Credits premium gems for a matching code, saves, and returns true on any match. Unlike
		/// emblems and stones, nothing is placed in the camp. Analytics receives the credited total.
		/// </summary>
		public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
		{
			if (i_redeemedCodeData.Product == GetProductType())
			{
				int totalAdded = Currencies.Credit(CurrencyID.Premium, i_redeemedCodeData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);
				
				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
				GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Premium, totalAdded, i_redeemedCodeData.Code);

				return true;
			}

			return false;
		}
	}
}
