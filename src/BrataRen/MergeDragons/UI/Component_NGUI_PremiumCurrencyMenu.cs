using System.Linq;
using BrataRen.MergeDragons.Components;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// The store's gem packs, each with its price and a button that buys it through Billing.
	/// </summary>
	public class Component_NGUI_PremiumCurrencyMenu : MonoBehaviour, IModalDialog
	{
		public const string PopupName = "Modal_PremiumCurrencyMenu";

		public Component_NGUI_UITransition m_transitioner;
		public UIGrid m_grid;
		public GameObject m_itemPrefab;

		/// <summary>
		/// Opens the menu; the flags choose how it animates in, which is not drawn here.
		/// </summary>
		public static void TriggerMenu(bool i_animate, bool i_fromShop)
		{
			PopupManager.Show(PopupName, PopupAdditionMode.STACK);
		}

		public void InitFromDefinition(ModalDialogDefinition definition)
		{
			foreach (PremiumCurrencyPackDefinition pack in PremiumCurrencyPackDefinition.Definitions.Where(p => p.PackType == "Gems"))
			{
				NGUITools.AddChild(m_grid.gameObject, m_itemPrefab).GetComponent<Component_NGUI_PremiumCurrencyMenuItem>().SetPack(pack);
			}
			m_grid.Reposition();
		}

		public void ClosePressed()
		{
			m_transitioner.Hide();
		}
	}

	/// <summary>
	/// One gem pack of the menu.
	/// </summary>
	public class Component_NGUI_PremiumCurrencyMenuItem : MonoBehaviour
	{
		public UILabel m_gemsLabel;
		public UILabel m_priceLabel;
		public PremiumCurrencyPackDefinition Pack { get; private set; }

		public void SetPack(PremiumCurrencyPackDefinition pack)
		{
			Pack = pack;
			m_gemsLabel.text = pack.NumberOfGems.ToString();
			m_priceLabel.text = pack.LocalizedCost;
		}

		public void BuyPressed()
		{
			Billing.Instance.TryMakePurchase(Pack);
		}
	}
}
