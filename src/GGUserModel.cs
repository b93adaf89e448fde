/// <summary>
/// A player of the friends service, as the friend lists and the moderation screens show it.
/// </summary>
public class GGUserModel
{
	public string Id;
	public string ServogramId;
	public string Name;
	public string Tag;
	public bool IsBlocked;
}
