/// <summary>
/// The level-end reward packages, from the free one up.
/// </summary>
public enum RewardTierID
{
	Free,
	Elite,
	Exalted
}
