namespace BrataRen.MergeDragons
{
    /// <summary>
    /// What an offer item grants: an object or a dragon by item ID, or an amount of a currency.
    /// </summary>
    public enum OfferItemType
    {
        IN_GAME_ITEM,
        MONSTER,
        COIN,
        STONE,
        GEM
    }
}
