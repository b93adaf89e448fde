using UnityEngine;

/// <summary>
/// The camp's grid of cells; each cell holds at most one object.
/// </summary>
public class Board
{
	public const int WIDTH = 8;
	public const int HEIGHT = 8;

	public static Board Instance { get; private set; } = new Board();

	private readonly DrawnObject[,] cells = new DrawnObject[WIDTH, HEIGHT];

	public static void Reset()
	{
		Instance = new Board();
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
		if (cells[x, y] == obj)
		{
			cells[x, y] = null;
		}
	}
}
