/*
 * String names for three CRM events: a dragon power change, a completed level and loyalty.
 */
namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo
{
    public static class WellezoCRMConstants
    {
        public const string DragonPowerChangedEvent = "DragonPowerChanged";
        public const string LevelCompletedEvent = "LevelCompletedEvent";
        public const string LoyaltyEvent = "LoyaltyEvent";
    }
}
