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
		DrawnObject obj = build(def, guid);
		obj.placeOn(cell);
		return obj;
	}

	/// <summary>
	/// Creates an object of that prefab off the board, at depth i_z under the parent: it joins the
	/// camp when it is dropped on a cell (Globals' swoops).
	/// </summary>
	public static DrawnObject Create(string prefabName, Transform parent = null, float i_z = 0f)
	{
		DrawnObject obj = build(MatchObjectDefinition.Definitions[prefabName], 0);
		obj.transform.SetParent(parent, false);
		obj.SetLocalRootPosition(0f, 0f, i_z);
		return obj;
	}

	/// <summary>
	/// The object, from the prefab's view where there is one, with its renderer.
	/// </summary>
	private static DrawnObject build(MatchObjectDefinition def, ulong guid)
	{
		GameObject prefab = PrefabDB.GetPrefab(def.PrefabName);
		var go = prefab != null ? Instantiate(prefab) : new GameObject();
		go.name = def.PrefabName;
		go.AddComponent<Renderer>();
		DrawnObject obj = def.IsAMonsterDef ? go.AddComponent<Monster>() : go.GetComponent<DrawnObject>() ?? go.AddComponent<DrawnObject>();
		obj.CustomLootBundle = new LootBundle();
		obj.GUID = guid != 0 ? guid : nextGuid;
		nextGuid = Math.Max(nextGuid, obj.GUID + 1);
		obj.Definition = def;
		return obj;
	}

	private bool m_onBoard;

	/// <summary>
	/// Puts the object on the free cell and into the camp.
	/// </summary>
	private void placeOn(Vector2 cell)
	{
		X = (int)cell.x;
		Y = (int)cell.y;
		transform.SetParent(null, false);
		transform.position = cell;
		Board.Instance.Occupy(X, Y, this);
		if (!m_onBoard)
		{
			m_onBoard = true;
			Register();
			DiscoveryChain.Discover(Definition);
			AttachBehaviours();
			OnObjectSpawn?.Invoke(this);
		}
	}

	/// <summary>
	/// Drops the object on the free cell nearest the point; false when the board is full.
	/// </summary>
	public bool TryDropOnFreeCellNear(Vector2 point)
	{
		Board.Instance.Free(X, Y, this);
		Vector2 near = Board.CellAt(point);
		Vector2 cell;
		if (!Board.Instance.TryFindFreeCell((int)near.x, (int)near.y, out cell))
		{
			if (m_onBoard)
			{
				Board.Instance.Occupy(X, Y, this);
			}
			return false;
		}
		placeOn(cell);
		return true;
	}

	/// <summary>
	/// Creates an object of that prefab on the free cell nearest the point, raised by i_yOffset,
	/// holding the loot prefab.
	/// </summary>
	public static DrawnObject CreateAndSwoopAndSetCustomLootBundle(string prefabName, Vector3 point, string lootPrefab, GameObject particles, bool i_playSound, float i_yOffset)
	{
		DrawnObject obj = CreateInFreeCell(prefabName, particles, i_playSound, true, false, point, i_yOffset);
		if (obj != null)
		{
			obj.CustomLootBundle.AddLoot(lootPrefab);
		}
		return obj;
	}

	/// <summary>
	/// Destroys the object and creates one of the definition on its cell.
	/// </summary>
	public DrawnObject DestroyAndReplaceWith(MatchObjectDefinition def)
	{
		int x = X, y = Y;
		DestroyDrawnObject();
		return Create(def, x, y);
	}

	public string GUID_String
	{
		get { return GUID.ToString(); }
	}

	public Vector3 DrawnCenter
	{
		get { return transform.position; }
	}

	public void SetRootPosition(float x, float y, float z)
	{
		transform.position = new Vector3(x, y, z);
	}

	public void SetLocalRootPosition(float x, float y, float z)
	{
		transform.localPosition = new Vector3(x, y, z);
	}

	/// <summary>
	/// The depth that draws objects lower on the board in front of those above them.
	/// </summary>
	public float GetProperZDepth()
	{
		return Y * 0.01f;
	}

	public void UpdateZ()
	{
		SetRootPosition(transform.position.x, transform.position.y, GetProperZDepth());
	}

	/// <summary>
	/// Makes the object one that is only drawn, as a picture inside another: it never joins the camp.
	/// </summary>
	public void InitAsDrawOnly()
	{
		IsIcon = true;
	}

	/// <summary>
	/// Nothing is selected in this build: there is no selection to clear.
	/// </summary>
	public void Deselect()
	{
	}

	/// <summary>
	/// Shows over the object that a tap opens it.
	/// </summary>
	public void ShowConfirmationPopup()
	{
		SetLabel(I2.Loc.ScriptLocalization.Get("Script/TapToOpen"));
	}

	/// <summary>
	/// A tap on the object in the camp runs its definition's tap behaviour: a custom call of the
	/// progression dupe controller, with the object. An object without one opens what it holds.
	/// </summary>
	void OnClick()
	{
		if (!IsIcon && Verify() && Definition.TapBehavior != null)
		{
			Singleton<GGProgressionDupeController>.Instance.SendMessage(Definition.TapBehavior, this);
		}
		else if (!IsIcon && Verify() && !Locked)
		{
			openLoot();
		}
	}

	/// <summary>
	/// Drops an orb's treasures and the loot bundle on the free cells nearest the object (a record
	/// keeps its own loot); what finds no free cell stays inside. An orb stays, any other object that
	/// held loot is used up once it is empty. The camp is saved.
	/// </summary>
	private void openLoot()
	{
		LootOrb orb = GetComponent<LootOrb>();
		if (!CustomLootBundle.HasLoot && (orb == null || orb.Treasures.Count == 0))
		{
			return;
		}
		orb?.Treasures.RemoveAll(prefab => CreateAtPointAndSwoopToFreeCell(prefab, Position2D) != null);
		CustomLootBundle.PrefabLoot.RemoveAll(prefab => CreateAtPointAndSwoopToFreeCell(prefab, Position2D) != null);
		CustomLootBundle.InstanceLoot.RemoveAll(record =>
		{
			record.x = X;
			record.y = Y;
			return LoadFromSave_Entity(record) != null;
		});
		if (orb == null && !CustomLootBundle.HasLoot)
		{
			DestroyDrawnObject();
		}
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	/// <summary>
	/// A glass case starts its offer, or shows its bought copy, once it is set up with its loot.
	/// </summary>
	void Start()
	{
		if (IsIcon || !m_onBoard)
		{
			return;
		}
		if (HasCategory(CategoryID.ProgressionDupeCase))
		{
			Singleton<GGProgressionDupeController>.Instance.OnProgressionDupeCaseCreation(this);
		}
		else if (HasCategory(CategoryID.ProgressionDupeCasePurchased))
		{
			Singleton<GGProgressionDupeController>.Instance.OnProgressionDupeCasePurchasedCreation(this);
		}
	}

	/// <summary>
	/// The behaviours that the object's data gives it: spawning around itself, drifting on the wind.
	/// </summary>
	private void AttachBehaviours()
	{
		if (Definition.SpawnDefinition != null)
		{
			m_spawnChargesLeft = Definition.SpawnDefinition.SpawnCycleCharges;
			gameObject.AddComponent<Component_Spawner>().Init(this);
		}
		if (Definition.WindSpeed > 0f)
		{
			gameObject.AddComponent<Component_WindCarried>().Init(Definition.WindSpeed);
		}
	}

	/// <summary>
	/// Creates an object of that prefab on the free cell nearest the world point.
	/// </summary>
	public static DrawnObject CreateAtPointAndSwoopToFreeCell(string prefabName, Vector2 point)
	{
		Vector2 cell = Board.CellAt(point);
		return Create(MatchObjectDefinition.Definitions[prefabName], (int)cell.x, (int)cell.y);
	}

	/// <summary>
	/// Creates an object of that prefab on the free cell nearest the world point, raised by
	/// i_yOffset, with the particles on it; i_save saves the camp. Sound and the drop animation are
	/// not played here.
	/// </summary>
	public static DrawnObject CreateInFreeCell(string prefabName, GameObject particles, bool i_playSound, bool i_animate, bool i_save, Vector3 point, float i_yOffset = 0f, bool i_locked = false)
	{
		DrawnObject obj = CreateAtPointAndSwoopToFreeCell(prefabName, point + new Vector3(0f, i_yOffset, 0f));
		if (obj != null)
		{
			obj.AttachParticles(particles, 1f);
			obj.Locked = i_locked;
		}
		if (i_save)
		{
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		return obj;
	}

	/// <summary>
	/// Every object in the camp.
	/// </summary>
	public static List<DrawnObject> GetAllDrawnObjects()
	{
		return GuidMap.Values.ToList();
	}

	private static int s_cheatDragonPower;

	/// <summary>
	/// The camp's dragon power: its dragons' power plus what a cheat added.
	/// </summary>
	public static int GetCampDragonPower()
	{
		return TotalDragonPower + s_cheatDragonPower;
	}

	/// <summary>
	/// Makes the camp's dragon power read the given value with the dragons it has now.
	/// </summary>
	public static void CheatDragonPowerTo(int power)
	{
		s_cheatDragonPower = power - TotalDragonPower;
	}

	/// <summary>
	/// The record of a new object of that definition, not yet in the camp.
	/// </summary>
	public static SaveData_DrawnObject Create_SaveData(MatchObjectDefinition def)
	{
		return new SaveData_DrawnObject { prefab = def.PrefabName };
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
			firstName = obj.IsAMonster ? obj.AsMonster.firstName : null,
			m_exists_customLootBundle = obj.CustomLootBundle.HasLoot,
			m_customLootData = obj.CustomLootBundle.HasLoot ? obj.CustomLootBundle.GetSaveDataObject() : null,
			spawnChargesLeft = obj.Definition.SpawnDefinition != null ? obj.m_spawnChargesLeft : (int?)null,
			m_objectLabel = obj.GetComponent<Component_ObjectLabel>() != null ? obj.GetComponent<Component_ObjectLabel>().GetSaveDataObject() : null,
			orbTreasures = obj.GetComponent<LootOrb>() != null ? new List<string>(obj.GetComponent<LootOrb>().Treasures) : null
		};
	}

	/// <summary>
	/// The object's record, as it is saved to be brought home.
	/// </summary>
	public SaveData_DrawnObject GetSaveDataObject()
	{
		return Create_SaveData(this);
	}

	/// <summary>
	/// Brings back a saved object with its GUID, cell and name; i_save saves the camp with it.
	/// </summary>
	public static DrawnObject LoadFromSave_Entity(SaveData_DrawnObject data, bool i_save)
	{
		DrawnObject obj = LoadFromSave_Entity(data);
		if (obj != null && i_save)
		{
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		return obj;
	}

	public static DrawnObject LoadFromSave_Entity(SaveData_DrawnObject data)
	{
		DrawnObject obj = Create(MatchObjectDefinition.Definitions[data.prefab], data.x, data.y, data.guid);
		if (obj == null)
		{
			return null;
		}
		obj.LoadedFromSave = true;
		if (obj.IsAMonster && data.firstName != null)
		{
			obj.AsMonster.FirstName = data.firstName;
		}
		if (data.spawnChargesLeft != null)
		{
			obj.m_spawnChargesLeft = data.spawnChargesLeft.Value;
		}
		if (data.m_objectLabel != null)
		{
			obj.SetLabel(data.m_objectLabel.m_labelText);
		}
		if (data.m_exists_customLootBundle)
		{
			obj.CustomLootBundle = LootBundle.FromSaveData(data.m_customLootData);
		}
		if (data.orbTreasures != null)
		{
			obj.gameObject.AddComponent<LootOrb>().Treasures.AddRange(data.orbTreasures);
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
	/// As above; the draw-order arguments matter only to the engine's renderer, which this build
	/// does not have.
	/// </summary>
	public static DrawnObject CreateIcon_ForNGUI(string prefabName, Component_NGUI_DrawnObjectIcon icon, bool isEgg, bool i_scaleToFit, RenderQueueModifierID i_renderQueue, bool i_transferSortOrder, SortOrderTransferTypeID i_sortOrderType)
	{
		return CreateIcon_ForNGUI(prefabName, icon, isEgg);
	}

	/// <summary>
	/// Where the object is drawn in the world.
	/// </summary>
	public Vector2 Position2D
	{
		get { return transform.position; }
	}

	public void SetDrawnPosition(Vector3 position)
	{
		transform.position = position;
	}

	/// <summary>
	/// Moves the object to the free cell nearest the world point; its own cell counts as free.
	/// </summary>
	public void MoveToFreeCellNear(Vector2 point)
	{
		Board.Instance.Free(X, Y, this);
		Vector2 near = Board.CellAt(point);
		Vector2 cell;
		if (Board.Instance.TryFindFreeCell((int)near.x, (int)near.y, out cell))
		{
			X = (int)cell.x;
			Y = (int)cell.y;
		}
		Board.Instance.Occupy(X, Y, this);
		transform.position = new Vector2(X, Y);
	}

	/// <summary>
	/// Puts a copy of the particles prefab on the object at that scale, counted by
	/// CriticalMassRemoval so that too many at once are all cleared; nothing for a null prefab.
	/// </summary>
	public void AttachParticles(GameObject prefab, float scale)
	{
		if (prefab == null)
		{
			return;
		}
		GameObject particles = Instantiate(prefab, transform);
		particles.transform.localScale = Vector3.one * scale;
		CriticalMassRemoval removal = particles.AddComponent<CriticalMassRemoval>();
		removal.m_removalType = MassRemovalTypeID.MiscParticles;
		removal.m_objectToRemoveForOptimization = particles;
	}

	/// <summary>
	/// A locked object (a bundle or a chest not paid for yet) opens only once its lock is removed.
	/// </summary>
	public bool Locked;

	/// <summary>
	/// The bar over the object that shows its unlock progress.
	/// </summary>
	[NonSerialized] public GameObject ProgressBar;

	/// <summary>
	/// Opens the lock; i_save saves the camp then.
	/// </summary>
	public bool TryRemoveLock(bool i_save = false)
	{
		if (!Locked)
		{
			return false;
		}
		Locked = false;
		if (i_save)
		{
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		return true;
	}

	/// <summary>
	/// What the object gives when it is opened.
	/// </summary>
	public LootBundle CustomLootBundle = new LootBundle();

	/// <summary>
	/// Shows the text over the object, in a label made the first time.
	/// </summary>
	public void SetLabel(string text)
	{
		Component_ObjectLabel label = GetComponent<Component_ObjectLabel>();
		if (label == null)
		{
			Component_ObjectLabel.Create(this, text);
		}
		else
		{
			label.SetLabel(text);
		}
	}

	private Vector3 m_restingScale = Vector3.one;

	/// <summary>
	/// Makes the object's scale at rest bigger or smaller by the factor.
	/// </summary>
	public void ScaleRestingScale(float factor)
	{
		m_restingScale = m_restingScale * factor;
	}

	/// <summary>
	/// Puts the object back at its scale at rest.
	/// </summary>
	public void RestoreLocalScale()
	{
		transform.localScale = m_restingScale;
	}

	/// <summary>
	/// Sells the object: it leaves the camp. A locked object is sold only when i_force is set;
	/// i_save saves the camp. False when nothing was sold.
	/// </summary>
	public bool TrySell(bool i_force, bool i_save)
	{
		if (!Verify() || (Locked && !i_force))
		{
			return false;
		}
		DestroyDrawnObject();
		if (i_save)
		{
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
		return true;
	}

	public bool HasProgressMeter
	{
		get { return ProgressBar != null; }
	}

	public Component_ProgressMeter GetProgressBar()
	{
		return ProgressBar == null ? null : ProgressBar.GetComponent<Component_ProgressMeter>();
	}

	/// <summary>
	/// Puts a progress meter of that prefab over the object, i_yOffset above it, under the parent
	/// (the object itself by default); i_flipped only changes how it is drawn.
	/// </summary>
	public Component_ProgressMeter AttachProgressBar(string prefabName, bool i_flipped = false, float i_yOffset = 0f, GameObject i_parent = null)
	{
		DetachProgressBar();
		ProgressBar = Globals.CreateFromPrefab(prefabName);
		ProgressBar.transform.SetParent((i_parent != null ? i_parent : gameObject).transform, false);
		ProgressBar.transform.position = transform.position + new Vector3(0f, i_yOffset, 0f);
		return GetProgressBar();
	}

	public void DetachProgressBar()
	{
		if (ProgressBar != null)
		{
			Destroy(ProgressBar);
			ProgressBar = null;
		}
	}

	public DeathReasonID DeathReason { get; private set; }

	/// <summary>
	/// Kills the object for that reason; false when it is not alive in the camp.
	/// </summary>
	public bool TrySetToDying(DeathReasonID reason)
	{
		if (!Verify())
		{
			return false;
		}
		DeathReason = reason;
		DestroyDrawnObject();
		return true;
	}

	/// <summary>
	/// The object as a dragons' home: itself for a monster house, else null.
	/// </summary>
	public DrawnObject Home
	{
		get { return HasCategory(CategoryID.MonsterHouse) ? this : null; }
	}

	/// <summary>
	/// Wakes the dragons resting in this home: a dragon rests only inside its home, so they leave it.
	/// </summary>
	public void SpedUp_WakeAllDragons()
	{
		EjectAllMonstersWithoutRest();
	}

	public void EjectAllMonstersWithoutRest()
	{
		foreach (Monster monster in Monster.Monsters.Where(m => m.Home == this).ToList())
		{
			monster.TryEjectFromHome();
		}
	}

	/// <summary>
	/// True for an object drawn in a UI icon rather than standing in the camp.
	/// </summary>
	public bool IsIcon { get; private set; }

	/// <summary>
	/// Removes an icon's object from its icon.
	/// </summary>
	public void DestroyDrawnObject_UI_Icon()
	{
		if (IsIcon)
		{
			transform.SetParent(null);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// True for an object that came back from the save rather than being made in this session.
	/// </summary>
	public bool LoadedFromSave { get; private set; }

	/// <summary>
	/// What a spawner on the object may still spawn, in pulses (negative: no end).
	/// </summary>
	public int m_spawnChargesLeft;

	public bool IsABeing
	{
		get { return Definition is BeingDefinition; }
	}

	public Renderer Renderer
	{
		get { return GetComponent<Renderer>(); }
	}

	/// <summary>
	/// The object that stands for the whole drawn object, and the one its animations move.
	/// </summary>
	public GameObject Root
	{
		get { return gameObject; }
	}

	public GameObject LocalPositionAnimTarget
	{
		get { return gameObject; }
	}

	public float Z
	{
		get { return transform.position.z; }
	}

	/// <summary>
	/// True while the player is not moving the object.
	/// </summary>
	public bool Idle()
	{
		return MasterObjectMover.Instance.m_activeObject != this;
	}

	/// <summary>
	/// A locked object spawns nothing.
	/// </summary>
	public bool CanSpawnObjectsRightNow()
	{
		return Verify() && !Locked;
	}

	/// <summary>
	/// Places the object at a world point off the grid: it leaves its cell, and its cell
	/// coordinates follow the point.
	/// </summary>
	public void SetRootPosition(float x, float y)
	{
		Board.Instance.Free(X, Y, this);
		transform.position = new Vector3(x, y, transform.position.z);
		X = Mathf.RoundToInt(x);
		Y = Mathf.RoundToInt(y);
	}

	public void MoveRootPositionAtSpeedInDirection(Vector2 direction, float speed)
	{
		Vector3 position = transform.position + (Vector3)(direction * (speed * Time.deltaTime));
		SetRootPosition(position.x, position.y);
	}

	/// <summary>
	/// The objects made in this level that may be taken home in a reward package.
	/// </summary>
	public static List<DrawnObject> GetCanBringHomeList()
	{
		return GuidMap.Values.Where(o => o.Verify() && o.Definition.TakeHomeTier > 0 && !o.Definition.ForceTakeHome).ToList();
	}

	/// <summary>
	/// The objects made in this level that always go home.
	/// </summary>
	public static List<DrawnObject> GetForceBringHomeList()
	{
		return GuidMap.Values.Where(o => o.Verify() && o.Definition.ForceTakeHome).ToList();
	}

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
		int dragonPower = TotalDragonPower;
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
			DrawnObject result = Create(Definition.MatchRecipe.Result, x, y);
			if (result != null)
			{
				Singleton<GGProgressionDupeController>.Instance.CreateCase(result);
			}
		}
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		GGEventManager.OnDragonPowerChanged(dragonPower, TotalDragonPower);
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
		if (m_onBoard)
		{
			Unregister();
		}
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
