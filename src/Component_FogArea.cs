using UnityEngine;

/// <summary>
/// A fogged part of the board; unfogging hides the fog.
/// </summary>
public class Component_FogArea : MonoBehaviour
{
	public bool m_fogged = true;

	public void DEBUG_UnfogInstantly()
	{
		m_fogged = false;
		gameObject.SetActive(false);
	}
}
