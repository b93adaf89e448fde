using UnityEngine;

/// <summary>
/// The text that rides along a progress meter.
/// </summary>
public class Component_ProgressMeterRider : MonoBehaviour
{
	public UILabel OptionalLabel_1;
}
