/*
 * Covers what winning a level gives. The rewards screen offers free, elite and exalted packages
 * and charges gems for the chosen one. The choice is saved as a bring-home list, which is emptied
 * into the camp once the map leads home. A challenge win gives one reward, or two if paid for with
 * gems. The helpers read the balance, the saved bring-home prefabs, the open dialog's header and a
 * sorted list of every object's prefab, so results are compared by content rather than order.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class RewardTests : GameTest
{
    static int Gems { get { return Balance(CurrencyID.Premium); } }

    static List<string> BroughtHome()
    {
        var saved = SaveLoad.Load_GetBringHomeItems();
        // An empty list when nothing is saved lets tests assert Empty before any purchase.
        return saved == null ? new List<string>() : saved.m_drawnObjectsData.Select(d => d.prefab).ToList();
    }

    /// <summary>The message showing, closed with its button as the player would.</summary>
    static string Dialog()
    {
        // Throws when no dialog is open, because GameObject.Find then returns null and
        // GetComponent is called on it.
        var dialog = GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>();
        Press(dialog, "Button");
        return dialog.Header.text;
    }

    static List<string> Camp()
    {
        return DrawnObject.GuidMap.Values.Select(o => o.Definition.PrefabName).OrderBy(p => p).ToList();
    }

    /// <summary>The level the map's panel shows, played from the camp or the map.</summary>
    static void EnterLevel(string levelID)
    {
        // Fifty energy is set first so the level's cost never blocks the play.
        GameHost.Execute("SetEnergy 50");
        PlayNextLevel();
        Assert.Equal(levelID, Game.Instance.CurrentLevel.ID);
    }

    [Fact]
    public void WinningALevel_OffersThePackages_ChargesGemsForTheChosenOne_AndSavesAndListsWhatGoesHome()
    {
        GameHost.Boot();
        // Four energy is below Level_1's cost of 5, so the first play only opens the map's info
        // panel. EnterLevel then sets 50 and plays: 50 − 5 = 45.
        GameHost.Execute("SetEnergy 4");
        PlayNextLevel();
        var panel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript;
        Assert.Equal("Level_1 5", Label(panel, "m_levelName") + " " + Label(panel, "m_energyCost"));
        Assert.True(Game.InWorld);
        EnterLevel("Level_1");
        Assert.Equal(45, Balance(CurrencyID.Energy));
        // Objects made during the level (two level-2 wonder dragons, one level-3, one level-2
        // nature) are what the packages draw from.
        GameHost.Execute("SpawnObjectType Dragon_Wonder_2 2");
        GameHost.Execute("SpawnObjectType Dragon_Wonder_3");
        GameHost.Execute("SpawnObjectType Dragon_Nature_2");
        GameHost.Execute("Win");

        var rewards = Singleton<Component_NGUI_LevelRewards>.Instance;
        var hud = InLevel_UIEventHandler.Instance;
        Assert.True(rewards.LevelRewardsTransitioner.gameObject.activeSelf);
        Assert.StartsWith("✔ ", rewards.RewardFree.m_label_itemList.text);
        Assert.StartsWith("✔ Rare Egg Nest\n✔ 2 Dragon Eggs", rewards.RewardElite.m_label_itemList.text);
        Assert.StartsWith("✔ Epic Mystery Nest\n✔ Rare Egg Nest", rewards.RewardExalted.m_label_itemList.text);

        // Pressing Done before choosing a package only asks for a choice.
        Press(hud, "LevelRewardsDoneButton");
        Assert.Equal("Choose a Reward", Dialog());

        // One gem short of the exalted price: refused, balance unchanged, nothing saved to go
        // home.
        int exaltedCost = int.Parse(rewards.RewardExalted.m_cost.text);
        GameHost.Execute("SetPremium " + (exaltedCost - 1));
        Press(rewards, "RewardExalted");
        Press(hud, "LevelRewardsDoneButton");
        Assert.Equal("Not Enough Gems", Dialog());
        Assert.Equal(exaltedCost - 1, Gems);
        Assert.Empty(BroughtHome());

        // Exactly the price leaves 0. Every row is claimed, and the saved prefabs' names match the
        // rows. The level-3 wonder and level-2 nature always go, while zero to two of the level-2
        // wonders may.
        GameHost.Execute("SetPremium " + exaltedCost);
        Press(hud, "LevelRewardsDoneButton");
        Assert.Equal(0, Gems);
        var rows = rewards.RewardsReviewList_Grid.GetComponentsInChildren<Component_NGUI_RewardScrollItem>();
        Assert.All(rows, row => Assert.True(row.m_greenCheck.activeSelf));
        var home = BroughtHome();
        Assert.Equal(rows.Select(r => r.m_itemName.text).OrderBy(n => n), home.Select(p => MatchObjectDefinition.Definitions[p].Name).OrderBy(n => n));
        Assert.Contains("Dragon_Nature_2", home);
        Assert.Contains("Dragon_Wonder_3", home);
        Assert.InRange(home.Count(p => p == "Dragon_Wonder_2"), 0, 2);
        Assert.Contains("Nest_Exalted", home);

        Press(hud, "LevelRewardsContinueButton");
        Assert.True(Game.InWorld);

        // Only the level-2 wonder made in Level_2 appears among the made objects, so nothing made
        // in Level_1 is offered again.
        EnterLevel("Level_2");
        GameHost.Execute("SpawnObjectType Dragon_Wonder_2");
        GameHost.Execute("Win");
        Frames(1);
        rewards = Singleton<Component_NGUI_LevelRewards>.Instance;
        GameHost.Execute("SetPremium 1000");
        Press(rewards, "RewardExalted");
        Press(hud, "LevelRewardsDoneButton");
        rows = rewards.RewardsReviewList_Grid.GetComponentsInChildren<Component_NGUI_RewardScrollItem>();
        Assert.Equal(new[] { "Wonder Dragon" }, rows.Select(r => r.m_itemName.text).Where(n => MatchObjectDefinition.Definitions.Values.First(d => d.Name == n).TakeHomeTier > 0));
    }

    [Fact]
    public void Packages_DrawEachMadeObjectOnce_FromTheTiersTheyAllow_AndPricesAddUpTier()
    {
        GameHost.Boot();
        // Winning Level_1 by command makes Level_2 the next level. It then gets 3 + 2 + 2 = 7 made
        // objects, the bound checked below.
        GameHost.Execute("WinNextLevel");
        EnterLevel("Level_2");
        GameHost.Execute("SpawnObjectType Dragon_Wonder_2 3");
        GameHost.Execute("SpawnObjectType Dragon_Wonder_3 2");
        GameHost.Execute("SpawnObjectType Dragon_Nature_2 2");
        GameHost.Execute("Win");
        var rewards = Singleton<Component_NGUI_LevelRewards>.Instance;
        int eliteCost = int.Parse(rewards.RewardElite.m_cost.text);
        int exaltedCost = int.Parse(rewards.RewardExalted.m_cost.text);
        GameHost.Execute("SetPremium 1000");
        Press(rewards, "RewardElite");
        Press(InLevel_UIEventHandler.Instance, "LevelRewardsDoneButton");
        Assert.Equal(1000 - eliteCost, Gems);

        var rows = rewards.RewardsReviewList_Grid.GetComponentsInChildren<Component_NGUI_RewardScrollItem>()
            .Select(r => new { def = MatchObjectDefinition.Definitions.Values.First(d => d.Name == r.m_itemName.text), elite = r.m_eliteStars.activeSelf, exalted = r.m_exaltedStars.activeSelf, claimed = r.m_greenCheck.activeSelf }).ToList();
        var made = rows.Where(r => r.def.TakeHomeTier > 0).ToList();
        Assert.True(made.Count <= 7);
        // Unstarred rows are tier 1 and elite rows at most tier 2. Elite's price is its rows'
        // costs, and exalted's is elite's plus its own rows', so prices add up by tier.
        Assert.All(made.Where(r => !r.elite && !r.exalted), r => Assert.Equal(1, r.def.TakeHomeTier));
        Assert.All(made.Where(r => r.elite), r => Assert.True(r.def.TakeHomeTier <= 2));
        Assert.Equal(eliteCost, rows.Where(r => r.elite).Sum(r => r.def.TakeHomeCost));
        Assert.Equal(exaltedCost, eliteCost + rows.Where(r => r.exalted).Sum(r => r.def.TakeHomeCost));
        // With elite bought, exactly the non-exalted rows are claimed.
        Assert.All(rows, r => Assert.Equal(!r.exalted, r.claimed));
    }

    [Fact]
    public void ALevelWithNoRareEgg_OffersItsFreeEgg_EvenWhenTheRareChanceComesUp()
    {
        GameHost.Boot();
        EnterLevel("Level_1");
        Game.Instance.CurrentLevel.Data.RareRewardEgg = null;
        Random.InitState(4); // the rare egg's one-in-ten chance comes up at this win
        GameHost.Execute("Win");
        var rewards = Singleton<Component_NGUI_LevelRewards>.Instance;
        // With the rare egg removed, both packages fall back to the level's Wonder Egg even on the
        // seeded chance.
        Assert.StartsWith("✔ Wonder Egg", rewards.RewardFree.m_label_itemList.text);
        Assert.StartsWith("✔ Rare Egg Nest\n✔ Wonder Egg", rewards.RewardElite.m_label_itemList.text);
    }

    [Fact]
    public void WinningAChallenge_ShowsItsReward_OkKeepsOne_AndGemsDoubleIt()
    {
        GameHost.Boot();
        // Three wins unlock the challenge level.
        for (int i = 0; i < 3; i++) GameHost.Execute("WinNextLevel");
        EnterLevel("Level_Challenge_1");
        Frames(30);
        GameHost.Execute("Win");
        var victory = Singleton<Component_NGUI_ChallengeVictory>.Instance;
        Assert.Equal("Fire Whelp", victory.RewardDescription.text);
        Assert.Equal("8 Dragon Power", victory.RewardSubdescription.text);
        Assert.Equal("25", victory.GemCost.text);
        Assert.Equal("0:01", victory.TimeElapsedLabel.text);

        // 24 is short of 25: refused and nothing saved. With 30, doubling leaves 5 and two fire
        // whelps go home.
        GameHost.Execute("SetPremium 24");
        Press(victory, "DoubleRewardsButton");
        Assert.Equal("Not Enough Gems", Dialog());
        Assert.Empty(BroughtHome());
        GameHost.Execute("SetPremium 30");
        Press(victory, "DoubleRewardsButton");
        Press(victory, "OKButton");
        Assert.Equal(5, Gems);
        Assert.Equal(new[] { "Dragon_Fire_1", "Dragon_Fire_1" }, BroughtHome());
        Assert.True(victory.DoubledDrawnObjectIcon.gameObject.activeSelf);
        // The stars start with emission off and are playing three frames later; after 80 frames
        // the game returns to the map by itself.
        var stars = victory.GetComponentInChildren<ParticleSystem>();
        Assert.False(stars.emission.enabled);
        Frames(3);
        Assert.True(stars.emission.enabled && stars.isPlaying);
        Frames(80);
        Assert.True(Game.InWorld);

        // A second win taken with plain OK adds one whelp: 2 + 1 = 3.
        EnterLevel("Level_Challenge_1");
        GameHost.Execute("Win");
        Frames(1);
        Press(Singleton<Component_NGUI_ChallengeVictory>.Instance, "OKButton");
        Frames(20);
        Assert.True(Game.InWorld);
        Assert.Equal(3, BroughtHome().Count);
    }

    [Fact]
    public void RewardsWonInALevel_AreInTheCampWhenTheMapLeadsHome_AndStayThereAfterARestart()
    {
        GameHost.Boot();
        var camp = Camp();
        EnterLevel("Level_1");
        GameHost.Execute("SpawnObjectType Dragon_Nature_2");
        GameHost.Execute("Win");
        Press(Singleton<Component_NGUI_LevelRewards>.Instance, "RewardFree");
        Press(InLevel_UIEventHandler.Instance, "LevelRewardsDoneButton");
        Press(InLevel_UIEventHandler.Instance, "LevelRewardsContinueButton");
        // The expected camp is the boot snapshot plus the saved bring-home prefabs, sorted; it
        // must differ from the snapshot so the check below proves something.
        var withRewards = camp.Concat(BroughtHome()).OrderBy(p => p).ToList();
        Assert.NotEqual(camp, withRewards);

        // Going home moves the saved items into the camp and clears the bring-home list; the camp
        // stays the same after a restart.
        Press(WorldMap_UIEventHandler.Instance, "HomeButton");
        Assert.True(Game.InHomeCampArea);
        Assert.Equal(withRewards, Camp());
        Assert.Empty(BroughtHome());
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Assert.Equal(withRewards, Camp());
    }
}
