/// <summary>
/// The signed-in player's switches.
/// </summary>
public class Player
{
	public bool isPeppeEnabled;
}
