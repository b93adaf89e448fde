using UnityEngine;

/// <summary>
/// The world map's panel for the level the player picked.
/// </summary>
public class Component_NGUI_LevelInfoPanel : MonoBehaviour
{
	/// <summary>
	/// The level shown; null when none is picked.
	/// </summary>
	public string m_levelID;

	public string GetCurrentLevelID()
	{
		return gameObject.activeSelf ? m_levelID : null;
	}
}
