using System.Collections.Generic;

/// <summary>
/// The bouncing arrows that point the player at a part of a screen. Drawing them is the engine's:
/// here only which arrows are shown is kept.
/// </summary>
public static class BouncingArrow
{
	private static readonly HashSet<HelpArrowTypeID> s_shown = new HashSet<HelpArrowTypeID>();

	public static void Enable(HelpArrowTypeID type)
	{
		s_shown.Add(type);
	}

	public static void Disable(HelpArrowTypeID type)
	{
		s_shown.Remove(type);
	}
}

public enum HelpArrowTypeID
{
	Friends,
	LevelWinGoal
}
