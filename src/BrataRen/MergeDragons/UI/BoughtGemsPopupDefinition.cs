namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// The message shown after gems were bought: how many came with the pack, in the one-button
	/// dialog.
	/// </summary>
	public class BoughtGemsPopupDefinition : ModalGeneric1ButtonDefinition
	{
		public readonly PremiumCurrencyPackDefinition PackDefinition;

		public BoughtGemsPopupDefinition(PremiumCurrencyPackDefinition i_packDefinition)
		{
			PackDefinition = i_packDefinition;
			HeaderText = I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Title;
			BodyText = string.Format(I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Body, i_packDefinition.NumberOfGems);
			ConfirmButtonLabel = I2.Loc.ScriptLocalization.Script.Button_Okay;
		}
	}
}
