using BrataRen.Framework.Services;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Turns game moments into requests to the CRM offer service, which asks the server for the
    /// matching experiment and makes an offer of each variant it returns. The service is the one
    /// registered with the ServiceLocator as ICRMServiceForOffer.
    /// </summary>
    public static class GGCRMOfferHelper
    {
        /// <summary>
        /// The offer service names no experiment for this event yet; it logs the request as not
        /// handled.
        /// </summary>
        private const string WELCOME_BACK_EVENT = "WelcomeBackEvent";

        /// <summary>
        /// Sends the camp's current total dragon power.
        /// </summary>
        public static void RequestDragonPowerOffer()
        {
            requestOffer(WellezoCRMConstants.DragonPowerChangedEvent, DrawnObject.TotalDragonPower.ToString());
        }

        /// <summary>
        /// Sends the ID of the level just won.
        /// </summary>
        public static void RequestLevelCompletedOffer(string i_levelId)
        {
            requestOffer(WellezoCRMConstants.LevelCompletedEvent, i_levelId);
        }

        /// <summary>
        /// Sends the count of consecutive login days.
        /// </summary>
        public static void RequestLoyaltyOffer(string i_loginCount)
        {
            requestOffer(WellezoCRMConstants.LoyaltyEvent, i_loginCount);
        }

        /// <summary>
        /// Sends the number of days since the last login.
        /// </summary>
        public static void RequestWelcomeBackOffer(string i_daysAway)
        {
            requestOffer(WELCOME_BACK_EVENT, i_daysAway);
        }

        private static void requestOffer(string i_eventName, string i_eventValue)
        {
            ServiceLocator.Instance.GetService<ICRMServiceForOffer>().RequestOffer(i_eventName, i_eventValue);
        }
    }
}
