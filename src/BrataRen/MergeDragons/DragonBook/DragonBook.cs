/*
 * Keeps the dragon book: one tab per breed, the eggs and dragons found for each breed, and which
 * breeds the player has seen or discovered. The constructor restores the seen and discovered ids
 * from save data and builds one tab and one empty item list per breed. It then files every valid
 * object under its breed and by GUID. AddObj and RemoveObj keep both indexes in step during play,
 * and GetSaveObj writes back only the seen and discovered id sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBook
    {
        /// <summary>
        /// These id sets are all that GetSaveObj persists; the tab flags mirror them.
        /// </summary>
        private HashSet<string> seenBreeds = new HashSet<string>();
        private HashSet<string> discoveredBreeds = new HashSet<string>();
        /// <summary>
        /// IsValidObj rejects objects whose breed is outside this set, which keeps the
        /// items[item.breedId] lookups from failing.
        /// </summary>
        private HashSet<string> breedIds;
        private DragonBookTab[] breeds;
        /// <summary>
        /// The same DragonBookItem instances are indexed two ways: per breed, with each list kept
        /// sorted by order, and by object GUID.
        /// </summary>
        private Dictionary<string, List<DragonBookItem>> items;
        private Dictionary<ulong, DragonBookItem> itemsByGuid;

        public DragonBook(
            DragonBreed[] breeds,
            DrawnObject[] items,
            SaveData_DragonBook saveData)
        {
            if (saveData != null)
            {
                seenBreeds.UnionWith(saveData.seenBreeds);
                discoveredBreeds.UnionWith(saveData.discoveredBreeds);
            }

            this.items = new Dictionary<string, List<DragonBookItem>>(breeds.Length);
            this.itemsByGuid = new Dictionary<ulong, DragonBookItem>(items.Length);
            // This must be set before the objects are filtered below, because IsValidObj reads it.
            this.breedIds = new HashSet<string>(breeds.Select(b => b.id));
            this.breeds = breeds.Select(b =>
                {
                    DragonBookTab tab = DragonBookBuilder.BuildBreed(b);
                    tab.isDiscovered = discoveredBreeds.Contains(tab.breedId);
                    tab.isSeen = seenBreeds.Contains(tab.breedId);
                    // Each breed gets a list, so every valid item has a list to join; a repeated
                    // breed id would make this Add throw.
                    this.items.Add(b.id, new List<DragonBookItem>());

                    return tab;
                })
                .ToArray();

            // A GUID that appears twice among valid objects makes itemsByGuid.Add throw here,
            // whereas AddObj only logs such repeats.
            foreach (var obj in items.Where(IsValidObj))
            {
                DragonBookItem item = DragonBookBuilder.BuildItem(obj);
                this.items[item.breedId].Add(item);
                this.itemsByGuid.Add(item.guid, item);
            }

            SortBreeds();

            foreach (List<DragonBookItem> itemList in this.items.Values)
            {
                SortItems(itemList);
            }
        }

        public int breedCount => breeds.Length;

        /// <summary>
        /// breedId must name a loaded breed, because the result of GetBreed is used without a null
        /// check.
        /// </summary>
        public void SetSeen(string breedId)
        {
            DragonBookTab breed = GetBreed(breedId);
            breed.isSeen = true;
            seenBreeds.Add(breedId);
        }

        public DragonBookItem GetItem(ulong guid)
        {
            if (!this.itemsByGuid.ContainsKey(guid))
            {
                return null;
            }

            return this.itemsByGuid[guid];
        }

        /// <summary>
        /// A known breed returns the live internal list, so changes made by the caller alter the
        /// book; an unknown id gets a fresh empty list.
        /// </summary>
        public List<DragonBookItem> GetItems(string breedId)
        {
            if (!this.items.ContainsKey(breedId))
            {
                return new List<DragonBookItem>(0);
            }

            return this.items[breedId];
        }

        public List<DragonBookItem> GetAllItems()
        {
            // This returns a copy, unlike GetItems and GetBreeds, which hand out internal storage.
            return new List<DragonBookItem>(this.itemsByGuid.Values);
        }

        public DragonBookTab[] GetBreeds()
        {
            return this.breeds;
        }

        public DragonBookTab GetBreed(string breedId)
        {
            for (int i = 0; i < this.breeds.Length; i++)
            {
                if (this.breeds[i].breedId == breedId)
                {
                    return this.breeds[i];
                }
            }

            return null;
        }

        public DragonBookItem AddObj(DrawnObject obj)
        {
            if (!IsValidObj(obj))
            {
                return null;
            }

            if (this.itemsByGuid.ContainsKey(obj.GUID))
            {
                Debug.LogWarning(
                    "Duplicate item in dragon book: " + obj.GUID + "=" + obj.Definition.Name);
                return null;
            }

            DragonBookItem item = DragonBookBuilder.BuildItem(obj);
            this.items[item.breedId].Add(item);
            this.itemsByGuid.Add(item.guid, item);
            SortItems(this.items[item.breedId]);

            DragonBookTab breed = GetBreed(item.breedId);

            // The first item of a breed marks that breed discovered and re-sorts the tabs, which
            // moves it ahead of every undiscovered breed.
            if (!breed.isDiscovered)
            {
                breed.isDiscovered = true;
                this.discoveredBreeds.Add(breed.breedId);
                SortBreeds();
            }

            return item;
        }

        public bool RemoveObj(DrawnObject obj)
        {
            if (!IsValidObj(obj))
            {
                return false;
            }

            DragonBookItem item = GetItem(obj.GUID);

            if (item == null)
            {
                return false;
            }

            // Removal leaves the breed's discovered flag set, even if its item list becomes empty.
            this.itemsByGuid.Remove(obj.GUID);
            this.items[item.breedId].Remove(item);

            return true;
        }

        public SaveData_DragonBook GetSaveObj()
        {
            return new SaveData_DragonBook
            {
                seenBreeds = new List<string>(this.seenBreeds),
                discoveredBreeds = new List<string>(this.discoveredBreeds),
            };
        }

        private void SortItems(List<DragonBookItem> items)
        {
            items.Sort((a, b) => a.order.CompareTo(b.order));
        }

        private void SortBreeds()
        {
            // Discovered breeds come first, then ascending order. Example: B discovered with order
            // 5 and A undiscovered with order 1 sort as B, A.
            Array.Sort(this.breeds, (a, b) =>
            {
                if (!b.isDiscovered && a.isDiscovered)
                {
                    return -1;
                }

                if (b.isDiscovered && !a.isDiscovered)
                {
                    return 1;
                }

                return a.order.CompareTo(b.order);
            });
        }

        public bool IsValidObj(DrawnObject obj)
        {
            bool isDesiredObj = obj.IsAMonster || obj.HasCategory(CategoryID.Eggs);
            bool isAlive = !obj.Dead;
            return isDesiredObj && isAlive && this.breedIds.Contains(obj.Definition.ChainLocID);
        }

        /// <summary>
        /// The cache is static, so results are shared by every DragonBook and stay cached until
        /// ClearMergeInfoCache is called, even after AddObj or RemoveObj change the counts.
        /// </summary>
        private static readonly Dictionary<string, DragonBookItem.MergeInfo> MERGE_INFO_CACHE =
            new Dictionary<string, DragonBookItem.MergeInfo>();

        public void ClearMergeInfoCache()
        {
            MERGE_INFO_CACHE.Clear();
        }

        public DragonBookItem.MergeInfo GetMergeInfo(string prefabName)
        {
            if (MERGE_INFO_CACHE.ContainsKey(prefabName))
            {
                return MERGE_INFO_CACHE[prefabName];
            }

            // Counts book items with this prefab whose definition has a match recipe, so a prefab
            // with no recipe counts 0. Example: 2 matches give None, 4 give Merge3, and 5 or more
            // give Merge5.
            int fuseCount = this.itemsByGuid.Values
                .ToList()
                .FindAll(i => i.prefab == prefabName && MatchObjectDefinition.Definitions[i.prefab].MatchRecipe != null)
                .Count;

            var info = fuseCount >= 5 ? DragonBookItem.MergeInfo.Merge5 :
                fuseCount >= 3 ? DragonBookItem.MergeInfo.Merge3 :
                DragonBookItem.MergeInfo.None;

            MERGE_INFO_CACHE[prefabName] = info;

            return info;
        }

        public int[] GetCountPerLevel(string breedId)
        {
            // The array has eleven slots, indexes 0 to 10; items of level 11 or higher are logged
            // and skipped.
            var result = new int[11];

            foreach (var item in this.GetItems(breedId))
            {
                var level = item.level;

                if (level < result.Length)
                {
                    // Eggs shift down one slot, so a level 1 egg counts at index 0 while a level 3
                    // dragon counts at index 3.
                    if (item.type == DragonBookItem.Type.Egg)
                    {
                        level--;
                    }

                    result[level]++;
                }
                else
                {
                    Debug.LogError("Dragon level is higner then expected. Increase array size.");
                }
            }

            return result;
        }

        /// <summary>
        /// This is the same key that IsValidObj checks against breedIds.
        /// </summary>
        public static string GetBreedId(DrawnObject obj)
        {
            return obj.Definition.ChainLocID;
        }
    }
}
