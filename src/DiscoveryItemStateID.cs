/// <summary>
/// How far the player has discovered an object.
/// </summary>
public enum DiscoveryItemStateID
{
	Undiscovered,
	Discovered,
	/// <summary>Just had for the first time, and can be unlocked in the dragon book.</summary>
	JustDiscoveredAndUnlockable
}
