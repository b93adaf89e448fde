/// <summary>
/// The saved record of one live event the player has seen: progress, reward tiers and which
/// popups were shown. Times are Unix seconds.
/// </summary>
public class SaveData_Event
{
	public string m_eventId;
	public string m_eventName;
	public int m_eventProgress;
	public bool m_hasUserStartedEvent;
	public long m_timeOfEventEnd;
	public long m_timeOfLastFreeGacha;
	public bool m_hasTeaserBeenShown;
	public bool m_hasEventStartedBeenShown;
	public bool m_hasUserSeenEventUpSellPopup;
	public bool m_hasUserSeenDoubleOffer;
	/// <summary>
	/// Whether the competition's end has given the player the reward of their rank.
	/// </summary>
	public bool m_hasCompetitionRewardBeenGiven;
	public string[] m_rewardIds;
	public int[] m_rewardProgressThresholds;
	public string m_eventAtlasName;
	public string m_eventIconName;

	/// <summary>
	/// Whether the event's end has passed, by the timer service's clock.
	/// </summary>
	public bool IsEventOver()
	{
		return BrataRen.MergeDragons.GGServices.GetTimerService().UtcNow() >=
			BrataRen.Framework.Services.GameBackend.GGDate.FromUnixTime(m_timeOfEventEnd);
	}
}
