using System;

namespace BrataRen.MergeDragons.Components
{
	/// <summary>
	/// The purchase confirmation dialog: what is bought (header, body, the object shown), its price
	/// in a currency, and what runs when the purchase is confirmed or the dialog closes.
	/// </summary>
	public class ModalConfirmPurchaseDefinition : ModalDialogDefinition
	{
		public string HeaderText;
		public string BodyText;
		public CurrencyID CurrencyType;
		public int Cost;
		public bool ObscureScreen;
		public MatchObjectDefinition FocalObjectDefinition;
		public bool ShowRaysForFocalObject;
		public Action ConfirmCallback;
		public Action CloseCallback;

		public ModalConfirmPurchaseDefinition() : base("Modal_ConfirmPurchase")
		{
		}
	}
}
