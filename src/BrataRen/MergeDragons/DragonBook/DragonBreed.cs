namespace BrataRen.MergeDragons.DragonBook
{
	public enum MonsterTypeID
	{
		Dragon
	}

	/// <summary>
	/// One breed of the dragon book, as the breed sheets list it.
	/// </summary>
	public class DragonBreed
	{
		public string id;
		public MonsterTypeID type;
		public RarityID rarity;
		public int sortOrder;
		public string shortNameKey;
	}
}
