namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    /// <summary>
    /// The egg bank's test variant, as the settings context holds it under "egg_bank". A new one
    /// stands for the defaults.
    /// </summary>
    public class GGEggBankVariant
    {
    }
}
