using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A weighted list of objects to drop, by loot ID, from the loot sheet (_Data_LootTables): each row
/// names a table, one object and its weight.
/// </summary>
public class LootTable
{
	private const string k_DataResourceFileName = "_Data_LootTables";

	private static Dictionary<string, LootTable> s_tables;

	public string LootID;
	private readonly Dictionary<string, float> m_loots = new Dictionary<string, float>();

	public static Dictionary<string, LootTable> Tables
	{
		get
		{
			if (s_tables == null)
			{
				s_tables = new Dictionary<string, LootTable>();
				foreach (ExcelRow row in new ExcelTextDatabase(k_DataResourceFileName).Rows)
				{
					string id = (string)row["Loot ID"];
					if (!s_tables.ContainsKey(id))
					{
						s_tables[id] = new LootTable { LootID = id };
					}
					s_tables[id].m_loots[(string)row["Prefab"]] = (float)row["Weight"];
				}
			}
			return s_tables;
		}
	}

	public List<string> GetAllLoots()
	{
		return m_loots.Keys.ToList();
	}

	/// <summary>
	/// Drops one object of the table on the free cell nearest the source, if that cell lies within
	/// radius cells of it; null when there is no room that near. The swoop is the engine's drawing.
	/// </summary>
	public DrawnObject TryDropWithinRadius(DrawnObject source, int radius, bool swoop)
	{
		Vector2 cell;
		if (!Board.Instance.TryFindFreeCell(source.X, source.Y, out cell) || Mathf.Max(Mathf.Abs(cell.x - source.X), Mathf.Abs(cell.y - source.Y)) > radius)
		{
			return null;
		}
		return DrawnObject.Create(MatchObjectDefinition.Definitions[Globals.RandomElementWeighted(m_loots)], (int)cell.x, (int)cell.y);
	}
}

/// <summary>
/// A loot table named by a data sheet, looked up when it is first used.
/// </summary>
public class LootTableRef
{
	private readonly string m_lootID;

	public LootTableRef(string lootID)
	{
		m_lootID = lootID;
	}

	public LootTable LootTable
	{
		get { return Globals.TryGetLoot(m_lootID); }
	}
}

/// <summary>
/// A sound named by a data sheet, loaded when it is first played.
/// </summary>
public class AudioClipRef
{
	private readonly string m_name;

	public AudioClipRef(string name)
	{
		m_name = name;
	}

	public AudioClip AudioClip
	{
		get { return Resources.Load<AudioClip>(m_name); }
	}
}
