namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
	/// <summary>
	/// Where eggs for the bank can drop, as the drop rates sheet names them.
	/// </summary>
	public enum GGEggBankItemDropEvent
	{
		None,
		DailyChest,
		Kala
	}

	/// <summary>
	/// What an egg's contents are rolled for: an unopened egg, or one of a decision egg's three
	/// options.
	/// </summary>
	public enum EggContentSlot
	{
		None,
		Unopened,
		Decision1,
		Decision2,
		Decision3
	}

	/// <summary>
	/// How a content row picks among its types: a dupe of a collected egg, or only what was bought
	/// before (evenly or by how often).
	/// </summary>
	public enum SpecialSelector
	{
		None,
		Dupe,
		Purchased,
		PurchasedWeighted
	}

	/// <summary>
	/// One row of the drop rates: the chance that an event drops this many eggs.
	/// </summary>
	public class GGEggBankItemDropChanceData
	{
		public float Chance;
		public int Count;
	}

	/// <summary>
	/// One row of the egg contents: a definition key or a comma-separated list of categories, and
	/// its weight.
	/// </summary>
	public class GGEggBankEggContentData
	{
		public string Type;
		public SpecialSelector Selector;
		public float Chance;
	}

	/// <summary>
	/// One row of the mystery egg's loot: a prefab, its weight and how many drop.
	/// </summary>
	public class GGEggBankMysteryEggLootData
	{
		public string saveId;
		public string prefabId;
		public int weight;
		public RangeI rangeDrop;
	}

	/// <summary>
	/// A rolled mystery egg loot: how many of which prefab.
	/// </summary>
	public class GGEggBankMysteryEggLoot
	{
		public string prefabId;
		public int count;
	}

	/// <summary>
	/// What opening the bank gives: the eggs' prefabs, and a mystery egg when the bank was full.
	/// </summary>
	public class GGRoyalEggBankContents
	{
		public string[] prefabs;
		public bool rewardMysteryEgg;
	}
}
