/*
 * Reads breed rows from one or more named text tables into DragonBreed records, one record per
 * row, in table order.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons.DragonBook
{
    public static class DragonBreedLoader
    {
        public const string FILE_MAIN = "_Data_Breeds";
        public const string FILE_EVENT = "_Data_Breeds_Event";

        public static DragonBreed[] Load(params string[] filenames)
        {
            var breeds = new List<DragonBreed>();

            var database = new ExcelTextDatabase(filenames);

            for (int i = 0; i < database.Rows.Count; i++)
            {
                ExcelRow row = database.Rows[i];

                // Enum.Parse is called case-sensitive here and throws on an unknown name, so the
                // Type and Rarity cells must match member names exactly.
                var breed = new DragonBreed
                {
                    id = (string) row["Breed Chain ID"],
                    type = (MonsterTypeID) System.Enum.Parse(typeof(MonsterTypeID), (string) row["Type"]),
                    rarity = (RarityID) System.Enum.Parse(typeof(RarityID), (string) row["Rarity"]),
                    sortOrder = (int) row["Sort Order"],
                    shortNameKey = (string) row["Short Name Key"],
                };
                breeds.Add(breed);
            }


            return breeds.ToArray();
        }
    }
}
