using UnityEngine;

/// <summary>
/// A UI icon that shows one camp object, drawn under it by DrawnObject.CreateIcon_ForNGUI.
/// </summary>
public class Component_NGUI_DrawnObjectIcon : MonoBehaviour
{
	public float IconScale = 1f;

	public bool HasDrawnObject
	{
		get { return GetComponentInChildren<DrawnObject>(true) != null; }
	}

	public void SetIconScale(float scale)
	{
		IconScale = scale;
		transform.localScale = Vector3.one * scale;
	}
}
