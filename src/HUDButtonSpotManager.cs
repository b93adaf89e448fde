using UnityEngine;

/// <summary>
/// Which of the HUD's side buttons show: the daily pass button shows while the pass has days left.
/// </summary>
public class HUDButtonSpotManager : Singleton<HUDButtonSpotManager>
{
	void Start()
	{
		UpdateButtonVisibility();
	}

	public void UpdateButtonVisibility()
	{
		GameObject dailyPassButton = Component_NGUI_DailyPassHudButton.DailyPassButtonObj;
		if (dailyPassButton != null)
		{
			dailyPassButton.SetActive(DailyPass.DaysLeft > 0);
		}
	}
}
