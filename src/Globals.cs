using UnityEngine;

/// <summary>
/// Scene-wide effects. Effects are drawn by the engine, which this build does not have: they are
/// counted and not seen.
/// </summary>
public class Globals : Singleton<Globals>
{
	/// <summary>
	/// NGUI colour markup that turns a dialog's text red.
	/// </summary>
	public const string k_defaultDialogTextColorRed = "[b02e36]";

	public int FireworksPlayed;

	public void PlayFireworks(int count)
	{
		FireworksPlayed += count;
	}
}
