using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent
{
    /// <summary>
    /// The event's reward tiers, in order of their score thresholds.
    /// </summary>
    public class LiveEventRewardRO
    {
        public List<LiveEventRewardTierRO> Tiers = new List<LiveEventRewardTierRO>();
    }
}
