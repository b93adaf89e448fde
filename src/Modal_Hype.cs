using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Shows a localized promotional popup only to users in the "VIPER_USER" segment, and only while
/// the stored show count is below a stored maximum. Each show increments that count and sends a
/// visible event. Hide sends a close event.
/// </summary>
public class Modal_Hype : MonoBehaviour
{
	[SerializeField] private Component_NGUI_UITransition transition;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descLabel;
	[SerializeField] private UILabel confirmLabel;

	public void Show(List<string> segments)
	{
		var currentPopupShowCount = GGServices.GetDB().GetInt("hypePopupShown");

		var maxShowCount = GGServices.GetDB().GetInt("hypePopupMaxShowCount");

		// With a shown count of 2 and a maximum of 2, the popup does not open.
		if (!segments.Contains("VIPER_USER") || currentPopupShowCount >= maxShowCount)
		{
			return;
		}

		// The title, description and confirm texts are looked up by the current language code.
		SetTitle(HypeConstants.GetTitle(LocalizationManager.CurrentLanguageCode));
		SetDesc(HypeConstants.GetDesc(LocalizationManager.CurrentLanguageCode));
		SetConfirm(HypeConstants.GetConfirm(LocalizationManager.CurrentLanguageCode));

		transition.Show();

		// increment the show-count for this user
		GGServices.GetDB().SetInt("hypePopupShown", currentPopupShowCount + 1);

		GGAnalyticsHelper.SendHypeEvent("hype", "visible");
	}

	public void Hide()
	{
		transition.Hide();

		GGAnalyticsHelper.SendHypeEvent("hype", "close");
	}

	private void SetTitle(string title)
	{
		titleLabel.text = title;
	}

	private void SetDesc(string desc)
	{
		descLabel.text = desc;
	}

	private void SetConfirm(string confirm)
	{
		confirmLabel.text = confirm;
	}
}
