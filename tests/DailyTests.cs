/*
 * Checks the camp's daily quest and daily chest through the game's own managers, HUD and dialogs.
 * The quest tests roll quests, spawn requested items with console commands and hand them in
 * through the give-now buttons. They restart the game to see that progress and the feature switch
 * are stored, and push the quest's last refresh time 25 hours back so a new day begins on the next
 * frame. The chest test reads the countdown label, spawns the next chest and taps it, then checks
 * what falls out and which chest comes next.
 */
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class DailyTests : GameTest
{
    [Fact]
    public void DailyQuest_IsRolled_CountsDownWhatIsGiven_SurvivesARestart_AndGrantsItsReward()
    {
        GameHost.Boot();
        var quests = Game.Instance.DailyQuestManager;
        var hud = InLevel_UIEventHandler.Instance;
        while (quests.GetRequestItemCount() < 2) quests.RollQuest();
        string requested = quests.GetRequestItemPrefab();
        int needed = quests.GetRequestItemCount();
        Assert.Contains(requested, new[] { "Dragon_Wonder_1", "Egg_Nature" });
        Assert.True(hud.DailyQuestProgress.gameObject.activeSelf);

        // Copies already in the camp are destroyed first, so the camp holds exactly needed - 1 of
        // the item, which the pip count then shows.
        foreach (var obj in DrawnObject.GuidMap.Values.Where(o => o.Definition.PrefabName == requested).ToList()) obj.DestroyDrawnObject();
        GameHost.Execute("SpawnObjectType " + requested + " " + (needed - 1));
        Frames(1);
        Assert.Equal((needed - 1).ToString(), hud.DailyQuestProgress.pipCount.text);
        // Give-now takes every copy in the camp, and the quest stays one short of complete.
        Press(hud.DailyQuestProgress, "giveNowButton");
        Assert.Equal((needed - 1) + "/" + needed, hud.DailyQuestProgress.progressLabel.text);
        Assert.DoesNotContain(DrawnObject.GuidMap.Values, o => o.Definition.PrefabName == requested);

        EngineLoop.Quit();
        // The restart reloads the saved quest with the same requested item and the needed - 1
        // already collected.
        Restart();
        GameHost.Boot();
        quests = Game.Instance.DailyQuestManager;
        hud = InLevel_UIEventHandler.Instance;
        Assert.Equal(requested, quests.GetRequestItemPrefab());
        Assert.Equal(needed - 1, quests.GetCollectedItemCount());

        // Two copies are spawned while only one is still needed, so give-now completes the quest
        // and the camp loses exactly one object.
        GameHost.Execute("SpawnObjectType " + requested + " 2");
        int before = DrawnObject.GuidMap.Count;
        Press(hud, "DailyQuestProgress/DailyQuestButton");
        var modal = hud.DailyQuestPanel;
        Assert.True(modal.transition.gameObject.activeSelf);
        Assert.Equal((needed - 1) + "/" + needed, modal.requestedItemProgressLabel.text);
        // The collect button stays hidden while the quest is incomplete.
        Assert.False(modal.collectRewardButton.gameObject.activeSelf);
        Press(modal, "giveNowButton");
        Assert.True(quests.IsCompleted());
        Assert.Equal(before - 1, DrawnObject.GuidMap.Count);
        Assert.Equal("Complete!", hud.DailyQuestProgress.progressLabel.text);

        Press(hud, "DailyQuestProgress/DailyQuestButton");
        Assert.True(modal.collectRewardButton.gameObject.activeSelf);
        int reward = quests.GetRewardItemCount();
        Press(modal, "collectRewardButton");
        // Collecting adds at least the reward count and at most two more objects to the camp, and
        // counts one completed quest.
        Assert.InRange(DrawnObject.GuidMap.Count - (before - 1), reward, reward + 2);
        Assert.Equal(1, quests.Quest.numOfQuestsCompleted);
        // Two frames later the active quest is cleared and the panel and HUD progress are hidden.
        // A refresh time 25 hours old makes the progress show again on the next frame.
        Frames(2);
        Assert.Null(quests.Quest.activeQuestInfo);
        Assert.False(modal.transition.gameObject.activeSelf);
        Assert.False(hud.DailyQuestProgress.gameObject.activeSelf);
        quests.Quest.lastRefreshTime = System.DateTime.UtcNow.AddHours(-25);
        Frames(1);
        Assert.True(hud.DailyQuestProgress.gameObject.activeSelf);
    }

    [Fact]
    public void QuestRoll_KeepsToTheCampsProgress_AndDoesNotRepeat_GiveNowTakesOnlyWhatIsStillNeeded_AndANewDayRollsAgain()
    {
        GameHost.Boot();
        var quests = Game.Instance.DailyQuestManager;
        // Thirty rolls in this freshly booted camp never pick Quest_Gold_Whelps, and every bonus
        // item is Egg_Gold or Egg_Fire.
        for (int i = 0; i < 30; i++)
        {
            quests.RollQuest();
            Assert.NotEqual("Quest_Gold_Whelps", quests.Quest.activeQuestInfo.questId);
            Assert.Contains(quests.Quest.activeQuestInfo.bonusItemId, new[] { "Egg_Gold", "Egg_Fire" });
        }
        // With Quest_Wonder_Whelps set as the previous quest, all ten rolls land on
        // Quest_Nature_Eggs, so the previous quest is not picked again.
        quests.Quest.previousQuestId = "Quest_Wonder_Whelps";
        for (int i = 0; i < 10; i++)
        {
            quests.RollQuest();
            Assert.Equal("Quest_Nature_Eggs", quests.Quest.activeQuestInfo.questId);
        }

        int needed = quests.GetRequestItemCount();
        // Two more than needed are spawned, yet the pip shows only needed, and collecting from
        // camp takes just needed. For example, needed 3 with 5 in camp leaves 2.
        GameHost.Execute("SpawnObjectType Egg_Nature " + (needed + 2));
        int inCamp = quests.GetCountOfRequestedItemAvailableInCamp();
        Frames(1);
        Assert.Equal(needed.ToString(), InLevel_UIEventHandler.Instance.DailyQuestProgress.pipCount.text);
        quests.CollectAvailableItemsFromCamp();
        Assert.Equal(needed, quests.GetCollectedItemCount());
        Assert.Equal(inCamp - needed, quests.GetCountOfRequestedItemAvailableInCamp());

        // A refresh time 25 hours old makes the next frame roll again: the collected count drops
        // to 0 and lastRefreshTime moves to about now.
        quests.Quest.lastRefreshTime = System.DateTime.UtcNow.AddHours(-25);
        Frames(1);
        Assert.Equal(0, quests.GetCollectedItemCount());
        Assert.True(System.DateTime.UtcNow - quests.Quest.lastRefreshTime < System.TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void DailyQuest_OfAPlayerWithoutTheFeature_StaysOffAfterARestart()
    {
        GameHost.Boot();
        // Turning the feature off and entering camp stores that choice, so after the restart both
        // hasFeature and isEnabled stay false.
        Game.Instance.DailyQuestManager.Quest.hasFeature = false;
        Game.Instance.DailyQuestManager.OnEnterCamp();
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Assert.False(Game.Instance.DailyQuestManager.Quest.hasFeature);
        Assert.False(Game.Instance.DailyQuestManager.Quest.isEnabled);
    }

    [Fact]
    public void DailyChest_ShowsItsCountdown_UnlocksWhenDue_AndCollectingDropsThatDaysChest()
    {
        GameHost.Boot();
        Frames(2);
        var chest = Object.FindObjectOfType<GGDailyChestView>();
        var meter = chest.GetComponentInChildren<Component_ProgressMeterRider>(true);
        // Right after boot the countdown reads either 23h 59m or 24h 0m. The chest graphic is
        // hidden, only the small flame shows, and a tap spawns nothing.
        Assert.Matches("^Next in (23h 59m|24h 0m)", meter.OptionalLabel_1.text);
        Assert.False(chest.transform.Find("Chest").gameObject.activeSelf);
        Assert.True(chest.transform.Find("LeftFlameSmall").gameObject.activeSelf);
        int before = DrawnObject.GuidMap.Count;
        UICamera.Tap(chest.gameObject);
        Assert.Equal(before, DrawnObject.GuidMap.Count);

        // SpawnNextDailyChest unlocks chest #1, the small chest.
        GameHost.Execute("SpawnNextDailyChest");
        Frames(1);
        Assert.Equal("Collect (#1)", meter.OptionalLabel_1.text);
        Assert.True(chest.transform.Find("Chest").gameObject.activeSelf);
        Assert.Equal("Chest_Daily_Small", GGDailyChestsManager.GetNextChest().ChestId);
        UICamera.Tap(chest.gameObject);
        // Collecting adds two objects plus the JeweledEggNormal objects then in the camp,
        // including a Life_Orb_1_Root. It counts one chest collected and makes the medium chest
        // the next one.
        Assert.Equal(before + 2 + DrawnObject.GuidMap.Values.Count(o => o.Definition.PrefabName == "JeweledEggNormal"), DrawnObject.GuidMap.Count);
        Assert.Contains(DrawnObject.GuidMap.Values, o => o.Definition.PrefabName == "Life_Orb_1_Root");
        Assert.Equal(1, GGDailyChestsManager.GetTotalChestsCollected());
        Assert.Equal("Chest_Daily_Medium", GGDailyChestsManager.GetNextChest().ChestId);
        Frames(1);
        Assert.False(chest.transform.Find("Chest").gameObject.activeSelf);
    }
}
