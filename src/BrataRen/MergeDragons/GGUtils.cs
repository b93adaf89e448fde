using BrataRen.MergeDragons.UI;
using I2.Loc;

namespace BrataRen.MergeDragons
{
	public static class GGUtils
	{
		/// <summary>
		/// Tells the player what a CRM gift granted, in the one-button dialog on top of the open
		/// popups.
		/// </summary>
		public static void ShowGemsAwardedPopup(int i_gems, int i_emblems, int i_stones, bool i_gemPack30DayPurchased)
		{
			string body = string.Format(ScriptLocalization.Get("Script/Dialog_GiftAwarded_Body"), i_gems, i_emblems, i_stones);
			if (i_gemPack30DayPurchased)
			{
				body += "\n" + ScriptLocalization.Get("Script/Dialog_GiftAwarded_GemPack");
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Get("Script/Dialog_GiftAwarded_Title"), body), PopupAdditionMode.STACK);
		}
	}
}
