/// <summary>
/// How a sound bundle picks the clip it plays.
/// </summary>
public enum BundlePlayTypeID
{
	Random
}
