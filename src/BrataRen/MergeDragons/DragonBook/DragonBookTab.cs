/*
 * Wraps one breed for display together with its egg prefab and its seen and discovered flags; id,
 * rarity and order read through to the breed, and the name is localized on each access.
 */
namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookTab
    {
        private readonly DragonBreed breed;
        public string prefab;
        public bool isDiscovered;
        public bool isSeen;

        public DragonBookTab(DragonBreed breed, string prefab)
        {
            this.breed = breed;
            this.prefab = prefab;
        }

        public string breedId => this.breed.id;
        public RarityID rarity => this.breed.rarity;
        public int order => this.breed.sortOrder;
        public string breedName => I2.Loc.ScriptLocalization.Get(this.breed.shortNameKey);
    }
}
