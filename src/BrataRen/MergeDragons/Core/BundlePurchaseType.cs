namespace BrataRen.MergeDragons.Core
{
	/// <summary>
	/// A bundle is bought with gems or with real money through the store.
	/// </summary>
	public enum BundlePurchaseType
	{
		GEM,
		REAL_MONEY
	}
}
