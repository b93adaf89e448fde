using System.Collections.Generic;
using BrataRen.MergeDragons;

/// <summary>
/// The in-level bar of the live event: the next reward, the points in the current tier and the
/// tiers reached.
/// </summary>
public class Component_NGUI_EventBar : Singleton<Component_NGUI_EventBar>
{
	public UILabel m_rewardLabel;
	public UILabel m_currentProgressLabel;
	public UILabel m_overallProgressLabel;

	public string RewardId { get; private set; }
	public int ProgressInTier { get; private set; }
	public int PointsInTier { get; private set; }
	public int Level { get; private set; }

	/// <summary>
	/// Moves the bar from one progress to the next; this build shows the end state at once.
	/// </summary>
	public void AnimateIncrease(GGEventProgress i_from, GGEventProgress i_to, List<GGEventRewardTier> i_tiers)
	{
		SetReward(i_to.rewardId);
		SetCurrentRewardProgress(i_to.progressInCurrentTier, i_to.pointsInCurrentTier);
		SetOverallRewardProgress(i_to.level);
	}

	public void SetReward(string i_rewardId)
	{
		RewardId = i_rewardId;
		if (m_rewardLabel != null)
		{
			m_rewardLabel.text = i_rewardId;
		}
	}

	public void SetCurrentRewardProgress(int i_progress, int i_points)
	{
		ProgressInTier = i_progress;
		PointsInTier = i_points;
		if (m_currentProgressLabel != null)
		{
			m_currentProgressLabel.text = i_progress + "/" + i_points;
		}
	}

	public void SetOverallRewardProgress(int i_level)
	{
		Level = i_level;
		if (m_overallProgressLabel != null)
		{
			m_overallProgressLabel.text = i_level.ToString();
		}
	}
}
