/*
 * Controls the premium-currency purchase button. Enabling it refreshes a lock icon from whether
 * purchases are allowed. A tap logs analytics, then either shows a one-button failure dialog or
 * opens the premium currency menu. A separate tap handler logs an event and opens the energy
 * refill dialog.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_PremiumPurchaseButton : Singleton<Component_NGUI_PremiumPurchaseButton>
{
	public GameObject m_purchaseLockIcon;
	public UIButton m_button;

    void OnEnable()
    {
        UpdateStatusForCurrentNoPurchaseMode();
    }

    public void Event_Tapped()
	{
		GGAnalyticsHelper.SendUIEvent("PremiumCurrencyMenu", "Purchase");
		// The store-open event's source is "map" on the world map and "in_game" in any other
		// state.
		GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "storeOpen", null, (Game.GameState == GameStateID.WorldMap)?"map":"in_game");

		if(Game.CanMakePurchase() == false)
		{
		    PopupManager.Show
            (
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body),
				PopupAdditionMode.STACK
			);
	        // Returning here keeps the currency menu closed while purchases are blocked.
	        return;
		}
		
		Component_NGUI_PremiumCurrencyMenu.TriggerMenu(false, false);
	}


	public void Event_RefillEnergyTapped()
	{
		GGAnalyticsHelper.SendUIEvent("PremiumCurrencyMenu", "RefillEnergy");

		Currencies.ShowRefillEnergyDialog();
	}

	public void UpdateStatusForCurrentNoPurchaseMode()
	{
        m_purchaseLockIcon.SetActive(!Game.CanMakePurchase());
	}

}
