/// <summary>
/// Kinds of modal dialog: one or two buttons, scrollable, and purchase confirmations.
/// </summary>
public enum ModalDialogTypeID
{
	Simple_1Button,
	Scrollable_1Button,
	Simple_2Button,
	PurchaseConfirmation,
	StarterPackPurchaseConfirmation
}
