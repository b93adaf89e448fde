/*
 * Loads three egg bank data tables into static lookups and draws random results from them. Init
 * must run first: it fills drop chances per event, egg contents per slot and the mystery egg loot
 * list, and the getters index those collections directly. GetSpawnedEggCount turns an event's rows
 * into a weighted table of egg counts, which TrySpawnEggBankItems expands into a list of names.
 * GetEggContent and GetRandomMysteryEggLoot each build their own weight table and pass it to
 * Globals.RandomElementWeighted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public static class GGEggBankItemDropManager
    {
        private const  string DropRatesDataFileName           = "_Data_EggBankDropRates";
        private const  string EggContentDataFileName          = "_Data_EggBankEggContent";
        private const  string MysteryEggContentDataFileName   = "_Data_EggBankMysteryItems";

        /// <summary>
        /// Rows for one event in table order; GetSpawnedEggCount uses each row's Count as a
        /// dictionary key, so two rows of one event with the same Count make Dictionary.Add throw
        /// there.
        /// </summary>
        private static readonly Dictionary<GGEggBankItemDropEvent, List<GGEggBankItemDropChanceData>> DropChances = new Dictionary<GGEggBankItemDropEvent, List<GGEggBankItemDropChanceData>>();
        /// <summary>
        /// Keyed by slot, including EggContentSlot.None for rows whose Slot text is not recognised.
        /// </summary>
        private static readonly Dictionary<EggContentSlot        , List<GGEggBankEggContentData     >> EggContent = new Dictionary<EggContentSlot        , List<GGEggBankEggContentData     >>();

        /// <summary>
        /// Filled by Init and read whole by GetRandomMysteryEggLoot, where each entry's weight
        /// counts relative to the sum of all weights.
        /// </summary>
        public static readonly List<GGEggBankMysteryEggLootData> MysteryEggLoots = new List<GGEggBankMysteryEggLootData>();

        /// <summary>
        /// Call once before any getter: the collections are only appended to, so a second call adds
        /// every row again.
        /// </summary>
        public static void Init()
        {
            ParseDropRates();
            ParseEggContent();
            ParseMyteryEggContent();
        }

        private static void ParseMyteryEggContent()
        {
            var database = new ExcelTextDatabase(MysteryEggContentDataFileName);
            foreach (var row in database.Rows)
            {
                // Min Drops and Max Drops bound how many items one loot yields;
                // GetRandomMysteryEggLoot draws the count from this range.
                var data = new GGEggBankMysteryEggLootData
                {
                    saveId      = (string) row["Save ID"   ],
                    prefabId    = (string) row["Prefab ID" ],
                    weight      = (int   ) row["Weight"    ],
                    rangeDrop   = new RangeI((int) row["Min Drops"], (int) row["Max Drops"])
                };

                MysteryEggLoots.Add(data);
            }
        }
        
        private static void ParseDropRates()
        {
            var database = new ExcelTextDatabase(DropRatesDataFileName);
            foreach (var row in database.Rows)
            {
                var eventName = (string) row["Event"];
                var dropEvent = eventName switch
                {
                    "Daily Chest"   => GGEggBankItemDropEvent.DailyChest,
                    "Kala"          => GGEggBankItemDropEvent.Kala,
                    _               => GGEggBankItemDropEvent.None,
                };

                // Rows with an unknown Event name are skipped with a warning, so they never reach
                // DropChances.
                if (dropEvent == GGEggBankItemDropEvent.None)
                {
                    Debug.LogWarning($"Parsing egg bank drop chances: event {eventName} not recognized!");
                    continue;
                }

                var probability = (float) row["Chance"];
                var count       = (int)   row["Count" ];
                
                var data = new GGEggBankItemDropChanceData { Chance = probability, Count = count };

                // Groups rows per event, keeping the order they appear in the table.
                if (DropChances.ContainsKey(dropEvent))
                {
                    DropChances[dropEvent].Add(data);
                }
                else
                {
                    DropChances[dropEvent] = new List<GGEggBankItemDropChanceData> { data };
                }
            }
        }

        private static void ParseEggContent()
        {
            var database = new ExcelTextDatabase(EggContentDataFileName);
            foreach (var row in database.Rows)
            {
                EggContentSlot slot;
                switch ((string) row["Slot"])
                {
                    case "Unopened"   : slot = EggContentSlot.Unopened; break;
                    case "Decision:1" : slot = EggContentSlot.Decision1; break;
                    case "Decision:2" : slot = EggContentSlot.Decision2; break;
                    case "Decision:3" : slot = EggContentSlot.Decision3; break;
                    // Unlike drop rates, an unknown Slot does not skip the row: it is kept under
                    // EggContentSlot.None.
                    default           : slot = EggContentSlot.None; break;
                }

                var type = (string) row["Type"];

                SpecialSelector specialSelector;
                switch((string) row["Misc"])
                {
                    case "Dupe"         : specialSelector = SpecialSelector.Dupe; break;
                    // The Misc text maps to differently named selectors: Unweighted gives
                    // Purchased and Weighted gives PurchasedWeighted; any other text gives None.
                    case "Unweighted"   : specialSelector = SpecialSelector.Purchased; break;
                    case "Weighted"     : specialSelector = SpecialSelector.PurchasedWeighted; break;
                    default             : specialSelector = SpecialSelector.None; break;
                }

                var chance = (float) row["Chance"];

                var data = new GGEggBankEggContentData
                {
                    Type = type,
                    Selector = specialSelector,
                    Chance = chance,
                };

                if (EggContent.ContainsKey(slot))
                {
                    EggContent[slot].Add(data);
                }
                else
                {
                    EggContent[slot] = new List<GGEggBankEggContentData> { data };
                }
            }
        }

        /// <summary>
        /// The list holds only the name JeweledEggNormal, repeated as many times as
        /// GetSpawnedEggCount draws; a draw of 0 gives an empty list.
        /// </summary>
        public static List<string> TrySpawnEggBankItems(GGEggBankItemDropEvent dropEvent)
        {
            return Enumerable.Repeat("JeweledEggNormal", GetSpawnedEggCount(dropEvent)).ToList();
        }
        
        public static GGEggBankMysteryEggLoot GetRandomMysteryEggLoot()
        {
            // Each loot entry is its own key with its weight as a float; the drawn entry's range
            // then picks the item count.
            var dict = MysteryEggLoots.ToDictionary(l => l, l => (float) l.weight);
            var data = Globals.RandomElementWeighted(dict);
            return new GGEggBankMysteryEggLoot { prefabId = data.prefabId, count = data.rangeDrop.Random() };
        }
        
        private static int GetSpawnedEggCount(GGEggBankItemDropEvent dropEvent)
        {
            var probabilities = new Dictionary<int, float>();
            // Throws KeyNotFoundException if the table had no rows for this event, such as for
            // None.
            var event_drop_chances = DropChances[dropEvent];
            var remaining_probability = 1f;
            
            foreach (var data in event_drop_chances)
            {
                remaining_probability -= data.Chance;
                probabilities.Add(data.Count, data.Chance);
            }
            
            // Chances are treated as fractions of 1. Example: rows (Chance 0.5, Count 1) and
            // (Chance 0.2, Count 2) leave 0.3, giving weights {1: 0.5, 2: 0.2, 0: 0.3}, so no egg
            // drops 30% of the time. Above 1 in total only a warning is logged, and the weights go
            // on unchanged with no zero entry.
            if (remaining_probability < 0)
            {
                Debug.LogWarning($"Check drop egg chances for event {Enum.GetName(typeof(GGEggBankItemDropEvent), dropEvent)}. It appears to be more then 100% in total");
            }
            else if (remaining_probability > 0)
            {
                // A row with Count 0 already in the table would make this Add throw, since key 0
                // would exist.
                probabilities.Add(0, remaining_probability);
            }

            return Globals.RandomElementWeighted(probabilities);
        }

        public static GGEggBankEggContentData GetEggContent(EggContentSlot slot)
        {
            var probabilities   = new Dictionary<GGEggBankEggContentData, float>();
            // Throws KeyNotFoundException for a slot with no rows; each row's Chance is used as
            // its weight as it stands, with no zero entry added, so the chances need not sum to 1.
            var egg_content     = EggContent[slot];
            foreach(var data in egg_content)
            {
                probabilities.Add(data, data.Chance);
            }

            return Globals.RandomElementWeighted(probabilities);
        }
    }
}
