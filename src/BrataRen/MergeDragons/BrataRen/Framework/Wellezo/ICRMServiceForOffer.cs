using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo
{
    public interface ICRMServiceForOffer
    {
        /// <summary>
        /// Requests an offer triggered by a named event and its value.
        /// </summary>
        void RequestOffer(string i_eventName, string i_eventValue);

        /// <summary>
        /// The offer whose store purchase is under way, or null.
        /// </summary>
        MDCRMOffer GetPendingPurchaseOffer();

        void SetPendingPurchaseOffer(MDCRMOffer i_offer);

        void ExpireOffer(string i_offerId);

        void OnOfferPurchased(string i_offerId);

        /// <summary>
        /// The offers currently running.
        /// </summary>
        System.Collections.Generic.List<MDCRMOffer> GetOffers();

        /// <summary>
        /// Shows the next offer that may be shown now; false if none was shown.
        /// </summary>
        bool ShowOffer();

        /// <summary>
        /// Starts an offer that the server made, unless it runs already or isn't valid.
        /// </summary>
        void MakeNewOffer(MDCRMOffer i_offer);

        /// <summary>
        /// Opens the offer's popup in the current scene.
        /// </summary>
        void ShowPopup(MDCRMOffer i_offer, bool i_isFirstTime, bool i_fromShop);

        /// <summary>
        /// Hands the offer's image to the callback once it has been fetched.
        /// </summary>
        void GetOfferImage(MDCRMOffer i_offer, System.Action<Texture2D> i_onLoaded);
    }
}
