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

	/// <summary>
	/// The chance that a level's free reward holds the rare egg instead of the free one.
	/// </summary>
	public const float k_rareEggChance = 0.1f;

	/// <summary>
	/// What each currency can hold before any storage building adds to it.
	/// </summary>
	public static readonly Dictionary<CurrencyID, int> CurrencyBaseStorageAmounts = new Dictionary<CurrencyID, int>
	{
		{ CurrencyID.Emblems, 100 },
		{ CurrencyID.Stone, 100 }
	};

	public static bool CoinFlip()
	{
		return Chance(0.5f);
	}

	public static float Random(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	public static T RemoveRandomElement<T>(List<T> list)
	{
		T element = RandomElement(list);
		list.Remove(element);
		return element;
	}

	/// <summary>
	/// The loot table of that ID; null when there is none.
	/// </summary>
	public static LootTable TryGetLoot(string lootID)
	{
		LootTable table;
		return !string.IsNullOrEmpty(lootID) && LootTable.Tables.TryGetValue(lootID, out table) ? table : null;
	}

	/// <summary>
	/// The bounds of everything drawn under the object.
	/// </summary>
	public static Bounds GetTotalBounds(GameObject root)
	{
		Bounds bounds = new Bounds(root.transform.position, Vector3.zero);
		foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>())
		{
			bounds.Encapsulate(renderer.bounds);
		}
		return bounds;
	}

	/// <summary>
	/// Puts the particles of that prefab over a UI widget, under the parent.
	/// </summary>
	public static GameObject CreateParticlesOverUI(string prefabID, UIWidget locator, GameObject parent)
	{
		GameObject particles = CreateFromPrefab(prefabID);
		if (particles != null)
		{
			particles.transform.SetParent(parent.transform, false);
			particles.transform.position = locator.transform.position;
		}
		return particles;
	}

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
	/// Drops the object on the free cell nearest the middle of the screen and returns it. When the
	/// board is full it waits among the bring-home rewards instead, and null is returned.
	/// </summary>
	public static DrawnObject SwoopDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool i_save)
	{
		if (!obj.TryDropOnFreeCellNear(GuiManager.GetScreenCenterInWorldSpace()))
		{
			SaveLoad.AddItemToSavedBringHomeRewards(DrawnObject.Create_SaveData(obj));
			obj.DestroyDrawnObject();
			return null;
		}
		if (i_save)
		{
			BrataRen.MergeDragons.GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		return obj;
	}

	/// <summary>
	/// A new object made from the prefab, at the position; null when there is no such prefab.
	/// </summary>
	public static GameObject CreateFromPrefabAt(string prefabID, Vector3 position)
	{
		GameObject obj = CreateFromPrefab(prefabID);
		if (obj != null)
		{
			obj.transform.position = position;
		}
		return obj;
	}

	/// <summary>
	/// Scales the object evenly so that its largest side measures x.
	/// </summary>
	public static void SetLocalScaleToXOnLargestSide(GameObject obj, float x)
	{
		Bounds bounds = obj.GetComponent<Renderer>().bounds;
		float largest = Mathf.Max(bounds.size.x, bounds.size.y);
		if (largest > 0f)
		{
			obj.transform.localScale = obj.transform.localScale * (x / largest);
		}
	}

	/// <summary>
	/// Runs the action after the seconds have passed.
	/// </summary>
	public void WaitThenDo(float seconds, System.Action action)
	{
		StartCoroutine(waitThenDo(seconds, action));
	}

	private static System.Collections.IEnumerator waitThenDo(float seconds, System.Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	/// <summary>
	/// A whole number from min to max, both included.
	/// </summary>
	public static int RandomInt(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>
	/// True with the given probability (0 never, 1 always).
	/// </summary>
	public static bool Chance(float probability)
	{
		return UnityEngine.Random.value < probability;
	}

	public static T RandomElement<T>(List<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// One key, each drawn in proportion to its weight.
	/// </summary>
	public static T RandomElementWeighted<T>(Dictionary<T, float> weights)
	{
		float roll = UnityEngine.Random.value * weights.Values.Sum();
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
