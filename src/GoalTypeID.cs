/// <summary>
/// Enumerates goal kinds, with NONE as the default value zero and the rest numbered consecutively
/// in declaration order.
/// </summary>
public enum GoalTypeID
{
	NONE,
	Create,
    Match,
    Match5Plus,
    Activate,
    DieFromTimeout,
    HealLandCell,
    HaveHealedLand,
    Have,
    Score,
    DragonPower,
    HarvestFrom,
    DropDragonOn,
    HealAllLand,
    HealDeadLandWithMatch,
    MatchOnDeadLand,
    KillZomblins,
    DestroyFromNoHP,
    PremiumLand,
    CloudDungeon,
    PremiumLand2,
    PremiumLand3
}
