namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Where currency that the player earns comes from.
	/// </summary>
	public enum EnumEconEarnType
	{
		IAP,
		CRM_OFFER,
		CRM_CODE_REDEEM
	}
}
