/*
 * Resolves the Daily Pass HUD button from the UI handler that fits the current mode, world map or
 * level/home, and returns null elsewhere. Pressing it shows the daily gems dialog, which may grant
 * gems, then refreshes HUD button visibility.
 */
using UnityEngine;

public class Component_NGUI_DailyPassHudButton : MonoBehaviour
{
    public static GameObject DailyPassButtonObj
    {
        get
        {
            if (Game.InWorld)
            {
                return Singleton<WorldMap_UIEventHandler>.Instance.DailyPassHudButton;
            }

            if (Game.InLevelOrHome)
            {
                return Singleton<InLevel_UIEventHandler>.Instance.DailyPassHudButton;
            }

            return null;
        }
    }

    public void Pressed()
    {
        DailyPass.ShowDailyGemsCollectedDialogAndTryGiveGems();
        Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
    }

    public void Show()
    {
    }

}
