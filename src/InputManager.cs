using UnityEngine;

/// <summary>
/// The player's inputs, by what they do rather than by key or touch.
/// </summary>
public static class InputManager
{
	/// <summary>
	/// True in the frame the input was given: a touch or click for the main action.
	/// </summary>
	public static bool InputJustPressed(KeyInputID i_input)
	{
		return i_input == KeyInputID.MainAction && Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// The NGUI object under the touch; null when the touch is over no widget.
	/// </summary>
	public static GameObject NGUI_TouchedObject
	{
		get { return UICamera.hoveredObject; }
	}
}

public enum KeyInputID
{
	MainAction
}
