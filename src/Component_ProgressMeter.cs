using UnityEngine;

/// <summary>
/// A progress bar shown over a camp object (DrawnObject.AttachProgressBar puts it there).
/// </summary>
public class Component_ProgressMeter : MonoBehaviour
{
	public UISlider ProgressBarSlider;

	public GameObject ProgressBar
	{
		get { return gameObject; }
	}
}
