/*
 * A flat record for one egg or dragon in the book; order sorts items within a breed, and merge
 * holds one of three merge tiers.
 */
namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookItem
    {
        public ulong guid;
        public Type type;
        public string breedId;
        public string name;
        public string prefab;
        public int level;
        public int dragonPower;
        public int order;
        public MergeInfo merge;

        public enum Type
        {
            Egg,
            Dragon,
        }

        public enum MergeInfo
        {
            None,
            Merge3,
            Merge5
        }
    }
}
