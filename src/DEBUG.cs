/// <summary>
/// Debug switches, flipped by the console commands and read by the game.
/// </summary>
public static class DEBUG
{
	public static bool CameraBoundsUnlocked;
	public static bool CameraDebugCoordsEnabled;
	public static bool CameraDebugStateEnabled;
	public static bool DisableMatching;
	public static bool EnemiesOff;
	public static bool ForceAllMonstersToRelax;
	public static bool ForceAllMonstersToSleep;
	public static bool Tips_AllowRepeats;
}
