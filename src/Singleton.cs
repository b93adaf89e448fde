using UnityEngine;

/// <summary>
/// A MonoBehaviour of which the scene holds one: Instance finds it, or creates it on a new object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static bool Exists
	{
		get { return instance != null || FindObjectOfType<T>() != null; }
	}

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
