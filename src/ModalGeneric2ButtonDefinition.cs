/*
 * Builds the data for the two-button question popup, which PopupManager opens under the view name
 * Modal_Dialog2Button. The Presets overloads fill its fields in one step, and the shorter overload
 * forwards to the longer one with the localized Cancel label and no cancel or close callback.
 */
using System;

/// <summary>
/// A question dialog with a confirm and a cancel button, and what runs for each and on close.
/// </summary>
public class ModalGeneric2ButtonDefinition : ModalDialogDefinition
{
	public string HeaderText;
	public string BodyText;
	public string ConfirmButtonLabel;
	public string CancelButtonLabel;
	public Action ConfirmCallback;
	public Action CancelCallback;
	public Action CloseCallback;
	public MatchObjectDefinition FocalObjectDefinition;
	public bool ShowRaysForFocalObject;

	/// <summary>
	/// The base constructor fixes the popup name, so every instance of this class opens the same
	/// view.
	/// </summary>
	public ModalGeneric2ButtonDefinition() : base("Modal_Dialog2Button")
	{
	}

	public static class Presets
	{
		public static ModalGeneric2ButtonDefinition Simple2Button(string header, string body, string confirmButton, bool buttonSfx, Action onConfirm)
		{
			// The two nulls fill onCancel and onClose by position; buttonSfx lands in the slot
			// after them.
			return Simple2Button(header, body, confirmButton, I2.Loc.ScriptLocalization.Script.Button_Cancel, onConfirm, null, null, buttonSfx);
		}

		public static ModalGeneric2ButtonDefinition Simple2Button(string header, string body, string confirmButton, string cancelButton, Action onConfirm, Action onCancel = null, Action onClose = null, bool buttonSfx = false, bool showRays = false, MatchObjectDefinition focalObject = null)
		{
			return new ModalGeneric2ButtonDefinition
			{
				HeaderText = header,
				BodyText = body,
				ConfirmButtonLabel = confirmButton,
				CancelButtonLabel = cancelButton,
				ConfirmCallback = onConfirm,
				CancelCallback = onCancel,
				CloseCallback = onClose,
				FocalObjectDefinition = focalObject,
				ShowRaysForFocalObject = showRays
			};
		}
	}
}
