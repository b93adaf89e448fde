namespace BrataRen.MergeDragons
{
	/// <summary>
	/// What the player spends currency on.
	/// </summary>
	public enum EnumEconSpendType
	{
		BUY_BUNDLE,
		DOUBLE_REWARD,
		CODE_RETURN,
		SPEEDUP,
		DUPLICATE
	}
}
