namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    /// <summary>
    /// The booster the player is using; None while no booster is picked.
    /// </summary>
    public enum GGBoosterType
    {
        None
    }
}
