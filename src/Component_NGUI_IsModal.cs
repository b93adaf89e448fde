using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a popup as modal. While one such popup is enabled, popups that ask AreAnyPopupsShowing
/// wait.
/// </summary>
public class Component_NGUI_IsModal : MonoBehaviour
{
	private static readonly HashSet<Component_NGUI_IsModal> s_showing = new HashSet<Component_NGUI_IsModal>();

	void OnEnable()
	{
		s_showing.Add(this);
	}

	void OnDisable()
	{
		s_showing.Remove(this);
	}

	public static bool AreAnyPopupsShowing()
	{
		return s_showing.Count > 0;
	}
}
