using UnityEngine;

/// <summary>
/// Popup explaining the mystic cloud lock. Start draws the lock image and how-to icons, skipping
/// any slot that already holds an object. Show finds the transition on the same GameObject on first
/// use and runs it.
/// </summary>
public class Modal_MysticCloudLock : MonoBehaviour
{
	public Component_NGUI_DrawnObjectIcon m_drawnIcon_lock;
	public Component_NGUI_DrawnObjectIcon m_drawnIcon_howTo;

	private Component_NGUI_UITransition m_transitioner;

	public void Show()
	{
		if (m_transitioner == null)
			m_transitioner = GetComponent<Component_NGUI_UITransition>();

		m_transitioner.Show();
	}

	public void Hide()
	{
		m_transitioner.Hide();
	}

	private void Start()
	{
		if (!m_drawnIcon_lock.HasDrawnObject)
		{
			const string prefabName = "MysticCloud_LockAndCloudsImage";
			DrawnObject.CreateIcon_ForNGUI(prefabName, m_drawnIcon_lock, false);
		}

		if (!m_drawnIcon_howTo.HasDrawnObject)
		{
			const string prefabName = "MysticCloud_HowToUnlock";
			DrawnObject.CreateIcon_ForNGUI(prefabName, m_drawnIcon_howTo, false);
		}
	}
}
