using UnityEngine;

/// <summary>
/// The world map's panel for the level the player picked: its name and energy cost, and the play
/// button that enters it for that energy.
/// </summary>
public class Component_NGUI_LevelInfoPanel : MonoBehaviour
{
	/// <summary>
	/// The level shown; null when none is picked.
	/// </summary>
	public string m_levelID;

	public UILabel m_levelName;
	public UILabel m_energyCost;

	public string GetCurrentLevelID()
	{
		return gameObject.activeSelf ? m_levelID : null;
	}

	public void Show(string i_levelID)
	{
		m_levelID = i_levelID;
		m_levelName.text = i_levelID;
		m_energyCost.text = LevelDataManager.LevelData[i_levelID].EnergyCost.ToString();
		gameObject.SetActive(true);
	}

	public void Event_PlayButtonClicked()
	{
		WorldMapManager.TryEnterLevelAndChargeProperEnergyCost(m_levelID, true, null, null);
	}
}
