/*
 * Turns live game objects and breed data into dragon book entries. BuildBook collects every breed
 * along with all egg and monster objects and hands them to the DragonBook constructor. That
 * constructor calls back into BuildBreed and BuildItem for each tab and entry.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.DragonBook
{
    public static class DragonBookBuilder
    {
        public static DragonBook BuildBook(SaveData_DragonBook saveData)
        {
            return new DragonBook(GameData.breeds, GetAllObjs(), saveData);
        }

        public static DrawnObject[] GetAllObjs()
        {
            IEnumerable<DrawnObject> dragons = Monster.Monsters.Cast<DrawnObject>();
            List<DrawnObject> eggs = GetEggs();

            // Union drops repeats, so an object listed both as an egg and as a monster appears
            // only once.
            return eggs.Union(dragons).ToArray();
        }

        private static List<DrawnObject> GetEggs()
        {
            if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.Eggs))
            {
                return new List<DrawnObject>(0);
            }

            // Eggs without a chain id are left out, and a missing Eggs category yields an empty
            // list.
            return DrawnObject.CategoryObjects[CategoryID.Eggs]
                .Where(obj => !string.IsNullOrEmpty(obj.Definition.ChainLocID))
                .ToList();
        }

        public static DragonBookTab BuildBreed(DragonBreed breed)
        {
            return new DragonBookTab(breed, GetEggPrefab(breed.id));
        }

        public static DragonBookItem BuildItem(DrawnObject obj)
        {
            // The monster check comes first, so an object that is both becomes a Dragon item; an
            // object that is neither gives null.
            if (obj.IsAMonster)
            {
                return BuildItemDragon(obj.AsMonster);
            }

            if (obj.HasCategory(CategoryID.Eggs))
            {
                return BuildItemEgg(obj);
            }

            return null;
        }

        private static DragonBookItem BuildItemEgg(DrawnObject obj)
        {
            return new DragonBookItem
            {
                guid = obj.GUID,
                type = DragonBookItem.Type.Egg,
                breedId = obj.Definition.ChainLocID,
                name = obj.Definition.Name,
                prefab = obj.Definition.PrefabName,
                level = obj.Definition.ItemLevel,
                dragonPower = obj.Definition.DragonPower,
                order = obj.Definition.ChainPosition,
            };
        }

        /// <summary>
        /// A dragon takes its own first name, while an egg uses its definition's name.
        /// </summary>
        private static DragonBookItem BuildItemDragon(Monster obj)
        {
            return new DragonBookItem
            {
                guid = obj.GUID,
                type = DragonBookItem.Type.Dragon,
                breedId = obj.Definition.ChainLocID,
                name = obj.FirstName,
                prefab = obj.Definition.PrefabName,
                level = obj.Definition.ItemLevel,
                dragonPower = obj.Definition.DragonPower,
                order = obj.Definition.ChainPosition,
            };
        }

        /// <summary>
        /// The chain is looked up by the English text of breedId. The result is null when no chain
        /// exists, an empty string when the chain is empty, and otherwise the prefab of the chain's
        /// first entry.
        /// </summary>
        private static string GetEggPrefab(string breedId)
        {
            string breedKey = LanguageManager.GetEnglish(breedId);

            if (!DiscoveryChain.DiscoveryChains.ContainsKey(breedKey))
            {
                return null;
            }

            DiscoveryChain chain = DiscoveryChain.DiscoveryChains[breedKey];

            if (chain.ChainSize <= 0)
            {
                return string.Empty;
            }

            return chain.Chain[0].PrefabName;
        }
    }
}
