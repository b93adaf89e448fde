/// <summary>
/// A level being played: the points scored in it.
/// </summary>
public class Level
{
	public int Points;
}
