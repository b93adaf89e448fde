/// <summary>
/// Icons a goal can show: a star or a dragon.
/// </summary>
public enum GoalIconID
{
	Star,
	Dragon
}
