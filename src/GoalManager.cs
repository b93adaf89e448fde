using System;
using System.Collections.Generic;

/// <summary>
/// All quests, read from the goals sheet in chain order.
/// </summary>
public static class GoalManager
{
	private const string FILE_GOALS = "_Data_Goals";

	private static List<Goal> allGoals;

	/// <summary>
	/// False while quest progress is switched off.
	/// </summary>
	public static bool GoalProgressionEnabled { get; private set; } = true;

	/// <summary>
	/// Raised when a completed goal should show as done in the quest panel.
	/// </summary>
	public static event Action<Goal> GoalCompletedInUI;

	public static List<Goal> AllGoals
	{
		get
		{
			if (allGoals == null)
			{
				allGoals = new List<Goal>();
				foreach (ExcelRow row in new ExcelTextDatabase(FILE_GOALS).Rows)
				{
					allGoals.Add(new Goal
					{
						GoalID = (string)row["Goal ID"],
						LevelID = (string)row["Level ID"],
						ChainID = (GoalChainID)Enum.Parse(typeof(GoalChainID), (string)row["Chain ID"]),
						IsFogGoal = (bool)row["Fog Goal"],
						PremiumLand = (int)row["Premium Land"]
					});
				}
			}
			return allGoals;
		}
	}

	public static void DisableGoalProgression()
	{
		GoalProgressionEnabled = false;
	}

	public static void EnableGoalProgression()
	{
		GoalProgressionEnabled = true;
	}

	public static Goal GetPremiumLandGoal()
	{
		return getPremiumLandGoal(1);
	}

	public static Goal GetPremiumLandGoal2()
	{
		return getPremiumLandGoal(2);
	}

	public static Goal GetPremiumLandGoal3()
	{
		return getPremiumLandGoal(3);
	}

	private static Goal getPremiumLandGoal(int i_land)
	{
		return AllGoals.Find(g => g.PremiumLand == i_land);
	}

	internal static void RaiseGoalCompletedInUI(Goal i_goal)
	{
		if (GoalCompletedInUI != null)
		{
			GoalCompletedInUI(i_goal);
		}
	}
}
