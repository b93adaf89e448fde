/*
 * Language picker that fills a grid with one item per key of
 * LanguageManager.LocalizedLanguageNameToCode, marks the item matching the current language code
 * and highlights it. The items are built only on the first open and reused afterwards. A tap only
 * moves the highlight. Save applies the selection and closes, and cancel just closes.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;

public class Modal_LanguageSelector : MonoBehaviour, IModalDialog
{
	/// <summary>
	/// This list persists across openings, and its being non-empty is what stops
	/// AddLanguageSelections from adding the items again.
	/// </summary>
	private readonly List<LanguageSelectorItem> GridChildren = new List<LanguageSelectorItem>();
	private LanguageSelectorItem m_currentSelection;

	private bool m_needsReposition;
	public Component_NGUI_UITransition m_transitioner;
	public UIGrid m_grid;

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		AddLanguageSelections();
		SetCurrentLanguage();
		HighlightCurrentLanguage();

		// Falls back to a transition component on the same GameObject when none is assigned.
		if (m_transitioner == null)
			m_transitioner = GetComponent<Component_NGUI_UITransition>();
		m_transitioner.Show();
	}

	/// <summary>
	/// When no item matches, the previous selection is kept; on the first open that leaves it null.
	/// </summary>
	private void SetCurrentLanguage()
	{
		foreach (LanguageSelectorItem child in GridChildren)
		{
			if (child.LanguageCode == LanguageManager.CurrentLangaugeCode)
			{
				m_currentSelection = child;
				return;
			}
		}
	}

	private void AddLanguageSelections()
	{
		if (GridChildren.Count > 0)
			return;

		foreach (string languageCode in LanguageManager.LocalizedLanguageNameToCode.Keys)
		{
			GameObject child = NGUITools.AddChild(m_grid.gameObject, PrefabDB.GetPrefab("LanguageSelectorItem"));
			LanguageSelectorItem li = child.GetComponent<LanguageSelectorItem>();
			li.SetInfo(languageCode);
			GridChildren.Add(li);
		}

		// The scroll view reset runs once, on the next Update after the items are added. It
		// expects a UIScrollView on the grid's parent.
		m_needsReposition = true;
	}

	void Update()
	{
		if (m_needsReposition)
		{
			m_needsReposition = false;
			m_grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		}
	}

	private void HighlightCurrentLanguage()
	{
		foreach (LanguageSelectorItem child in GridChildren)
		{
			if (child == m_currentSelection)
			{
				child.ShowSelectionHighlight();
			}
			else
			{
				child.HideSelectionHighlight();
			}
		}
	}

	/// <summary>
	/// Nothing is applied until Event_SaveAndExit.
	/// </summary>
	public void Event_LanguageSelected(LanguageSelectorItem languageItem)
	{
		m_currentSelection = languageItem;
		HighlightCurrentLanguage();
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
	}

	public void Event_SaveAndExit()
	{
		// Passes the shown name of the language rather than its code; m_currentSelection stays
		// null if no item matched the current language and none was tapped, and then the active
		// language is kept.
		if (m_currentSelection != null)
			LanguageManager.PlayerSelectedNewLanguage(m_currentSelection.label_languageName.text);
		m_transitioner.Hide();
	}

	public void Event_CancelCloseBox()
	{
		m_transitioner.Hide();
	}
}
