/*
 * Holds the shared state of a one-time choice between egg contents. Each slot gets a prefab name,
 * drawn once and cached, and the player's chosen slot is tracked. Submit opens ProcessedEgg with
 * the chosen name. A name comes from the slot's drop content: a collected egg, a fixed definition,
 * or a random pick from categories. The cache keeps names distinct across slots, and Submit clears
 * it so the next decision draws afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGDecisionEggManager
    {
        /// <summary>
        /// Starts with an empty handler so Updated() can be raised with no null check.
        /// </summary>
        public static event Action Updated = () => { };
        public static EggContentSlot SelectedSlot = EggContentSlot.None;
        public static GGEggBankItemDefinition ProcessedEgg;

        private static Dictionary<EggContentSlot, string> _eggContentCache = new Dictionary<EggContentSlot, string>();

        /// <summary>
        /// Raises Updated only when the slot really changes; reselecting the same slot does
        /// nothing.
        /// </summary>
        public static void Select(EggContentSlot value)
        {
            if (SelectedSlot != value)
            {
                SelectedSlot = value;
                Updated();
            }
        }

        public static string GetEgg(EggContentSlot slot)
        {
            if (!_eggContentCache.ContainsKey(slot))
            {
                string name = null;
                // Name starts null, so at least one draw happens. Up to ten draws replace it until
                // Acceptable passes, and after the tenth the last draw is cached even if it
                // failed.
                for (int i = 0; (!Acceptable(name)) && i < 10; name = GetEggNameForSlot(slot), ++i) ;
                _eggContentCache[slot] = name;
            }
            return _eggContentCache[slot];
        }

        public static string GetEggNameForSlot(EggContentSlot slot)
        {
            var content = GGEggBankItemDropManager.GetEggContent(slot);

            if (content.Selector == SpecialSelector.Dupe && GGEggBankManager.GetCollectedEggsCount() > 0) return GGEggBankManager.GetRandomEggName();

            if (MatchObjectDefinition.Definitions.ContainsKey(content.Type))
                return MatchObjectDefinition.Definitions[content.Type].PrefabName;

            var definitions = MatchObjectDefinition.GetDefinitionsForCategories(content.Type.Split(','));
            if (definitions.Count == 0) return null;

            // Only purchased definitions get a weight: the purchase count under PurchasedWeighted,
            // or 1 under Purchased. For example, A bought 3 times, B never and C once gives A 3
            // and C 1, or A 1 and C 1. With nothing purchased, the code falls through to a uniform
            // pick.
            if (content.Selector == SpecialSelector.Purchased || content.Selector == SpecialSelector.PurchasedWeighted)
            {
                var weightedDefinitions = new Dictionary<MatchObjectDefinition, float>();
                foreach (var definition in definitions)
                {
                    var purchaseCount = PurchaseHistoryManager.GetPurchaseCount(definition.Name);
                    if (purchaseCount > 0)
                        weightedDefinitions.Add(
                            definition,
                            content.Selector == SpecialSelector.PurchasedWeighted ? purchaseCount : 1);
                }

                if (weightedDefinitions.Count > 0) return Globals.RandomElementWeighted(weightedDefinitions).PrefabName;
            }

            return Globals.RandomElement(definitions).PrefabName;
        }

        private static bool Acceptable(string eggName)
        {
            // Rejects null, a name already cached for another slot, and the unopened or decision
            // egg names.
            return eggName != null && !_eggContentCache.Values.Contains(eggName) &&
                   !GGEggBankItemDefinition.IsUnopened(eggName) && !GGEggBankItemDefinition.IsDecision(eggName);
        }

        public static bool Submit()
        {
            if (SelectedSlot == EggContentSlot.None) return false;

            GGEggBankManager.Open(ProcessedEgg, GetEgg(SelectedSlot));

            SelectedSlot = EggContentSlot.None;
            _eggContentCache.Clear();

            return true;
        }
    }
}
