using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine.Purchasing;

/// <summary>
/// The wallet: one balance and one cap per currency, kept in the DB. Setting a balance keeps it
/// under its cap; credits (purchases, offers) may go over it.
/// </summary>
public static class Currencies
{
	internal const string k_dbKeyAmount = "md__currency_";
	internal const string k_dbKeyCap = "md__currencycap_";
	private const int k_defaultCap = 100;

	/// <summary>
	/// When the next energy unit is due.
	/// </summary>
	public static TimeStamp s_nextEnergyTime;

	/// <summary>
	/// Raised when the shop's pips (what can be afforded) must be shown again.
	/// </summary>
	public static event Action OnShopPipsChanged;

	internal static int GetAmount(CurrencyID i_id)
	{
		return GGServices.GetDB().GetInt(k_dbKeyAmount + i_id);
	}

	private static int getCap(CurrencyID i_id)
	{
		return i_id == CurrencyID.Premium ? int.MaxValue : GGServices.GetDB().GetInt(k_dbKeyCap + i_id, k_defaultCap);
	}

	private static void save(string i_key, int i_value)
	{
		GGServices.GetDB().SetInt(i_key, i_value, true);
	}

	/// <summary>
	/// Adds to a balance; returns the amount added.
	/// </summary>
	public static int Credit(CurrencyID i_id, int i_amount, EnumEconEarnType i_earnType, object i_caller = null, PremiumCurrencyPackDefinition i_pack = null, Product i_product = null, MDCRMOffer i_offer = null)
	{
		save(k_dbKeyAmount + i_id, GetAmount(i_id) + i_amount);
		UpdateShopPips();
		return i_amount;
	}

	/// <summary>
	/// Shows a credited amount arriving in the camp. The camp's currency effects are the engine's
	/// and are not drawn here; the balance is already credited.
	/// </summary>
	public static void CreateCurrencyInCamp(CurrencyID i_id, int i_amount)
	{
		UnityEngine.Debug.Log("Camp receives " + i_amount + " " + i_id);
	}

	/// <summary>
	/// The object drawn as each currency's icon.
	/// </summary>
	public static readonly Dictionary<CurrencyID, string> CurrencyIconPrefabs = new Dictionary<CurrencyID, string>
	{
		{ CurrencyID.Premium, "Currency_Gem" }
	};

	/// <summary>
	/// Each currency's cap as it stands now.
	/// </summary>
	public static Dictionary<CurrencyID, int> CurrencyCaps
	{
		get
		{
			var caps = new Dictionary<CurrencyID, int>();
			foreach (CurrencyID id in Enum.GetValues(typeof(CurrencyID)))
			{
				caps[id] = getCap(id);
			}
			return caps;
		}
	}

	public static bool CanAfford(CurrencyID i_id, int i_amount)
	{
		return GetAmount(i_id) >= i_amount;
	}

	/// <summary>
	/// Takes from a balance, never below 0; returns the new balance.
	/// </summary>
	public static int Charge(CurrencyID i_id, int i_amount, EnumEconSpendType i_spendType = EnumEconSpendType.BUY_BUNDLE)
	{
		int amount = Math.Max(0, GetAmount(i_id) - i_amount);
		save(k_dbKeyAmount + i_id, amount);
		UpdateShopPips();
		return amount;
	}

