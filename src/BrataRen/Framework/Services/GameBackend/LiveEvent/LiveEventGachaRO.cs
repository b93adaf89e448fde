using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent
{
    /// <summary>
    /// The event gacha as the server describes it: its tiers by key ("small", "medium", "large",
    /// "extra_large").
    /// </summary>
    public class LiveEventGachaRO
    {
        public Dictionary<string, LiveEventGachaTierRO> GachaTierMap = new Dictionary<string, LiveEventGachaTierRO>();
    }

    /// <summary>
    /// One gacha tier: its price in gems, the box it shows, the event points it gives (from
    /// MinResource to MaxResource) and the prizes it draws from.
    /// </summary>
    public class LiveEventGachaTierRO
    {
        public int Cost;
        public string PrefabName;
        public int MinResource;
        public int MaxResource;
        public List<LiveEventGachaEntryRO> Items = new List<LiveEventGachaEntryRO>();
    }

    /// <summary>
    /// One prize of a tier and its weight in the draw.
    /// </summary>
    public class LiveEventGachaEntryRO
    {
        public string RewardId;
        public int Weight = 1;
    }
}
