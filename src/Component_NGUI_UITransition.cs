using BrataRen.MergeDragons.UI;
using UnityEngine;

/// <summary>
/// Shows and hides a screen's object. A popup that hides tells PopupManager, which closes it when it
/// is on top.
/// </summary>
public class Component_NGUI_UITransition : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		PopupManager.OnHidden(gameObject);
	}

	/// <summary>
	/// Hides the screen; i_immediate skips the closing animation, which is not drawn here.
	/// </summary>
	public void HideWithParams(bool i_immediate)
	{
		Hide();
	}
}
