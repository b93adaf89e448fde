/// <summary>
/// Variants of the second version of challenge levels; variant number 1 is value 0.
/// </summary>
public enum ChallengeLevelV2VariantID
{
	Variant2_Normal
}
