/*
 * Tests competition live events. PutCompetition reshapes an example event file and registers it
 * before boot. The game then loads the event, the player earns points by merging in the event
 * level, and MyScore reads the score back through the leaderboard module. The tests move past the
 * end time by setting the timer service's RemoteLocalTimeDelta instead of waiting. They check
 * rewards through the list of items waiting to be brought home and the event's save flag. Two
 * further tests check the rank-to-reward lookup and the competition state on their own.
 */
using System;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using BrataRen.MergeDragons.Components.GGCompetition;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CompetitionTests : GameTest
{
    /// <summary>
    /// The example live event (a competition on the leaderboard "winter_cup"), live from an hour ago for a day;
    /// a merge earns a thousand times its points, above the scores that other tests leave on the backend stand-in,
    /// for tiers a hundred times higher.
    /// </summary>
    static void PutCompetition()
    {
        var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LiveEvent", "winter.json")));
        // CustomData is JSON held inside a string, so the multiplier is changed by a text
        // replacement of that exact substring.
        data["CustomData"] = ((string)data["CustomData"]).Replace("{\"CurrencyMultiplier\": 1}", "{\"CurrencyMultiplier\": 1000}");
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Starting an hour back and ending a day ahead makes the event live as soon as the game
        // boots.
        data["StartDateTimestamp"] = now - 3600;
        data["EndDateTimestamp"] = now + 86400;
        data.Remove("ExternalResources");
        // Each tier bound is multiplied by 100, so for example a Tier value of 3 becomes 300.
        foreach (var tier in data["RewardData"]["Tiers"]) tier["Tier"] = (int)tier["Tier"] * 100;
        GameHost.PutLiveEvent("winter", data.ToString());
    }

    /// <summary>
    /// The null-conditional operator makes Window null once the modal has left the scene, which is
    /// what the later Assert.Null calls check.
    /// </summary>
    static Transform Window { get { return GameObject.Find("GGCompetitionLeaderboardModal")?.transform; } }
    static Transform EventButton { get { return InLevel_UIEventHandler.Instance.CompetitionEventButton.transform; } }

    /// <summary>The player's score on the competition's leaderboard, read through the leaderboard module.</summary>
    static int? MyScore()
    {
        int? score = null;
        bool answered = false;
        // The success callback takes the score from the ranking flagged ItIsMe, or null if the
        // player is absent. The error callback also ends the wait, so null covers both a failed
        // lookup and a missing entry.
        GGServices.GetGameBackendService().GetModule<LeaderboardGBSModule>().GetLeaderboard("winter_cup", board => { score = board.Rankings.Find(r => r.ItIsMe)?.Score; answered = true; }, e => answered = true);
        Assert.True(EngineLoop.RunUntil(() => answered, 300));
        return score;
    }

    [Fact]
    public void Competition_ThePlayersEarnedPointsAreRankedWithOthersScores_ListedWithTheTierRewards_AndAfterTheEndWinTheRewardOfTheirPlaceOnce()
    {
        PutCompetition();
        GameHost.Boot();
        Assert.True(EngineLoop.RunUntil(() => GGEventManager.IsEventLoaded() && GGServices.GetGameBackendService().IsAuthenticated, 300));
        Frames(1);
        Assert.True(EventButton.gameObject.activeSelf);
        // A second client posts a score of 9000 under another display name, so the player is
        // ranked against it.
        GameBackendModuleTests.OtherClient("setScoreFromClient", ("servogramUserID", Guid.NewGuid().ToString("N")), ("score", 9000), ("statusID", 0), ("displayName", "Cai"), ("data", "{}"));
        Assert.True(WorldMapManager.TryEnterLevelAndChargeProperEnergyCost("Level_Event", false, null, null));
        LiveEventTests.Merge("Dragon_Wonder_1", 3);
        Frames(40);
        // With the multiplier set to 1000, the merge's points reach the leaderboard as 6000. The
        // score must also equal the event currency.
        Assert.True(EngineLoop.RunUntil(() => MyScore() == 6000, 100));
        Assert.Equal(GGEventManager.GetCurrentEventCurrency(), MyScore());

        Press(EventButton.parent, "CompetitionEventButton");
        var view = Window.Find("LeaderboardView");
        Assert.True(EngineLoop.RunUntil(() => Label(view, "items0/labelName") == "Cai", 300));
        Assert.Equal(("9000", "6000"), (Label(view, "items0/labelScore"), Label(view, "items1/labelScore")));
        // Only the second row, the player's own, shows the player background.
        Assert.Equal(new[] { "items1" }, view.GetComponentsInChildren<GGCompetitionLeaderboardItem_View>().Where(i => i.bgPlayer.activeSelf).Select(i => i.name));
        Assert.Equal(("x3", "x2", false), (Label(view, "diamondReward/multiplier"), Label(view, "platinumReward/multiplier"), view.Find("goldReward").gameObject.activeSelf));
        Assert.False(Window.Find("CompetitionOver").gameObject.activeSelf);
        Press(Window, "CloseButton");
        Frames(1);
        Assert.Null(Window);

        // Moving the server clock two days ahead puts it past the one-day end, so opening the
        // window shows the final results.
        GGServices.GetTimerService().RemoteLocalTimeDelta = 2 * 86400;
        // The count of items already waiting is taken first, so only the items this reward adds
        // are checked.
        int waiting = SaveLoad.Load_GetBringHomeItems().m_drawnObjectsData.Count;
        Press(EventButton.parent, "CompetitionEventButton");
        var over = Window.Find("CompetitionOver");
        Assert.True(EngineLoop.RunUntil(() => over.gameObject.activeSelf, 300));
        Assert.Equal("Final results", Label(Window.Find("LeaderboardView"), "timer"));
        Assert.Equal(("Platinum", "X2"), (Label(over, "RewardItem/HeaderLabel"), Label(over, "RewardItem/itemCountText")));
        Assert.Equal(new[] { "Egg_Fire", "Egg_Fire" }, SaveLoad.Load_GetBringHomeItems().m_drawnObjectsData.Skip(waiting).Select(o => o.prefab));
        Press(over, "OkButton");
        Frames(1);
        Assert.Null(Window);
        Assert.True(GGEventManager.GetEventSaveDataForCurrentEvent().m_hasCompetitionRewardBeenGiven);

        // Reopening after the reward was given shows no results panel and adds no items, so the
        // place's reward is given once.
        Press(EventButton.parent, "CompetitionEventButton");
        Frames(30);
        Assert.False(Window.Find("CompetitionOver").gameObject.activeSelf);
        Assert.Equal(waiting + 2, SaveLoad.Load_GetBringHomeItems().m_drawnObjectsData.Count);
    }

    [Fact]
    public void CompetitionOver_APlayerAbsentFromTheRanksOrRankedPastTheLastTier_WinsNothing_AndALaterLookupStillRuns()
    {
        PutCompetition();
        GameHost.Boot();
        Assert.True(EngineLoop.RunUntil(() => GGEventManager.IsEventLoaded() && GGServices.GetGameBackendService().IsAuthenticated, 300));
        // Five rival scores of 10 fill the board, while the player has posted no score and so is
        // absent from the ranks.
        for (int i = 0; i < 5; i++)
            GameBackendModuleTests.OtherClient("setScoreFromClient", ("servogramUserID", Guid.NewGuid().ToString("N")), ("score", 10), ("statusID", 0), ("displayName", "Rival"), ("data", "{}"));
        GGServices.GetTimerService().RemoteLocalTimeDelta = 2 * 86400;
        int waiting = SaveLoad.Load_GetBringHomeItems()?.m_drawnObjectsData.Count ?? 0;
        Press(EventButton.parent, "CompetitionEventButton");
        var over = Window.Find("CompetitionOver");
        // The reward flag is set even though the player has no place, and the results panel stays
        // hidden.
        Assert.True(EngineLoop.RunUntil(() => GGEventManager.GetEventSaveDataForCurrentEvent().m_hasCompetitionRewardBeenGiven, 300));
        Assert.False(over.gameObject.activeSelf);

        // Now ranked below the five rivals, past the last tier (the first five places).
        GGLeaderboardController.SetPlayerScore("winter_cup", 1);
        Assert.True(EngineLoop.RunUntil(() => MyScore() == 1, 100));
        bool looked = false;
        // Init is called again directly with the event data serialised back to JSON, and its
        // callback signals that the lookup has run.
        over.GetComponent<Component_NGUI_ModalCompetitionOver>().Init("winter_cup", Newtonsoft.Json.JsonConvert.SerializeObject(GGEventManager.GetCompetitionDefinition().GetEventData()), () => looked = true);
        Assert.True(EngineLoop.RunUntil(() => looked, 300));
        Assert.False(over.gameObject.activeSelf);
        Assert.Equal(waiting, SaveLoad.Load_GetBringHomeItems()?.m_drawnObjectsData.Count ?? 0);
    }

    [Fact]
    public void RankToReward_TheFirstTierWhoseBoundIsAboveThePosition_NoneBeyondTheLast()
    {
        var rewards = new[] { new LeaderboardReward { object_id = "Egg_Gold", ranking_required = 1 }, new LeaderboardReward { object_id = "Egg_Fire", ranking_required = 5 } };
        // Position 0 is below the first bound of 1 and gets Egg_Gold. Positions 1 and 4 are below
        // 5 and get Egg_Fire. Position 5 reaches the last bound and gets null.
        Assert.Equal("Egg_Gold", GGCompetitionDefinitionUtils.GetRewardFromRank(rewards, 0).object_id);
        Assert.Equal(new[] { "Egg_Fire", "Egg_Fire" }, new[] { 1, 4 }.Select(p => GGCompetitionDefinitionUtils.GetRewardFromRank(rewards, p).object_id));
        Assert.Null(GGCompetitionDefinitionUtils.GetRewardFromRank(rewards, 5));
    }

    [Fact]
    public void CompetitionState_FollowsTheServerClock_NotTheDevicesClock()
    {
        GameHost.Boot();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The competition starts one hour after the captured time and ends two hours after it.
        var competition = new GGCompetitionDefinition(new LiveEventRO { StartDateTimestamp = now + 3600, EndDateTimestamp = now + 7200, CustomData = "{\"leaderboard_key\": \"winter_cup\"}" });
        var timers = GGServices.GetTimerService();
        Assert.Equal(GGCompetitionDefinition.CompetitionState.Countdown, competition.GetCompetitionState());
        // A delta of 3600 moves the server clock to about the start, and Live is asserted. A delta
        // of 7200 moves it to about the end, and Finished is asserted.
        timers.RemoteLocalTimeDelta = 3600;
        Assert.Equal(GGCompetitionDefinition.CompetitionState.Live, competition.GetCompetitionState());
        timers.RemoteLocalTimeDelta = 7200;
        Assert.Equal(GGCompetitionDefinition.CompetitionState.Finished, competition.GetCompetitionState());
    }
}
