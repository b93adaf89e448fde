using BrataRen.MergeDragons.Components;
using UnityEngine;

/// <summary>
/// The world map's HUD: the level panel, the button home, its dialogs and the debug labels.
/// </summary>
public class WorldMap_UIEventHandler : Singleton<WorldMap_UIEventHandler>
{
	public UILabel Label_Debug_CameraText;
	public UILabel Label_Debug_CameraState;
	public Component_NGUI_LevelInfoPanel LevelInfoPanelScript;
	public Modal_TimedBundle ModalTimedBundle;
	public Modal_CRMOffer ModalCRMOffer;
	public GameObject CRMOffer_Menu;
	public GameObject DailyPassHudButton;

	/// <summary>
	/// Opens the rating dialog, which hides the button once the player has answered.
	/// </summary>
	public GameObject RateButton;

	public void Event_RateButtonClicked()
	{
		BrataRen.MergeDragons.UI.PopupManager.Show("Modal_RateApp");
	}

	public void HideRateButton()
	{
		RateButton.SetActive(false);
	}

	/// <summary>
	/// The level panel shows on the map only; entering the map shows it (Game.Request_LoadWorldMap).
	/// </summary>
	void Update()
	{
		if (!Game.InWorld)
		{
			LevelInfoPanelScript.gameObject.SetActive(false);
		}
	}

	public void Event_HomeButtonClicked()
	{
		Game.Instance.Request_LoadHome(false);
	}

	public void UnlockAllLevelsButtonClicked()
	{
		WorldMapManager.Instance.m_allLevelsUnlocked = true;
	}
}
