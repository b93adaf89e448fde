/// <summary>
/// The wallet's currencies.
/// </summary>
public enum CurrencyID
{
	Emblems,
	Stone,
	Premium,
	Energy
}
