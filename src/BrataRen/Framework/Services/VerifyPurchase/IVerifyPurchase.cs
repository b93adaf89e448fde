/*
 * Declares purchase verification from either a base64 receipt or signed data plus a signature,
 * reporting through success and failure callbacks.
 */
using BrataRen.Framework.Core;
using System;

namespace BrataRen.Framework.Services.VerifyPurchase
{
    public interface IVerifyPurchase : IProvider, IService
    {
        void Verify(string base64EncodedTransactionReceipt, Action<string, bool> success, Action<string> fail);

        void Verify(string signedData, string signature, Action<string, bool> success, Action<string> fail);
    }
}
