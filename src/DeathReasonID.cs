/// <summary>
/// Why an object or enemy dies.
/// </summary>
public enum DeathReasonID
{
	CheatUsed
}
