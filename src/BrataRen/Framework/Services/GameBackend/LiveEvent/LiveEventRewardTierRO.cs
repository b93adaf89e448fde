namespace BrataRen.Framework.Services.GameBackend.LiveEvent
{
    /// <summary>
    /// One reward tier: the cumulative score that reaches it and the object it gives.
    /// </summary>
    public class LiveEventRewardTierRO
    {
        public int Tier;
        public string RewardObjectID;
    }
}
