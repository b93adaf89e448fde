using UnityEngine;

/// <summary>
/// A text shown in the world, such as the label over a camp object.
/// </summary>
public class Localization_TextObjectToggler : MonoBehaviour
{
	public UILabel Label;

	public string GetText()
	{
		return Label.text;
	}

	/// <summary>
	/// Shows the text between the prefix and the suffix.
	/// </summary>
	public void SetText(string text, string prefix, string suffix)
	{
		Label.text = prefix + text + suffix;
	}
}
