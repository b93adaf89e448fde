/// <summary>
/// The kinds of effect whose number CriticalMassRemoval keeps down; 0 is left unset.
/// </summary>
public enum MassRemovalTypeID
{
	NONE,
	ChestParticles,
	MiscParticles,
	OrbFloatingAnim
}
