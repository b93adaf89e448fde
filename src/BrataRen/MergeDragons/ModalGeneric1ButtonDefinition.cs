/*
 * Describes a one-button message dialog built on the Modal_Dialog1ButtonPlain base. The Presets
 * class fills the fields for the common cases, and callers pass the result to PopupManager.Show,
 * as GGUtils does.
 */
using System;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// A message dialog with one button: header, body, the button's label and what runs when the
	/// button is pressed or the dialog closes.
	/// </summary>
	public class ModalGeneric1ButtonDefinition : ModalDialogDefinition
	{
		public string HeaderText;
		public string BodyText;
		public string ConfirmButtonLabel;
		public Action ConfirmCallback;
		public Action CloseCallback;
		public MatchObjectDefinition FocalObjectDefinition;
		public bool ShowRaysForFocalObject;

		public ModalGeneric1ButtonDefinition() : base("Modal_Dialog1ButtonPlain")
		{
		}

		public static class Presets
		{
			/// <summary>
			/// A null button label falls back to the localized Okay text. No close callback is set
			/// here.
			/// </summary>
			public static ModalGeneric1ButtonDefinition Simple1Button(string header, string body, string button = null, bool buttonSfx = false, MatchObjectDefinition focalObject = null, bool showRays = false, Action onConfirm = null)
			{
				return new ModalGeneric1ButtonDefinition
				{
					HeaderText = header,
					BodyText = body,
					ConfirmButtonLabel = button ?? I2.Loc.ScriptLocalization.Script.Button_Okay,
					FocalObjectDefinition = focalObject,
					ShowRaysForFocalObject = showRays,
					ConfirmCallback = onConfirm
				};
			}

			/// <summary>
			/// Builds through the first overload with no focal object and no rays, then adds the
			/// close callback, which that overload leaves unset.
			/// </summary>
			public static ModalGeneric1ButtonDefinition Simple1Button(string header, string body, string button, bool buttonSfx, Action onConfirm, Action onClose)
			{
				ModalGeneric1ButtonDefinition definition = Simple1Button(header, body, button, buttonSfx, null, false, onConfirm);
				definition.CloseCallback = onClose;
				return definition;
			}
		}
	}
}
