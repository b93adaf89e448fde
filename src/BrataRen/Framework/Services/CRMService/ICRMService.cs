using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService
{
    public interface ICRMService
    {
        /// <summary>
        /// Asks the server for the code and hands what it grants to the impl of its product type.
        /// </summary>
        void RedeemPromoCode(string i_code, Action i_successCallback, Action i_errorCallback);
    }

    /// <summary>
    /// Completes a redeemed code of one product type; false when the code is not of that type or
    /// can't be completed.
    /// </summary>
    public interface ICRMServiceRedeemCodeImpl
    {
        string GetProductType();

        bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData);
    }

    /// <summary>
    /// Applies the gifts that the server holds for the player.
    /// </summary>
    public interface ICRMServiceRedeemGiftImpl
    {
        bool CompleteRedeem(List<RedeemGiftData> i_redeemedGifts);
    }

    /// <summary>
    /// A context definition: Init puts its defaults, Validate names what is missing.
    /// </summary>
    public interface ISubContextDef
    {
        void Init();

        bool Validate(out string i_reason);
    }
}
