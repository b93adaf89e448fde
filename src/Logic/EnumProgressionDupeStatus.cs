namespace Logic
{
	/// <summary>
	/// A progression dupe's glass case, as saved under its dupe id.
	/// </summary>
	public enum EnumProgressionDupeStatus
	{
		NONE,
		CREATED,
		EXPIRED
	}
}
