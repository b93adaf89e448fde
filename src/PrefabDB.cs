using System;
using UnityEngine;

/// <summary>
/// The game's prefabs by ID, loaded through Resources; null for an ID that has no prefab.
/// </summary>
public static class PrefabDB
{
	public static GameObject GetPrefab(string i_id)
	{
		return Resources.Load<GameObject>(i_id);
	}

	/// <summary>
	/// Hands the prefab to the callback once it is loaded; prefabs load at once here.
	/// </summary>
	public static void GetPrefabAsync<T>(string i_id, Action<T> i_callback) where T : UnityEngine.Object
	{
		i_callback(Resources.Load<T>(i_id));
	}
}
