using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.MergeDragons.Components.GGCompetition;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using System;
using UnityEngine;

/// <summary>
/// Shows the player's final competition rank and grants the rank reward, once per Init until the
/// dialog is closed.
/// </summary>
public class Component_NGUI_ModalCompetitionOver : MonoBehaviour
{
    public Component_NGUI_CompetitionWelcomeRewardItem RewardItem;

    private string _eventJson;
    private Action _onSuccess;

    private bool _isLocked;

    /// <summary>
    /// Repeated calls are ignored while locked; the close or OK button clears the lock (or the
    /// lookup, when it shows no dialog), so one lookup and one grant per showing.
    /// </summary>
    public void Init(string leaderboardId, string eventJson, Action onSuccess)
    {
        if (_isLocked)
        {
            return;
        }
        _isLocked = true;

        this._onSuccess = onSuccess;
        _eventJson = eventJson;

        GGLeaderboardController.Instance.GetLeaderboardScores(
            leaderboardId,
            OnLeaderboardConnectSuccess
        );
    }

    private void OnLeaderboardConnectSuccess(ILeaderboardRemoteAdapter leaderboard)
    {
        var rankings = leaderboard.Rankings;
        int myPosition = -1;
        // The loop keeps scanning, so if several entries are marked as the player the last one
        // wins.
        for (int i = 0; i < rankings.Count; i++)
        {
            if (rankings[i].ItIsMe)
            {
                myPosition = i;
            }
        }

        // A player absent from the rankings gets no reward and no dialog, but the success callback
        // still runs; with no dialog to close, the lock is cleared here.
        if (myPosition < 0)
        {
            _isLocked = false;
            _onSuccess();
            return;
        }

        GGEventCustomData2 eventDefinition = JsonUtility.FromJson<GGEventCustomData2>(_eventJson);
        LeaderboardReward reward = GGCompetitionDefinitionUtils.GetRewardFromRank(
            eventDefinition.leaderboard_rewards,
            myPosition
        );

        // A rank past the last reward tier wins nothing either.
        if (reward == null)
        {
            _isLocked = false;
            _onSuccess();
            return;
        }

        gameObject.SetActive(true);

        // Each unit is queued separately, so a quantity of 3 adds the same id three times; zero or
        // negative adds nothing.
        for (int i = 0; i < reward.quantity; i++)
        {
            SaveLoad.AddItemToSavedBringHomeRewards(reward.object_id);
        }

        // The success callback runs before the reward item view is filled in.
        _onSuccess();
        Init(
            reward.object_id,
            reward.quantity,
            myPosition,
            reward.tier
        );
    }

    private void Init(
        string rewardId,
        int itemCount,
        int position,
        int level)
    {
        RewardItem.InitForEventOver(rewardId, itemCount, position, level);
    }

    public void OnCloseClicked()
    {
        gameObject.SetActive(false);
        GGCompetitionLeaderboardModal.CloseWindow();

        _isLocked = false;
    }

    public void OnOkClicked()
    {
        gameObject.SetActive(false);
        GGCompetitionLeaderboardModal.CloseWindow();

        _isLocked = false;
    }
}
