using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
	/// <summary>
	/// Moves the shine on the dragon book's rare and gold frames with the device's tilt, while
	/// enabled and on devices that have a gyroscope.
	/// </summary>
	public class GyroReflectionOffsetController : MonoBehaviour
	{
		public bool GyroscopeEnabled;
		public GameObject[] Textures = new GameObject[0];

		public void EnableGyroscope()
		{
			GyroscopeEnabled = SystemInfo.supportsGyroscope;
		}

		public void DisableGyroscope()
		{
			GyroscopeEnabled = false;
		}

		public void InitTextures(GameObject[] textures)
		{
			Textures = textures;
		}
	}
}
