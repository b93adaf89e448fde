using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The camp's grid of cells; each cell holds at most one object. A cell's centre stands at its
/// (x, y) in the world, one unit per cell.
/// </summary>
public class Board : Singleton<Board>
{
	public const int WIDTH = 8;
	public const int HEIGHT = 8;

	private DrawnObject[,] cells = new DrawnObject[WIDTH, HEIGHT];

	private Cell[] land = newLand();

	/// <summary>
	/// The land's cells by state, listed afresh on each read.
	/// </summary>
	public List<Cell> LivingCells
	{
		get { return land.Where(c => !c.IsDead).ToList(); }
	}

	public List<Cell> DeadCells
	{
		get { return land.Where(c => c.IsDead).ToList(); }
	}

	public readonly FogMap m_fogMap = new FogMap();

	/// <summary>
	/// The board's area in the world, its cells' edges included.
	/// </summary>
	public Bounds m_bounds
	{
		get { return new Bounds(new Vector3(CenterX, CenterY, 0f), new Vector3(WIDTH, HEIGHT, 0f)); }
	}

	public float CenterX
	{
		get { return (WIDTH - 1) / 2f; }
	}

	public float CenterY
	{
		get { return (HEIGHT - 1) / 2f; }
	}

	public static void Reset()
	{
		Instance.cells = new DrawnObject[WIDTH, HEIGHT];
		Instance.land = newLand();
	}

	private static Cell[] newLand()
	{
		return Enumerable.Range(0, WIDTH * HEIGHT).Select(i => new Cell(i % WIDTH, i / WIDTH)).ToArray();
	}

	/// <summary>
	/// The cell nearest a world point, on the board.
	/// </summary>
	public static Vector2 CellAt(Vector2 point)
	{
		return new Vector2(Mathf.Clamp(Mathf.RoundToInt(point.x), 0, WIDTH - 1), Mathf.Clamp(Mathf.RoundToInt(point.y), 0, HEIGHT - 1));
	}

	/// <summary>
	/// The free cell nearest the middle of the screen, or null when the board is full.
	/// </summary>
	public Vector2? GetClosestMetaCellToScreenCenter()
	{
		Vector2 center = CellAt(GuiManager.GetScreenCenterInWorldSpace());
		Vector2 cell;
		return TryFindFreeCell((int)center.x, (int)center.y, out cell) ? cell : (Vector2?)null;
	}

	/// <summary>
	/// True when no cell is free for an object of that prefab.
	/// </summary>
	public bool BoardTooFullFor(string prefabName)
	{
		Vector2 cell;
		return !TryFindFreeCell(0, 0, out cell);
	}

	public bool IsFree(int x, int y)
	{
		return x >= 0 && y >= 0 && x < WIDTH && y < HEIGHT && cells[x, y] == null;
	}

	/// <summary>
	/// The free cell nearest to (x, y), searched ring by ring outward; false when the board is full.
	/// </summary>
	public bool TryFindFreeCell(int x, int y, out Vector2 cell)
	{
		for (int ring = 0; ring < Mathf.Max(WIDTH, HEIGHT); ring++)
		{
			for (int dx = -ring; dx <= ring; dx++)
			{
				for (int dy = -ring; dy <= ring; dy++)
				{
					if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) == ring && IsFree(x + dx, y + dy))
					{
						cell = new Vector2(x + dx, y + dy);
						return true;
					}
				}
			}
		}
		cell = Vector2.zero;
		return false;
	}

	public void Occupy(int x, int y, DrawnObject obj)
	{
		cells[x, y] = obj;
	}

	public void Free(int x, int y, DrawnObject obj)
	{
		if (x >= 0 && y >= 0 && x < WIDTH && y < HEIGHT && cells[x, y] == obj)
		{
			cells[x, y] = null;
		}
	}
}

/// <summary>
/// The fog areas that cover parts of the camp, by area ID.
/// </summary>
public class FogMap
{
	public readonly Dictionary<string, Component_FogArea> FogAreas = new Dictionary<string, Component_FogArea>();
}
