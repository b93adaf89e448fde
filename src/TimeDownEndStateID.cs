/// <summary>
/// What a countdown meter does when its time is up.
/// </summary>
public enum TimeDownEndStateID
{
	ShowExpired,
	DestroySelf
}
