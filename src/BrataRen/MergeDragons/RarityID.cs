namespace BrataRen.MergeDragons
{
	public enum RarityID
	{
		Common,
		Rare,
		Epic,
		Premium,
		Event
	}
}
