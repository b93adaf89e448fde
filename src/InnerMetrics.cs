/// <summary>
/// Keeps lifetime player counters, spend and verification values, timestamps and one-time flags in
/// a single shared save object, exposed through static properties. Each property reads or writes
/// that object directly and keeps no copy or cache. Init must run first to set the object.
/// GetSaveDataObject then returns that same instance, so it reflects every property write made
/// after Init.
/// </summary>
public class InnerMetrics
{
    /// <summary>
    /// Shared by every property. It stays null until Init runs, so reading or writing any property
    /// before that throws.
    /// </summary>
    private static SaveData_InnerMetrics m_data;

    public static int GemsSpent { get { return m_data.GemsSpent; } set { m_data.GemsSpent = value; } }
    public static int GemsPurchased { get { return m_data.GemsPurchased; } set { m_data.GemsPurchased = value; } }
    
    public static int NumPurchasesMade { get { return m_data.NumPurchasesMade; } set { m_data.NumPurchasesMade = value; } }
    public static int NumAdsWatched { get { return m_data.NumAdsWatched; } set { m_data.NumAdsWatched = value; } }

    public static int DollarsSpent { 
        get => m_data.DollarsSpent;
        set => m_data.DollarsSpent = value;
    }
    
    public static int DollarsSpentVerified { 
        get => m_data.DollarsSpentVerified;
        set => m_data.DollarsSpentVerified = value;
    }

    public static bool HasEverFailedIapVerification { 
        get => m_data.HasEverFailedIapVerification;
        set
        {
            m_data.HasEverFailedIapVerification = value;
        }
    }

    public static bool MetricsOn { get { return m_data.MetricsOn;  } set { m_data.MetricsOn = value; } }

    /// <summary>
    /// Read-only here: the first-session stamp can only be changed through the object returned by
    /// GetSaveDataObject.
    /// </summary>
    public static TimeStamp FirstSession
    {
        get
        {
            return m_data.TimeStamp_FirstSession;
        }
    }
    public static TimeStamp  MostRecentSpend
    {
        get
        {
            return m_data.TimeStamp_MostRecentSpend;
        }
        set
        {
            m_data.TimeStamp_MostRecentSpend = value;
        }
    }
    
    public static TimeStamp MostRecentAdDialog
    {
        get
        {
            return m_data.TimeStamp_MostRecentAdDialog;
        }
        set
        {
            m_data.TimeStamp_MostRecentAdDialog = value;
        }
    }

    /// <summary>
    /// These flags, like all the others, are plain stored booleans: this class never sets them
    /// itself, so callers must check and set them.
    /// </summary>
    public static bool eventSentLevel1Complete
    {
        get { return m_data.eventSentLevel1Complete; }
        set { m_data.eventSentLevel1Complete = value; }
    }
    
    public static bool eventSentLevel5Complete
    {
        get { return m_data.eventSentLevel5Complete; }
        set { m_data.eventSentLevel5Complete = value; }
    }
    
    public static bool eventSentLevel10Complete
    {
        get { return m_data.eventSentLevel10Complete; }
        set { m_data.eventSentLevel10Complete = value; }
    }
    
    public static bool eventSentLevel20Complete
    {
        get { return m_data.eventSentLevel20Complete; }
        set { m_data.eventSentLevel20Complete = value; }
    }
    
    public static bool eventSentLevel30Complete
    {
        get { return m_data.eventSentLevel30Complete; }
        set { m_data.eventSentLevel30Complete = value; }
    }

    public static bool eventSentLevel100Complete
    {
        get { return m_data.eventSentLevel100Complete; }
        set { m_data.eventSentLevel100Complete = value; }
    }

    public static bool eventSentFirstPurchase
    {
        get { return m_data.eventSentFirstPurchase; }
        set { m_data.eventSentFirstPurchase = value; }
    }

    public static bool eventSentDay30
    {
        get { return m_data.eventSentDay30; }
        set { m_data.eventSentDay30 = value; }
    }
    
    public static bool eventSentDay7
    {
        get { return m_data.eventSentDay7; }
        set { m_data.eventSentDay7 = value; }
    }

    public static bool eventSentHomeUnlocked
    {
        get { return m_data.eventSentHomeUnlocked; }
        set { m_data.eventSentHomeUnlocked = value; }
    }

    /// <summary>
    /// A stored count with no increment helper, so callers read it, add to it and write it back.
    /// </summary>
    public static int ChestOpenWithGem
    {
        get { return m_data.chestOpenWithGem; }
        set { m_data.chestOpenWithGem = value; }
    }

    public static bool EventSent5PlusChestsOpenedWithGem
    {
        get { return m_data.eventSent5PlusChestsOpenedWithGem; }
        set { m_data.eventSent5PlusChestsOpenedWithGem = value; }
    }

    public static bool EventSent7PlusChestsOpenedWithGem
    {
        get { return m_data.eventSent7PlusChestsOpenedWithGem; }
        set { m_data.eventSent7PlusChestsOpenedWithGem = value; }
    }

    /// <summary>
    /// A null argument is replaced by a fresh default object, so properties never see null after
    /// this call. A non-null argument is adopted as the same instance, so the caller's reference
    /// and this class share all later writes.
    /// </summary>
    public static void Init(SaveData_InnerMetrics data)
    {
        m_data = data;
        if(m_data == null)
        {
            m_data = new SaveData_InnerMetrics();
        }
    }

    /// <summary>
    /// Returns the live instance, not a copy, so saving it captures every property change since
    /// Init. It returns null if Init never ran.
    /// </summary>
    public static SaveData_InnerMetrics GetSaveDataObject()
    {
        return m_data;
    }
}
