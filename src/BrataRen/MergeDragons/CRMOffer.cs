/*
 * Holds one CRM offer: the fields read from the EOS assignment plus the runtime values set when
 * the offer is made, such as the timer id, start date, remaining seconds and localized price.
 */
using BrataRen.Framework.Core;

namespace BrataRen.MergeDragons
{
    public class MDCRMOffer
    {
        public MDCRMOffer() { }

        public string Id { get; set; }

        public string OfferType { get; set; }

        public string BundleId { get; set; }

        public string TimerId { get; set; }

        public string Name { get; set; }

        public System.DateTime StartDate { get; set; }

        public bool IsOneTime { get; set; }

        public System.TimeSpan Duration { get; set; }

        /// <summary>
        /// Seconds left on the offer's countdown, updated by the timer listener.
        /// </summary>
        public double RemainingTime { get; set; }

        public System.Collections.Generic.List<OfferItem> OfferedItems { get; set; }

        public int Price { get; set; }

        public string LocalizedPrice { get; set; }

        public float Savings { get; set; }

        public string Description { get; set; }

        public string ImageLink { get; set; }

        public string Currency { get; set; }

        /// <summary>
        /// An offer with an image link shows that image instead of its item list.
        /// </summary>
        public bool HasImage
        {
            get
            {
                return !string.IsNullOrEmpty(ImageLink);
            }
        }

        /// <summary>
        /// Name and Description hold localization terms; a term missing from the table shows as is.
        /// </summary>
        public string GetLocalizedName()
        {
            return I2.Loc.ScriptLocalization.Get(Name);
        }

        public string GetLocalizedDescription()
        {
            return I2.Loc.ScriptLocalization.Get(Description);
        }

        /// <summary>
        /// Currency must be set, as comparing a null Currency throws. The match with gem is exact
        /// and case-sensitive.
        /// </summary>
        public bool IsGemPurchase
        {
            get
            {
                return Currency.Equals("gem");
            }
        }

        /// <summary>
        /// True only for the exact text dollar, so any other currency is neither a gem nor a
        /// real-money purchase.
        /// </summary>
        public bool IsRealMoneyPurchase
        {
            get
            {
                return Currency.Equals("dollar");
            }
        }
    }
}
