/// <summary>
/// A board cell: living land, or dead land that heals back. The board lists its cells as living
/// or dead by IsDead.
/// </summary>
public class Cell
{
	public readonly int X;
	public readonly int Y;
	public readonly CellDeath DeathComponent = new CellDeath();

	public Cell(int x, int y)
	{
		X = x;
		Y = y;
	}

	public bool IsDead
	{
		get { return DeathComponent.m_death > 0f; }
	}

	/// <summary>
	/// Kills the land; i_deathLevel is how much healing it needs to live again.
	/// </summary>
	public void MakeDead(int i_deathLevel)
	{
		DeathComponent.m_death = i_deathLevel;
	}
}

/// <summary>
/// How dead a cell's land is: 0 is living.
/// </summary>
public class CellDeath
{
	public float m_death;

	/// <summary>
	/// Heals i_amount at once.
	/// </summary>
	public void InstantHeal(float i_amount)
	{
		m_death = System.Math.Max(0f, m_death - i_amount);
	}
}
