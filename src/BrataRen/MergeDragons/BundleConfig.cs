using BrataRen.MergeDragons.Core;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// What kind of bundle a BundleData is.
	/// </summary>
	public enum BundleType
	{
		TimedBundle
	}

	/// <summary>
	/// What kind of thing a bundle item is.
	/// </summary>
	public enum BundleItemType
	{
		Item
	}

	/// <summary>
	/// How a bundle is paid for and, for gems, its base price.
	/// </summary>
	public class BundleConfig
	{
		public BundlePurchaseType PurchaseType;
		public int GemCost;
	}

	/// <summary>
	/// When a bundle is offered.
	/// </summary>
	public class BundleEnableConfig
	{
	}
}
