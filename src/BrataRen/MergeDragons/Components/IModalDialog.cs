namespace BrataRen.MergeDragons.Components
{
	/// <summary>
	/// A popup's screen: PopupManager hands it its definition when the popup is created.
	/// </summary>
	public interface IModalDialog
	{
		void InitFromDefinition(ModalDialogDefinition definition);
	}
}
