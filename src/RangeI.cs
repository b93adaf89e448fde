/// <summary>
/// A range of whole numbers, both ends included, as a data sheet writes it: "2-5", or "3" for
/// exactly 3.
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

	public bool Contains(int value)
	{
		return value >= Min && value <= Max;
	}

	public static explicit operator RangeI(ExcelCell cell)
	{
		if (!cell.HasValue)
		{
			return null;
		}
		string[] ends = cell.String().Split('-');
		return new RangeI(int.Parse(ends[0]), int.Parse(ends[ends.Length - 1]));
	}
}
