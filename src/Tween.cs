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

	/// <summary>
	/// The short jolt of something heavy landing.
	/// </summary>
	public static void ShakeCamera_VerticalImpact()
	{
		ShakeCamera(0.1f, 0.3f);
	}

	/// <summary>
	/// Grows the object by i_amount and brings it back to its size at rest over i_seconds; the
	/// name tells the tween apart from others on the object.
	/// </summary>
	public static void PunchScale(DrawnObject i_obj, string i_name, float i_amount, float i_seconds)
	{
		Instance.StartCoroutine(punch(i_obj, i_amount, i_seconds));
	}

	private static IEnumerator punch(DrawnObject i_obj, float i_amount, float i_seconds)
	{
		float start = Time.time;
		while (i_obj != null && Time.time < start + i_seconds)
		{
			i_obj.transform.localScale = Vector3.one * (1f + (i_amount - 1f) * (1f - (Time.time - start) / i_seconds));
			yield return null;
		}
		if (i_obj != null)
		{
			i_obj.RestoreLocalScale();
		}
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
