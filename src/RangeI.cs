/// <summary>
/// A range of whole numbers, both ends included.
/// </summary>
public class RangeI
{
	public int Min;
	public int Max;

	public RangeI(int min, int max)
	{
		Min = min;
		Max = max;
	}

	public int Random()
	{
		return Globals.RandomInt(Min, Max);
	}
}
