/// <summary>
/// What PopupManager needs to show a popup: the name of its view, and for the popups that take
/// more, the data that their InitFromDefinition reads.
/// </summary>
public class ModalDialogDefinition
{
	public readonly string PopupName;

	/// <summary>
	/// A persisting popup stays open under one that is shown in its place.
	/// </summary>
	public bool Persist { get; private set; }

	/// <summary>
	/// Whether a tap outside the popup closes it.
	/// </summary>
	public bool ExternalTapClose { get; private set; } = true;

	public ModalDialogDefinition(string popupName)
	{
		this.PopupName = popupName;
	}

	public static ModalDialogDefinition Create(string popupName)
	{
		return new ModalDialogDefinition(popupName);
	}

	public ModalDialogDefinition SetPersist(bool i_persist)
	{
		Persist = i_persist;
		return this;
	}

	public ModalDialogDefinition SetExternalTapClose(bool i_externalTapClose)
	{
		ExternalTapClose = i_externalTapClose;
		return this;
	}

	public static class Presets
	{
		public static BrataRen.MergeDragons.Components.ModalConfirmPurchaseDefinition PurchaseConfirmation(string header, string body, CurrencyID currency, int cost, bool obscureScreen, MatchObjectDefinition focalObject, bool showRays, System.Action onConfirm, System.Action onClose)
		{
			return new BrataRen.MergeDragons.Components.ModalConfirmPurchaseDefinition
			{
				HeaderText = header,
				BodyText = body,
				CurrencyType = currency,
				Cost = cost,
				ObscureScreen = obscureScreen,
				FocalObjectDefinition = focalObject,
				ShowRaysForFocalObject = showRays,
				ConfirmCallback = onConfirm,
				CloseCallback = onClose
			};
		}
	}
}
