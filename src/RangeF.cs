using System.Globalization;

/// <summary>
/// A range of numbers, as a data sheet writes it: "1.5-3", or "2" for exactly 2.
/// </summary>
public class RangeF
{
	public float Min;
	public float Max;

	public RangeF(float min, float max)
	{
		Min = min;
		Max = max;
	}

	public float Random()
	{
		return UnityEngine.Random.Range(Min, Max);
	}

	public static explicit operator RangeF(ExcelCell cell)
	{
		if (!cell.HasValue)
		{
			return null;
		}
		string[] ends = cell.String().Split('-');
		return new RangeF(float.Parse(ends[0], CultureInfo.InvariantCulture), float.Parse(ends[ends.Length - 1], CultureInfo.InvariantCulture));
	}
}