	/// <summary>
	/// Tells the player that they have too few gems: on top of the open popups, or in their place
	/// with i_replace. i_fromOffer marks the call of an offer screen that waits behind the dialog.
	/// </summary>
	public static void ShowNotEnoughPremiumCurrency(bool i_replace = false, bool i_fromOffer = false)
	{
		// The offer screen hid itself for the shop; it comes back once the dialog closes.
		Action backToOffer = () => (Game.InWorld ? Singleton<WorldMap_UIEventHandler>.Instance.ModalCRMOffer : Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer).CloseShopClicked();
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Get("Script/Dialog_NotEnoughGems_Title"), ScriptLocalization.Get("Script/Dialog_NotEnoughGems_Body"), onConfirm: i_fromOffer ? backToOffer : null), i_replace ? PopupAdditionMode.REPLACE : PopupAdditionMode.STACK);
	}

	private const int k_energyRefillCost = 10;

	/// <summary>
	/// Offers to fill the energy up to its cap for gems.
	/// </summary>
	public static void ShowRefillEnergyDialog()
	{
		GuiManager.ShowModal_2Button(ScriptLocalization.Get("Script/Dialog_RefillEnergy_Title"), string.Format(ScriptLocalization.Get("Script/Dialog_RefillEnergy_Body"), k_energyRefillCost), ScriptLocalization.Script.Button_Okay, ScriptLocalization.Script.Button_Cancel, () =>
		{
			if (!CanAfford(CurrencyID.Premium, k_energyRefillCost))
			{
				ShowNotEnoughPremiumCurrency();
				return;
			}
			Charge(CurrencyID.Premium, k_energyRefillCost);
			SetCurrencyAmount(CurrencyID.Energy, getCap(CurrencyID.Energy), true);
		});
	}

	/// <summary>
	/// Sets a balance, clamped to 0..cap.
	/// </summary>
	public static void SetCurrencyAmount(CurrencyID i_id, int i_amount, bool i_updateShopPips)
	{
		save(k_dbKeyAmount + i_id, Math.Max(0, Math.Min(i_amount, getCap(i_id))));
		if (i_updateShopPips)
		{
			UpdateShopPips();
		}
	}

	/// <summary>
	/// Raises the cap to i_cap if it is lower.
	/// </summary>
	public static void MakeSureCapIsAtLeast(CurrencyID i_id, int i_cap)
	{
		if (getCap(i_id) < i_cap)
		{
			save(k_dbKeyCap + i_id, i_cap);
		}
	}

	/// <summary>
	/// Sets the cap, lower or higher; a balance over the new cap is cut down to it.
	/// </summary>
	public static void DEBUG_CheatCapTo(CurrencyID i_id, int i_cap)
	{
		save(k_dbKeyCap + i_id, i_cap);
		if (GetAmount(i_id) > getCap(i_id))
		{
			SetCurrencyAmount(i_id, i_cap, true);
		}
	}

	/// <summary>
	/// The balances and caps as the wallet's save keeps them.
	/// </summary>
	public static SaveData_Wallet GetWallet()
	{
		return new SaveData_Wallet
		{
			m_emblems = GetAmount(CurrencyID.Emblems), m_stone = GetAmount(CurrencyID.Stone), m_premium = GetAmount(CurrencyID.Premium), m_energy = GetAmount(CurrencyID.Energy),
			m_cap_emblems = getCap(CurrencyID.Emblems), m_cap_stone = getCap(CurrencyID.Stone), m_cap_premium = getCap(CurrencyID.Premium), m_cap_energy = getCap(CurrencyID.Energy)
		};
	}

	/// <summary>
	/// Takes the balances and caps of a saved wallet.
	/// </summary>
	public static void SetWallet(SaveData_Wallet i_wallet)
	{
		int[] amounts = { i_wallet.m_emblems, i_wallet.m_stone, i_wallet.m_premium, i_wallet.m_energy };
		int[] caps = { i_wallet.m_cap_emblems, i_wallet.m_cap_stone, i_wallet.m_cap_premium, i_wallet.m_cap_energy };
		foreach (CurrencyID id in new[] { CurrencyID.Emblems, CurrencyID.Stone, CurrencyID.Premium, CurrencyID.Energy })
		{
			save(k_dbKeyCap + id, caps[(int)id]);
			save(k_dbKeyAmount + id, amounts[(int)id]);
		}
		UpdateShopPips();
	}

	public static void UpdateShopPips()
	{
		if (OnShopPipsChanged != null)
		{
			OnShopPipsChanged();
		}
	}
}
