using UnityEngine;

/// <summary>
/// The scene's cameras: the one that looks at the camp and the one for UI effects.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public Camera MainCamera;
	public Camera VFXCamera;

	private static CameraManager instance;

	private DrawnObject m_followTarget;
	private Vector3 m_centerOffset;

	void Awake()
	{
		instance = this;
	}

	public static CameraManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Keeps the camp camera centred on the object; i_smooth pans there rather than jumping, which
	/// is not drawn here.
	/// </summary>
	public void SetFollowTarget(DrawnObject target, bool i_smooth)
	{
		m_followTarget = target;
	}

	/// <summary>
	/// Moves the point the camera centres on away from the screen edges that UI covers.
	/// </summary>
	public void SetCameraCenterOffset(float left, float right, float top, float bottom)
	{
		m_centerOffset = new Vector3((left - right) / 2f, (bottom - top) / 2f, 0f);
	}

	void LateUpdate()
	{
		if (m_followTarget != null && MainCamera != null)
		{
			Vector3 point = m_followTarget.transform.position + m_centerOffset;
			MainCamera.transform.position = new Vector3(point.x, point.y, MainCamera.transform.position.z);
		}
	}

	public static Camera Camera
	{
		get { return instance.MainCamera; }
	}

	public static Camera UIVFX_Camera
	{
		get { return instance.VFXCamera; }
	}
}
