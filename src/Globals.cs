using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-wide effects. Effects are drawn by the engine, which this build does not have: they are
/// counted and not seen.
/// </summary>
public class Globals : Singleton<Globals>
{
	/// <summary>
	/// NGUI colour markup that turns a dialog's text red.
	/// </summary>
	public const string k_defaultDialogTextColorRed = "[b02e36]";

	public int FireworksPlayed;

	public void PlayFireworks(int count)
	{
		FireworksPlayed += count;
	}

	/// <summary>
	/// A new object made from the prefab of that ID; null when there is no such prefab.
	/// </summary>
	public static GameObject CreateFromPrefab(string prefabID)
	{
		GameObject prefab = PrefabDB.GetPrefab(prefabID);
		return prefab == null ? null : Instantiate(prefab);
	}

	/// <summary>
	/// The member of the enum with that name; throws for an unknown name.
	/// </summary>
	public static T GetEnumValue<T>(string name)
	{
		return (T)System.Enum.Parse(typeof(T), name);
	}

	public static void LogUnityMessage(string message)
	{
		Debug.Log(message);
	}

	/// <summary>
	/// Drops the object on the free cell nearest where it is drawn, with the particles on it. An
	/// object on the board always has its own cell to keep, so it never needs the orb.
	/// </summary>
	public static void JumpDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool i_playSound, GameObject particles, bool i_animate, bool i_save)
	{
		obj.MoveToFreeCellNear(obj.Position2D);
		obj.AttachParticles(particles, 1f);
		if (i_save)
		{
			BrataRen.MergeDragons.GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
	}

	/// <summary>
	/// Moves the object from where it is drawn to the cell, or to the free cell nearest it.
	/// </summary>
	public static void SwoopDropToMetaCell(DrawnObject obj, Vector2? cell, Vector2 from)
	{
		obj.SetDrawnPosition(from);
		obj.MoveToFreeCellNear(cell ?? from);
	}

	public static void SwoopDropToFreeMetaCell(DrawnObject obj)
	{
		obj.MoveToFreeCellNear(obj.Position2D);
	}

	/// <summary>
	/// A whole number from min to max, both included.
	/// </summary>
	public static int RandomInt(int min, int max)
	{
		return Random.Range(min, max + 1);
	}

	/// <summary>
	/// True with the given probability (0 never, 1 always).
	/// </summary>
	public static bool Chance(float probability)
	{
		return Random.value < probability;
	}

	public static T RandomElement<T>(List<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// One key, each drawn in proportion to its weight.
	/// </summary>
	public static T RandomElementWeighted<T>(Dictionary<T, float> weights)
	{
		float roll = Random.value * weights.Values.Sum();
		foreach (KeyValuePair<T, float> pair in weights)
		{
			roll -= pair.Value;
			if (roll < 0f)
			{
				return pair.Key;
			}
		}
		return weights.Keys.Last(key => weights[key] > 0f);
	}
}
