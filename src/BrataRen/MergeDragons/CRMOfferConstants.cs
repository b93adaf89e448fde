/*
 * Holds the offer identifier strings for the CRM offer code: five public single-offer keys, and
 * five public lists that group the private premium-land identifiers into sets of four, three,
 * four, five and five entries. Code outside this class can reach the private constants only
 * through those lists. Each list keeps the order written here, so that is the order callers see
 * when they iterate or index.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public static class CRMOfferConstants
    {
        /// <summary>
        /// These five keys are compile-time constants, so any code that uses them gets the value
        /// copied in at build time. Changing one means that code must be rebuilt.
        /// </summary>
        public const string DRAGON_POWER_OFFER = "dragon_power_offer";
        public const string LEVEL_OFFER = "level_offer";
        public const string LOYALTY_OFFER = "loyalty_offer";
        public const string WELCOME_BACK_OFFER = "welcome_back_offer";
        public const string CAMP_ENTRY_OFFER = "camp_entry_offer";
        
        /// <summary>
        /// None of these strings is exposed on its own. Each appears in exactly one of the lists
        /// below, and no two lists share an entry.
        /// </summary>
        private const string OFFER_PL_1_ONE = "crm_premium_land_offer_1_one";
        private const string OFFER_PL_1_TWO = "crm_premium_land_offer_1_two";
        private const string OFFER_PL_1_THREE = "crm_premium_land_offer_1_three";
        private const string OFFER_PL_1_FOUR = "crm_premium_land_offer_1_four";
        private const string OFFER_PL_2_ONE = "crm_premium_land_offer_2_one";
        private const string OFFER_PL_2_TWO = "crm_premium_land_offer_2_two";
        private const string OFFER_PL_2_THREE = "crm_premium_land_offer_2_three";
        private const string OFFER_PL_3_ONE = "crm_premium_land_offer_3_one";
        private const string OFFER_PL_3_TWO = "crm_premium_land_offer_3_two";
        private const string OFFER_PL_3_THREE = "crm_premium_land_offer_3_three";
        private const string OFFER_PL_3_FOUR = "crm_premium_land_offer_3_four";
        private const string OFFER_PL_1AND2_ONE = "crm_premium_land_offer_1and2_one";
        private const string OFFER_PL_1AND2_TWO = "crm_premium_land_offer_1and2_two";
        private const string OFFER_PL_1AND2_THREE = "crm_premium_land_offer_1and2_three";
        private const string OFFER_PL_1AND2_FOUR = "crm_premium_land_offer_1and2_four";
        private const string OFFER_PL_1AND2_FIVE = "crm_premium_land_offer_1and2_five";
        private const string OFFER_PL_2AND3_ONE = "crm_premium_land_offer_2and3_one";
        private const string OFFER_PL_2AND3_TWO = "crm_premium_land_offer_2and3_two";
        private const string OFFER_PL_2AND3_THREE = "crm_premium_land_offer_2and3_three";
        private const string OFFER_PL_2AND3_FOUR = "crm_premium_land_offer_2and3_four";
        private const string OFFER_PL_2AND3_FIVE = "crm_premium_land_offer_2and3_five";
        
        /// <summary>
        /// readonly only stops this field from being reassigned. The List is still one shared
        /// instance, so an Add, Remove or Sort by any caller changes what every other reader sees.
        /// </summary>
        public static readonly List<string> OFFER_PL_1 = new List<string>()
        {
            OFFER_PL_1_ONE,
            OFFER_PL_1_TWO,
            OFFER_PL_1_THREE,
            OFFER_PL_1_FOUR
        };
        
        public static readonly List<string> OFFER_PL_2 = new List<string>()
        {
            OFFER_PL_2_ONE,
            OFFER_PL_2_TWO,
            OFFER_PL_2_THREE
        };
        
        /// <summary>
        /// The trailing comma after the fourth entry adds no element. This list has four items, the
        /// same as OFFER_PL_1.
        /// </summary>
        public static readonly List<string> OFFER_PL_3 = new List<string>()
        {
            OFFER_PL_3_ONE,
            OFFER_PL_3_TWO,
            OFFER_PL_3_THREE,
            OFFER_PL_3_FOUR,
        };
        
        /// <summary>
        /// The 1AND2 and 2AND3 lists hold their own five identifiers each rather than reusing
        /// entries from the single-number lists, so they do not overlap with OFFER_PL_1, OFFER_PL_2
        /// or OFFER_PL_3.
        /// </summary>
        public static readonly List<string> OFFER_PL_1AND2 = new List<string>()
        {
            OFFER_PL_1AND2_ONE,
            OFFER_PL_1AND2_TWO,
            OFFER_PL_1AND2_THREE,
            OFFER_PL_1AND2_FOUR,
            OFFER_PL_1AND2_FIVE
        };
        
        public static readonly List<string> OFFER_PL_2AND3 = new List<string>()
        {
            OFFER_PL_2AND3_ONE,
            OFFER_PL_2AND3_TWO,
            OFFER_PL_2AND3_THREE,
            OFFER_PL_2AND3_FOUR,
            OFFER_PL_2AND3_FIVE
        };
    }
}
