using BrataRen.MergeDragons.Components;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
	/// <summary>
	/// One slot of the chest room: its chest's name and time to unlock; a tap on a chest opens its purchase
	/// and collect panel over the room.
	/// </summary>
	public class Component_NGUI_VictoryChestRoom_ChestItem : MonoBehaviour
	{
		public int chestIndex;
		public UILabel labelName;
		public UILabel labelState;
		public Component_NGUI_DrawnObjectIcon drawnObjectIcon;
		public Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem purchaseConfirmation;

		public void SetChest()
		{
			VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];
			labelName.text = chest.IsNotEmpty() ? MatchObjectDefinition.Definitions[chest.m_chestPrefabName].Name : string.Empty;
			labelState.text = string.Empty;
			if (chest.IsNotEmpty())
			{
				labelState.text = chest.IsReady() ? I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5 : chest.IsUnlocking() ? chest.GetFormattedTimeRemaining() : VictoryChestManager.FormatTimeSpanWithUnits(chest.TimeToUnlockFromDefinition());
				DrawnObject.CreateIcon_ForNGUI(chest.m_chestPrefabName, drawnObjectIcon);
			}
		}

		/// <summary>
		/// While the room is open, an unlocking chest's time runs on in the row until it is ready.
		/// </summary>
		private void Update()
		{
			VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];
			if (chest.IsUnlocking())
			{
				labelState.text = chest.IsReady() ? I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5 : chest.GetFormattedTimeRemaining();
			}
		}

		public void OnTapped()
		{
			if (!VictoryChestManager.chestsInventory[chestIndex].IsNotEmpty())
			{
				return;
			}
			purchaseConfirmation.chestIndex = chestIndex;
			purchaseConfirmation.gameObject.SetActive(true);
			purchaseConfirmation.SetChest();
			purchaseConfirmation.transitionerForChestRoom.Hide();
			purchaseConfirmation.transitioner.Show();
		}
	}
}
