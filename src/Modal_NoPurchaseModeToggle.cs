/*
 * Confirms a no-purchase mode change by asking the player to type a random four-digit code that is
 * shown as words. OnEnable builds the shared digit-word table once and generates a fresh code on
 * every enable. The header and body depend on whether purchases are currently possible. A correct
 * entry flips the mode, updates the premium button, replaces this popup with a result dialog,
 * tracks the change, plays a sound and saves. A wrong entry swaps in a new code and clears the
 * input.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Core;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.Components;

public class Modal_NoPurchaseModeToggle : MonoBehaviour
{
	public Component_NGUI_UITransition m_transitioner;

	public UILabel m_headerLabel;
	public UILabel m_bodyLabel;
	public UILabel m_codeLabel;
	public UIInput m_input;

	/// <summary>
	/// Holds the expected entry as digit characters, set by GenerateNewCode.
	/// </summary>
	private string m_code = "-1";
	/// <summary>
	/// Static, so all instances share one table built once, with the localized words in place when
	/// it was first built.
	/// </summary>
	static Dictionary<int, string> Digits = null;

	private void OnEnable()
	{
		if (Digits == null)
		{
			InitDigits();
		}

		SetInfo();
	}

	private void InitDigits()
	{
		Digits = new Dictionary<int, string>()
		{
			{1, ScriptLocalization.Script.Number_1 },
			{2, ScriptLocalization.Script.Number_2 },
			{3, ScriptLocalization.Script.Number_3 },
			{4, ScriptLocalization.Script.Number_4 },
			{5, ScriptLocalization.Script.Number_5 },
			{6, ScriptLocalization.Script.Number_6 },
			{7, ScriptLocalization.Script.Number_7 },
			{8, ScriptLocalization.Script.Number_8 },
			{9, ScriptLocalization.Script.Number_9 },
			{0, ScriptLocalization.Script.Number_0 }
		};
	}

	private void SetInfo()
	{
		m_bodyLabel.text = (!Game.CanMakePurchase() ? ScriptLocalization.Script.Dialog_NoPurchaseMode_Directions_Disable : ScriptLocalization.Script.Dialog_NoPurchaseMode_Directions_Enable);
		m_headerLabel.text = (!Game.CanMakePurchase() ? ScriptLocalization.Script.NoPurchaseMode_Disable : ScriptLocalization.Script.NoPurchaseMode_Enable);
		GenerateNewCode();
	}

	private void GenerateNewCode()
	{
		// Each drawn value serves as both a numeral in m_code and a key into Digits. Draws of 4,
		// 0, 7 and 1 give m_code "4071", and the label shows the words for those digits separated
		// by spaces.
		int code1 = Globals.RandomInt(0, Digits.Count - 1);
		int code2 = Globals.RandomInt(0, Digits.Count - 1);
		int code3 = Globals.RandomInt(0, Digits.Count - 1);
		int code4 = Globals.RandomInt(0, Digits.Count - 1);

		m_code = code1.ToString() + code2.ToString() + code3.ToString() + code4.ToString();
		m_codeLabel.text = Digits[code1] + " " + Digits[code2] + " " + Digits[code3] + " " + Digits[code4];
	}


	public void TryEnterValidCode()
	{
		// Spaces are stripped, so "4 0 7 1" typed with spaces still matches "4071".
		string entered = m_input.label.text.Replace(" ", string.Empty);

		if (entered == m_code)
		{
			ValidCodeEntered();
		}
		else
		{
			InvalidCodeEntered();
		}
	}

	private void ValidCodeEntered()
	{
		// When purchases cannot be made, a valid code turns the mode off; otherwise it turns the
		// mode on.
		if (!Game.CanMakePurchase())
		{
			DisableNoPurchaseMode();
		}
		else
		{
			EnableNoPurchaseMode();
		}
	}

	private void DisableNoPurchaseMode()
	{
		Game.NoPurchaseModeOn = false;
		BrataRen.MergeDragons.GGAnalyticsHelper.SendNoPurchaseModeEvent(Game.NoPurchaseModeOn);
		
		Singleton<Component_NGUI_PremiumPurchaseButton>.Instance.UpdateStatusForCurrentNoPurchaseMode();
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_DisableNoPurchaseMode_Title, ScriptLocalization.Script.Dialog_DisableNoPurchaseMode_Body), PopupAdditionMode.REPLACE);
		Track.SettingChanged("Child Mode", false);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
		GGSaveLoad.SaveEssentials();
	}

	private void EnableNoPurchaseMode()
	{
		Game.NoPurchaseModeOn = true;
		BrataRen.MergeDragons.GGAnalyticsHelper.SendNoPurchaseModeEvent(Game.NoPurchaseModeOn);
		
		Singleton<Component_NGUI_PremiumPurchaseButton>.Instance.UpdateStatusForCurrentNoPurchaseMode();
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_EnableNoPurchaseMode_Title, ScriptLocalization.Script.Dialog_EnableNoPurchaseMode_Body), PopupAdditionMode.REPLACE);
		Track.SettingChanged("Child Mode", true);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff);
		GGSaveLoad.SaveEssentials();
	}

	private void InvalidCodeEntered()
	{
		GenerateNewCode();
		m_input.value = string.Empty;
		// This message stays in the body until SetInfo runs again on the next enable.
		m_bodyLabel.text = ScriptLocalization.Script.NoPurchaseMode_IncorrectCode;
	}

	public void ClosePressed()
	{
		m_transitioner.Hide();
	}
}
