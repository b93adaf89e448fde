using BrataRen.MergeDragons;

/// <summary>
/// One quest of a level's chain. Completing or skipping it is kept in the DB.
/// </summary>
public class Goal
{
	internal const string k_dbKey = "md__goal_";

	public string GoalID;
	public string LevelID;
	public GoalChainID ChainID;
	public bool IsFogGoal;
	/// <summary>
	/// The premium land (1, 2 or 3) that buying completes this goal; 0 for none.
	/// </summary>
	public int PremiumLand;

	public bool Complete
	{
		get { return GGServices.GetDB().GetBool(k_dbKey + GoalID); }
	}

	/// <summary>
	/// Completes the goal whatever its progress.
	/// </summary>
	public void ForceComplete()
	{
		GGServices.GetDB().SetBool(k_dbKey + GoalID, true, true);
	}

	/// <summary>
	/// Skips the quest: it counts as done and the chain moves on.
	/// </summary>
	public void Skip()
	{
		ForceComplete();
	}

	/// <summary>
	/// Tells the quest panel that a completed goal is done.
	/// </summary>
	public void Debug_TryCompleteGoalInUI()
	{
		if (Complete)
		{
			GoalManager.RaiseGoalCompletedInUI(this);
		}
	}
}
