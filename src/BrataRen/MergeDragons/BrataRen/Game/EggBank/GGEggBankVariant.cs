namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
	/// <summary>
	/// The egg bank's test variant, as the settings context holds it under "egg_bank". A new one
	/// stands for the defaults: the bank is on and each egg adds 25 gems to its price.
	/// </summary>
	public class GGEggBankVariant
	{
		public bool isEnabled = true;
		public GGEggBankPricing pricing = new GGEggBankPricing();
	}

	/// <summary>
	/// A flat price, or a price for each egg in the bank.
	/// </summary>
	public class GGEggBankPricing
	{
		public bool isFlat;
		public int value = 25;
	}
}
