/*
 * Marks an egg bank item by name, starting as the unopened egg, and lets callers test any name
 * against the unopened and decision egg names.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGEggBankItemDefinition
    {
        private const string InitialEgg = "JeweledEggNormal";
        private const string DecisionEgg = "JeweledEggDecision";

        public string Name = InitialEgg;

        public static bool IsUnopened(string name)
        {
            return name == InitialEgg;
        }

        public static bool IsDecision(string name)
        {
            return name == DecisionEgg;
        }
    }
}
