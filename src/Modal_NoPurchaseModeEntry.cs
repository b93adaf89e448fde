using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Entry dialog for no-purchase mode. It shows the current setting as the on or off word between
/// dashes, put in place of "{0}", and labels the button to enable or disable. The toggle button
/// replaces this popup with "ModalChildModeToggle".
/// </summary>
public class Modal_NoPurchaseModeEntry : MonoBehaviour, IModalDialog
{
	public Component_NGUI_UITransition m_transitioner;
	public UILabel m_currentSettingLabel;
	public UILabel m_toggleButtonText;

	/* present - interface endpoint */
	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		string onOff = (Game.NoPurchaseModeOn ? "- " + ScriptLocalization.Script.On + " -" : "- " + ScriptLocalization.Script.Off + " -");
		string setting = ScriptLocalization.Script.NoPurchaseMode_CurrentSetting;
		m_currentSettingLabel.text = setting.Replace("{0}", onOff);

		// The button offers the opposite of the current setting.
		m_toggleButtonText.text = (Game.NoPurchaseModeOn ? ScriptLocalization.Script.Button_Disable : ScriptLocalization.Script.Button_Enable);
	}

	public void TogglePressed()
	{
		PopupManager.Show("ModalChildModeToggle", PopupAdditionMode.REPLACE);
	}

	public void ClosePressed()
	{
		m_transitioner.Hide();
	}
}
