/*
 * Runs the rate-the-app prompt, which shows a +55 reward label and a dragon icon. Each button
 * sends a UI analytics event, passes the choice to UniRate by SendMessage, records it with Track,
 * and hides the modal. Yes and No also hide the world map rate button, and Yes stacks a thank-you
 * dialog. Closing the box counts as Remind Me.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_ModalRateApp : MonoBehaviour
{
    public Component_NGUI_UITransition m_uiTransitioner;
    public UISprite m_screenBackdrop;
    public Component_NGUI_DrawnObjectIcon m_dragonIcon;
    public Component_NGUI_DrawnObjectIcon m_premiumIcon;
    public UILabel m_rewardAmountLabel;

    /// <summary>
    /// Used here only for the "+55" label text.
    /// </summary>
    private const int k_RATE_REWARD = 55;

    private void Start()
    {
        m_rewardAmountLabel.text = "+" + k_RATE_REWARD.ToString();
        GuiManager.StretchBackdropSpriteAcrossScreen(m_screenBackdrop, Singleton<UIPanelManager>.Instance.ModalPanel.transform);

        // Creates the dragon icon only when the holder has none, so a restart doesn't add another.
        if (!m_dragonIcon.HasDrawnObject)
        {
            DrawnObject.CreateIcon_ForNGUI("Dragon_Crimson_1_Root", m_dragonIcon, true);
        }
    }

    public void Show()
    {
        m_uiTransitioner.Show();
    }

    public void Hide()
    {
        m_uiTransitioner.Hide();
    }

    /// <summary>
    /// The rate button exists only on the world map; in any other state this logs an error instead.
    /// </summary>
    void HideRateButton()
    {
        if (Game.GameState == GameStateID.WorldMap)
        {
            Singleton<WorldMap_UIEventHandler>.Instance.HideRateButton();
        }
        else
        {
            GuiManager.ErrorMessage("UniRate Dialog was up and the Rate button was pressed, but we aren't in the World Map?");
        }
    }

    public void Event_Button_No()
    {
        GGAnalyticsHelper.SendUIEvent("RateApp", "No");
        HideRateButton();
        UniRate.Instance.SendMessage("UniRateUserDeclinedPrompt");
        Track.RatingPopUp_Never();
        Hide();
    }

    public void Event_Button_Yes()
    {
        GGAnalyticsHelper.SendUIEvent("RateApp", "Yes");
        HideRateButton();
        UniRate.Instance.SendMessage("UniRateUserWantToRate");
        Track.RatingPopUp_Okay();
        Hide();
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
              ScriptLocalization.Script.Dialog_Rate_Success_Title,
              ScriptLocalization.Script.Dialog_Rate_Success_Body),
              PopupAdditionMode.STACK);
    }

    public void Event_Button_RemindMe()
    {
        GGAnalyticsHelper.SendUIEvent("RateApp", "RemindMe");
        UniRate.Instance.SendMessage("UniRateUserWantRemind");
        Track.RatingPopUp_RemindMe();
        Hide();
    }

    /// <summary>
    /// Closing the box is handled exactly as Remind Me, so the prompt can come back.
    /// </summary>
    public void Event_CloseBoxPressed()
    {
        Event_Button_RemindMe();
    }
}
