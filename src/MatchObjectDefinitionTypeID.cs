/// <summary>
/// The kind of a match object: an item, a dragon or an enemy.
/// </summary>
public enum MatchObjectDefinitionTypeID
{
	Item,
	Monster,
	Enemy
}
