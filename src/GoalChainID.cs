/// <summary>
/// The camp's quest chains.
/// </summary>
public enum GoalChainID
{
	NONE,
	A,
	B,
	C
}
