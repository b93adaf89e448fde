namespace BrataRen.MergeDragons
{
	/// <summary>
	/// What the player spends currency on.
	/// </summary>
	public enum EnumEconSpendType
	{
		BUY_BUNDLE,
		EVENT_FINAL_ITEM,
		DOUBLE_REWARD,
		CODE_RETURN,
		SPEEDUP,
		DUPLICATE
	}
}
