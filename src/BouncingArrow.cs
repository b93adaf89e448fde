using System.Collections.Generic;

/// <summary>
/// The bouncing arrows that point the player at a part of the screen, one for each kind of help.
/// Drawing them is the engine's; this keeps which are showing.
/// </summary>
public static class BouncingArrow
{
	public static readonly HashSet<HelpArrowTypeID> Showing = new HashSet<HelpArrowTypeID>();

	public static void Enable(HelpArrowTypeID i_type)
	{
		Showing.Add(i_type);
	}

	public static void Disable(HelpArrowTypeID i_type)
	{
		Showing.Remove(i_type);
	}
}

public enum HelpArrowTypeID
{
	Friends,
	LevelWinGoal
}
