/*
 * NONE comes before Common, so Rarity comparisons place it lowest.
 */
namespace BrataRen.MergeDragons
{
	public enum RarityID
	{
		NONE,
		Common,
		Rare,
		Epic,
		Premium,
		Event
	}
}
