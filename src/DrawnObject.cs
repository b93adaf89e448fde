using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using UnityEngine;

/// <summary>
/// An object standing on a cell of the camp's board: an egg, a dragon, anything of the object
/// sheet. The statics index every live object by GUID, by definition and by category, and tell
/// listeners when objects spawn, die, start merging or come alive.
/// </summary>
public class DrawnObject : MonoBehaviour
{
	public static readonly Dictionary<ulong, DrawnObject> GuidMap = new Dictionary<ulong, DrawnObject>();
	public static readonly Dictionary<MatchObjectDefinition, List<DrawnObject>> DrawnObjectLists = new Dictionary<MatchObjectDefinition, List<DrawnObject>>();
	public static readonly Dictionary<CategoryID, List<DrawnObject>> CategoryObjects = new Dictionary<CategoryID, List<DrawnObject>>();

	public static event Action<DrawnObject> OnObjectSpawn;
	public static event Action<DrawnObject> OnObjectDestroy;
	public static event Action<DrawnObject> OnMergeStart;
	public static event Action<DrawnObject> OnBecomeAlive;

	private static ulong nextGuid = 1;

	public ulong GUID { get; private set; }
	public MatchObjectDefinition Definition { get; private set; }
	public bool Dead { get; private set; }
	public int X { get; private set; }
	public int Y { get; private set; }
	public List<DrawnObject> MatchPartners;

	public bool IsAMonster
	{
		get { return this is Monster; }
	}

	public Monster AsMonster
	{
		get { return this as Monster; }
	}

	/// <summary>
	/// The dragon power of every dragon in the camp.
	/// </summary>
	public static int TotalDragonPower
	{
		get { return Monster.Monsters.Where(m => !m.Dead).Sum(m => m.Definition.DragonPower); }
	}

	/// <summary>
	/// Creates an object of the definition on the cell (x, y), or on the free cell nearest to it.
	/// </summary>
	public static DrawnObject Create(MatchObjectDefinition def, int x, int y)
	{
		return Create(def, x, y, 0);
	}

	private static DrawnObject Create(MatchObjectDefinition def, int x, int y, ulong guid)
	{
		Vector2 cell;
		if (!Board.Instance.TryFindFreeCell(x, y, out cell))
		{
			return null;
		}
		var go = new GameObject(def.PrefabName);
		DrawnObject obj = def.IsAMonsterDef ? go.AddComponent<Monster>() : go.AddComponent<DrawnObject>();
		obj.GUID = guid != 0 ? guid : nextGuid;
		nextGuid = Math.Max(nextGuid, obj.GUID + 1);
		obj.Definition = def;
		obj.X = (int)cell.x;
		obj.Y = (int)cell.y;
		Board.Instance.Occupy(obj.X, obj.Y, obj);
		obj.Register();
		DiscoveryChain.Discover(def);
		OnObjectSpawn?.Invoke(obj);
		return obj;
	}

	/// <summary>
	/// The object's record in the camp save.
	/// </summary>
	public static SaveData_DrawnObject Create_SaveData(DrawnObject obj)
	{
		return new SaveData_DrawnObject
		{
			guid = obj.GUID,
			prefab = obj.Definition.PrefabName,
			x = obj.X,
			y = obj.Y,
			firstName = obj.IsAMonster ? obj.AsMonster.firstName : null
		};
	}

	/// <summary>
	/// Brings back a saved object with its GUID, cell and name.
	/// </summary>
	public static DrawnObject LoadFromSave_Entity(SaveData_DrawnObject data)
	{
		DrawnObject obj = Create(MatchObjectDefinition.Definitions[data.prefab], data.x, data.y, data.guid);
		if (obj != null && obj.IsAMonster && data.firstName != null)
		{
			obj.AsMonster.FirstName = data.firstName;
		}
		return obj;
	}

	/// <summary>
	/// Shows an object of that prefab in a UI icon: a draw-only object under the icon, not part of
	/// the camp. It replaces the icon's previous object.
	/// </summary>
	public static DrawnObject CreateIcon_ForNGUI(string prefabName, Component_NGUI_DrawnObjectIcon icon, bool isEgg = false)
	{
		foreach (DrawnObject old in icon.GetComponentsInChildren<DrawnObject>(true))
		{
			old.transform.SetParent(null);
			Destroy(old.gameObject);
		}
		MatchObjectDefinition def = MatchObjectDefinition.Definitions[prefabName];
		var go = new GameObject(prefabName);
		go.transform.SetParent(icon.transform, false);
		DrawnObject obj = def.IsAMonsterDef ? go.AddComponent<Monster>() : go.AddComponent<DrawnObject>();
		obj.Definition = def;
		obj.IsIcon = true;
		return obj;
	}

	/// <summary>
	/// True for an object drawn in a UI icon rather than standing in the camp.
	/// </summary>
	public bool IsIcon { get; private set; }

	public bool HasCategory(CategoryID category)
	{
		return Definition.HasCategory(category);
	}

	/// <summary>
	/// True while the object is alive in the camp.
	/// </summary>
	public bool Verify()
	{
		return this != null && !Dead && GuidMap.ContainsKey(GUID);
	}

	public bool IsMergeableFromDragonBookUI()
	{
		return Verify();
	}

	/// <summary>
	/// Merges this object with its MatchPartners: three of a kind give one object of the next
	/// level, five give two, on this object's cell. Fewer than three, or a piece of another kind,
	/// and nothing merges. The partners are used up either way.
	/// </summary>
	public bool TryActivateMatch()
	{
		List<DrawnObject> pieces = new List<DrawnObject> { this };
		if (MatchPartners != null)
		{
			pieces.AddRange(MatchPartners);
		}
		MatchPartners = null;
		if (Definition.MatchRecipe == null || pieces.Count < 3 || pieces.Any(p => !p.Verify() || p.Definition != Definition))
		{
			return false;
		}

		int results = pieces.Count >= 5 ? 2 : 1;
		int x = X, y = Y;
		foreach (DrawnObject piece in pieces)
		{
			OnMergeStart?.Invoke(piece);
		}
		foreach (DrawnObject piece in pieces)
		{
			piece.DestroyDrawnObject();
		}
		for (int i = 0; i < results; i++)
		{
			Create(Definition.MatchRecipe.Result, x, y);
		}
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		return true;
	}

	public void DestroyDrawnObject()
	{
		if (Dead)
		{
			return;
		}
		Dead = true;
		Board.Instance.Free(X, Y, this);
		Unregister();
		OnObjectDestroy?.Invoke(this);
		Destroy(gameObject);
	}

	protected virtual void Register()
	{
		GuidMap[GUID] = this;
		if (!DrawnObjectLists.ContainsKey(Definition))
		{
			DrawnObjectLists[Definition] = new List<DrawnObject>();
		}
		DrawnObjectLists[Definition].Add(this);
		foreach (CategoryID category in Definition.Categories)
		{
			if (!CategoryObjects.ContainsKey(category))
			{
				CategoryObjects[category] = new List<DrawnObject>();
			}
			CategoryObjects[category].Add(this);
		}
	}

	protected virtual void Unregister()
	{
		GuidMap.Remove(GUID);
		DrawnObjectLists[Definition].Remove(this);
		foreach (CategoryID category in Definition.Categories)
		{
			CategoryObjects[category].Remove(this);
		}
	}

	/// <summary>
	/// Removes every object, as leaving the camp does.
	/// </summary>
	public static void ClearAll()
	{
		foreach (DrawnObject obj in GuidMap.Values.ToList())
		{
			obj.DestroyDrawnObject();
		}
	}
}
