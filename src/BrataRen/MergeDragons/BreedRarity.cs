namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Breed rarities in event reward rules, which are RarityID values; NONE is a rule that asks
	/// for no rarity.
	/// </summary>
	public static class BreedRarity
	{
		public const RarityID NONE = RarityID.NONE;
	}
}
