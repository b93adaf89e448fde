using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// One package button of the level-end rewards: its chest, price, best rarity, item list and
	/// the checkmark that shows it is chosen.
	/// </summary>
	public class Component_RewardButtonBase : MonoBehaviour
	{
		public UIWidget m_check;
		public UIWidget m_checkShadow;
		public UILabel m_cost;
		public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
		public Component_NGUI_DrawnObjectIcon m_treasureIcon;
		public UILabel m_label_bestItemRarity;
		public UILabel m_label_itemList;
	}
}
