/// <summary>
/// What PopupManager needs to show a popup: the name of its view, and for the popups that take
/// more, the data that their InitFromDefinition reads.
/// </summary>
public class ModalDialogDefinition
{
	public readonly string PopupName;

	public ModalDialogDefinition(string popupName)
	{
		this.PopupName = popupName;
	}

	public static ModalDialogDefinition Create(string popupName)
	{
		return new ModalDialogDefinition(popupName);
	}
}
