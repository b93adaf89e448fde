using System.Collections;
using UnityEngine;

/// <summary>
/// Motion effects run over several frames.
/// </summary>
public class Tween : Singleton<Tween>
{
	/// <summary>
	/// Shakes the main camera by up to i_amount for i_seconds (half a second by default), then puts
	/// it back.
	/// </summary>
	public static void ShakeCamera(float i_amount, float i_seconds = 0.5f)
	{
		CameraManager cameras = CameraManager.Instance;
		if (cameras == null || cameras.MainCamera == null)
		{
			return;
		}
		Instance.StartCoroutine(shake(cameras.MainCamera.transform, i_amount, i_seconds));
	}

	private static IEnumerator shake(Transform i_camera, float i_amount, float i_seconds)
	{
		Vector3 rest = i_camera.position;
		float end = Time.time + i_seconds;
		while (Time.time < end)
		{
			i_camera.position = rest + new Vector3(Random.Range(-i_amount, i_amount), Random.Range(-i_amount, i_amount), 0f);
			yield return null;
		}
		i_camera.position = rest;
	}
}
