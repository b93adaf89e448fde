namespace BrataRen.MergeDragons
{
	/// <summary>
	/// What the player spends currency on.
	/// </summary>
	public enum EnumEconSpendType
	{
		BUY_BUNDLE,
		CODE_RETURN
	}
}
