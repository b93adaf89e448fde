/*
 * Shows the competition leaderboard. Init starts a coroutine that waits half a second, requests
 * scores from the leaderboard controller, and fills the five reward slots. The score callback then
 * writes names and scores into the pre-placed row views, highlighting the player's own row. Update
 * rewrites the timer label every frame from the competition state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using BrataRen.MergeDragons.Components.GGCompetition;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.MergeDragons;

public class GGLeaderboardView : MonoBehaviour
{
    /// <summary>
    /// Delay before the score request, so the first refresh comes half a second after Init.
    /// </summary>
    private const float k_waitBeforeleaderboardRefresh = 0.5f; //secs
    /// <summary>
    /// Text written into rows past the last ranking.
    /// </summary>
    private const string k_EmptyField = "---";

	public GGCompetitionLeaderboardRewardItem_View diamondReward;
	public GGCompetitionLeaderboardRewardItem_View platinumReward;
	public GGCompetitionLeaderboardRewardItem_View goldReward;
	public GGCompetitionLeaderboardRewardItem_View silverReward;
	public GGCompetitionLeaderboardRewardItem_View bronzeReward;

	/// <summary>
	/// Row view i shows ranking i, so the list length caps how many ranks appear.
	/// </summary>
	public List<GGCompetitionLeaderboardItem_View> items = new List<GGCompetitionLeaderboardItem_View>();

    public UILabel timer;

    public void Init(string leaderboardKey)
    {
        StartCoroutine(UpdateLeaderboard(leaderboardKey));
    }

	void Update()
	{
		// Only Live and Finished change the label; any other state leaves the previous text in
		// place.
		switch (GGEventManager.GetCompetitionDefinition().GetCompetitionState())
		{
			case GGCompetitionDefinition.CompetitionState.Live:
				timer.text = GGEventDefinition.FormatTimeSpan(GGEventManager.GetCompetitionDefinition().GetTimeUntilEventEnds());
				break;
			case GGCompetitionDefinition.CompetitionState.Finished:
				timer.text = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Leadeboard_Final_Results;
				break;
		}
	}

	void UpdateAwards()
	{
		for (int i = 0; i < GGCompetitionDefinitionUtils.GetLeaderboardRewards().Length; i++)
		{
			LeaderboardReward leaderboardReward = GGCompetitionDefinitionUtils.GetLeaderboardRewards()[i];
			GGCompetitionLeaderboardRewardItem_View rewardItem;
			// Tiers 0 to 4 map to diamond down to bronze; any other tier also uses the bronze
			// slot, so a later reward overwrites whatever an earlier one wrote there.
			switch (leaderboardReward.tier)
			{
				case 0:
					rewardItem = diamondReward;
					break;
				case 1:
					rewardItem = platinumReward;
					break;
				case 2:
					rewardItem = goldReward;
					break;
				case 3:
					rewardItem = silverReward;
					break;
				case 4:
					rewardItem = bronzeReward;
					break;
				default:
					rewardItem = bronzeReward;
					break;
			}

			rewardItem.tier = leaderboardReward.tier;
			DrawnObject.CreateIcon_ForNGUI(leaderboardReward.object_id, rewardItem.icon);
			rewardItem.multiplier.text = string.Format("x{0}", leaderboardReward.quantity);
			rewardItem.Init();
		}
	}

	IEnumerator UpdateLeaderboard(string leaderboardKey)
    {
        yield return new WaitForSeconds(k_waitBeforeleaderboardRefresh);
        // UpdateAwards runs right after the request and does not use its result.
        GGLeaderboardController.Instance.GetLeaderboardScores(leaderboardKey, OnGetScoresSuccessCallback);

		UpdateAwards();
    }

    private void OnGetScoresSuccessCallback(ILeaderboardRemoteAdapter leaderboard)
    {
        if (leaderboard == null)
        {
            // A null result leaves every row as it was.
            return;
        }

        for (int i = 0; i < items.Count; i++)
        {
            GGCompetitionLeaderboardItem_View item = items[i];

            if (item == null)
            {
                // A missing row view ends the loop, so rows after it stay unchanged.
                return;
            }

            // With 3 rankings and 5 rows, rows 0 to 2 get data and rows 3 and 4 get "---"; empty
            // rows keep whatever background was last set.
            if (i + 1 <= leaderboard.Rankings.Count)
            {
                var result = leaderboard.Rankings[i];
                item.labelName.text = result.PlayerName;
                item.labelScore.text = string.Format("{0}", result.Score);

                if (result.ItIsMe)
                {
                    item.bgPlayer.SetActive(true);
                    item.bgNormal.SetActive(false);
                }
                else
                {
                    item.bgPlayer.SetActive(false);
                    item.bgNormal.SetActive(true);
                }
            }
            else
            {
                item.labelName.text = k_EmptyField;
                item.labelScore.text = k_EmptyField;
            }
        }
    }
}
