using System;
using UnityEngine.Purchasing;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Receipt verification of store purchases. This build has no verification server, so no
	/// purchase passes: each is reported to the fail callback.
	/// </summary>
	public static class GGIAPStoreHelper
	{
		public static bool VerifyPurchase(PurchaseEventArgs i_args, Action<string, PurchaseEventArgs> i_onSuccess, Action<string, PurchaseEventArgs> i_onFail)
		{
			if (i_onFail != null)
			{
				i_onFail("no verification server", i_args);
			}
			return false;
		}
	}
}
