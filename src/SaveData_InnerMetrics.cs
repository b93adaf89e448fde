/// <summary>
/// The player's own purchase, ad and progress metrics, saved through GGSaveLoad.SaveMetrics and
/// read through InnerMetrics. A new record stamps its first session.
/// </summary>
public class SaveData_InnerMetrics
{
	public int GemsSpent;
	public int GemsPurchased;
	public int NumPurchasesMade;
	public int NumAdsWatched;
	/// <summary>In cents.</summary>
	public int DollarsSpent;
	/// <summary>In cents; only purchases that passed receipt verification.</summary>
	public int DollarsSpentVerified;
	public bool HasEverFailedIapVerification;
	public bool MetricsOn = true;

	public TimeStamp TimeStamp_FirstSession = TimeStamp.Current;
	public TimeStamp TimeStamp_MostRecentSpend;
	public TimeStamp TimeStamp_MostRecentAdDialog;

	public bool eventSentLevel1Complete;
	public bool eventSentLevel5Complete;
	public bool eventSentLevel10Complete;
	public bool eventSentLevel20Complete;
	public bool eventSentLevel30Complete;
	public bool eventSentLevel100Complete;
	public bool eventSentFirstPurchase;
	public bool eventSentDay30;
	public bool eventSentDay7;
	public bool eventSentHomeUnlocked;

	public int chestOpenWithGem;
	public bool eventSent5PlusChestsOpenedWithGem;
	public bool eventSent7PlusChestsOpenedWithGem;
}
