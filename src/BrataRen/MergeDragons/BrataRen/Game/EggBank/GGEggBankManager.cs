/*
 * Keeps the static list of collected eggs, capped at MaxEggs, and raises Updated when the list or
 * an egg changes. Eggs come in through AddEgg, which may defer the event until ConfirmUpdate, or
 * through LoadEggsFromSaveData, which raises nothing. OpenBank empties the list and reports
 * whether it was full. Cost and the on/off state come from the variant in
 * MergeDragonsAppConfig.EGG_BANK_DATA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGEggBankManager
    {
        public const int MaxEggs = 6;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public static           event    Action     Updated = () => { };
        public static readonly  List<GGEggBankItemDefinition> CollectedEggs = new List<GGEggBankItemDefinition>();

        private static GGEggBankVariant GetAbTestVariant()
        {
            return MergeDragonsAppConfig.EGG_BANK_DATA;
        }

        public static bool IsFeatureActive()
        {
            return GetAbTestVariant().isEnabled;
        }

        /// <summary>
        /// Returns false and changes nothing once MaxEggs are held. With updateInstantly false, the
        /// caller calls ConfirmUpdate later to raise Updated.
        /// </summary>
        public static bool AddEgg(bool updateInstantly)
        {
            if (CollectedEggs.Count >= MaxEggs)
            {
                return false;
            }
            
            // No name is set here; Open assigns one later.
            CollectedEggs.Add(new GGEggBankItemDefinition());

            if (updateInstantly)
            {
                ConfirmUpdate();
            }

            return true;
        }

        public static int GetCost()
        {
            var pricing = GetAbTestVariant().pricing;
            // Flat pricing returns value as it stands; otherwise cost scales with eggs held, e.g.
            // 4 eggs at value 50 cost 200, and an empty bank costs 0.
            return pricing.isFlat
                ? pricing.value
                : GetCollectedEggsCount() * pricing.value;
        }

        public static GGRoyalEggBankContents OpenBank()
        {
            // Names and fullness are read before Clear, which would lose both; the mystery egg
            // reward goes only to a bank holding exactly MaxEggs.
            var prefabs = CollectedEggs.Select(e => e.Name).ToArray();
            var is_full = IsFull();
            CollectedEggs.Clear();
            ConfirmUpdate();

            return new GGRoyalEggBankContents
            {
                prefabs             = prefabs,
                rewardMysteryEgg    = is_full,
            };
        }

        public static bool HasUnopenedEggs()
        {
            return CollectedEggs.Any(o => GGEggBankItemDefinition.IsUnopened(o.Name));
        }

        public static bool HasDecisionEggs()
        {
            return CollectedEggs.Any(o => GGEggBankItemDefinition.IsDecision(o.Name));
        }

        public static int GetCollectedEggsCount()
        {
            return CollectedEggs.Count;
        }

        public static bool IsFull()
        {
            return GetCollectedEggsCount() == MaxEggs;
        }

        /// <summary>
        /// Renames the given egg in place and raises Updated at once, unlike AddEgg, which can
        /// defer it.
        /// </summary>
        public static void Open(GGEggBankItemDefinition data, string name)
        {
            data.Name = name;
            Updated();
        }

        public static bool CanGetMysteryEgg()
        {
            return IsFull();
        }
        
        public static int GetRemainingEggCountForMysteryEgg()
        {
            // AddEgg and LoadEggsFromSaveData keep the count at or below MaxEggs, so through them
            // this stays between 0 and MaxEggs.
            return MaxEggs - GetCollectedEggsCount();
        }

        public static void ConfirmUpdate()
        {
            Updated();
        }

        public static string GetRandomEggName()
        {
            return Globals.RandomElement(CollectedEggs).Name;
        }
        
        public static GGEggBankItemDefinition GetEggAt(int index)
        {
            // Past the end gives null rather than throwing; a negative index still reaches the
            // indexer and throws ArgumentOutOfRangeException.
            return index < CollectedEggs.Count ? CollectedEggs[index] : null;
        }

        /// <summary>
        /// Does not raise Updated; call ConfirmUpdate afterwards to notify listeners.
        /// </summary>
        public static void LoadEggsFromSaveData(List<string> listEggs)
        {
            CollectedEggs.Clear();

            if (listEggs.Count > MaxEggs)
            {
                Debug.LogError($"[EggBank] Tried to load more than MaxEggs from save data, count={listEggs.Count}");
            }

            // Only the first MaxEggs entries are looked at, and unknown names among them are
            // dropped, not replaced: 8 saved names with one unknown in the first 6 load 5 eggs.
            var eggLength = Mathf.Min(listEggs.Count, MaxEggs);
            for (var i = 0; i < eggLength; i++)
            {
                if (!MatchObjectDefinition.Definitions.ContainsKey(listEggs[i])) continue;
                
                var newEggItem = new GGEggBankItemDefinition();
                newEggItem.Name = listEggs[i];
                CollectedEggs.Add(newEggItem);
            }
        }
    }
}
