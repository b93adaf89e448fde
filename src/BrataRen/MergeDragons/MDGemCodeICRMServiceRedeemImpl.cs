using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// ICRMServiceRedeemCodeImpl implementation for redeeming resource codes.
	/// </summary>
	public class MDGemCodeICRMServiceRedeemImpl : ICRMServiceRedeemCodeImpl
	{
        public static readonly string ProductType = "merge_dragons_gem";

        public MDGemCodeICRMServiceRedeemImpl() { }

        /// <summary>
        /// Returns the product type managed by this ICRMServiceRedeemCodeImpl.
        /// </summary>
        public string GetProductType()
        {
            return ProductType;
        }

        /// <summary>
        /// Completes the requested product redeem. Credits the premium currency, saves the player data
        /// and records the analytical redeem result.
        /// </summary>
        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            // The comparison is exact and case-sensitive. Codes for any other product are left
            // untouched and return false.
            if (i_redeemedCodeData.Product == GetProductType())
            {
                int amount = Currencies.Credit(CurrencyID.Premium, i_redeemedCodeData.Amount, EnumEconEarnType.CRM_CODE_REDEEM, null, null, null);
                // Saves right after crediting, so the gems are persisted before the analytics
                // event is sent.
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                // The event gets the requested amount minus what Credit returned, so a full credit
                // reports zero. For example, requesting 500 with 450 credited reports 50.
                GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Premium, i_redeemedCodeData.Amount - amount, i_redeemedCodeData.Code);

                return true;
            }

            return false;
        }
    }
}
