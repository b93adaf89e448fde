using UnityEngine;

/// <summary>
/// The scene's cameras: the one that looks at the camp and the one for UI effects.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public Camera MainCamera;
	public Camera VFXCamera;

	private static CameraManager instance;

	void Awake()
	{
		instance = this;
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
