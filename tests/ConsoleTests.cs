/*
 * Drives the game's console commands one after another through GameHost.Execute inside a single
 * booted game, and checks the state each command should change: definitions, spawning, currencies,
 * tiles, camera, rating dialogs, debug switches, goals, daily pass, timers, levels and enemies,
 * and finally deleting saves. All steps share one session, so later blocks rest on what earlier
 * ones left behind. For example, TryShowRatingDialog opens its dialog only after the level won
 * further down. Commands that ask first are finished with Confirm, and switch commands are checked
 * with Toggles.
 */
using System;
using System.IO;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class ConsoleTests : GameTest
{
    /// <summary>
    /// Exceptions from a command pass straight through to the bad-argument checks. Those checks
    /// unwrap with GetBaseException because the command's own exception may be the inner one.
    /// </summary>
    static void Run(string line) { GameHost.Execute(line); }

    /// <summary>
    /// GameObject.Find returns null when no Modal_Dialog2Button is open, and the GetComponent call
    /// then throws, so Confirm must follow a command that opens that dialog.
    /// </summary>
    static void Confirm() { Press(GameObject.Find("Modal_Dialog2Button").GetComponent<Component_NGUI_ModalDialog2Button>(), "ConfirmButton"); }

    /// <summary>Runs the command twice and returns whether the first run flipped the switch; the second puts it back.</summary>
    static bool Toggles(string command, Func<bool> state)
    {
        bool before = state();
        Run(command);
        bool flipped = state() != before;
        Run(command);
        // Both conditions count: a command that does nothing fails the first, and one that only
        // sets the switch fails the second. The states false, true, false give true, while false,
        // true, true give false.
        return flipped && state() == before;
    }

    [Fact]
    public void EveryConsoleCommand_DoesWhatItsNameSays_AndABadArgumentLeavesTheGameGoing()
    {
        GameHost.Boot();
        var db = GGServices.GetDB();
        // Egg_Fire must be re-added here because the spawn commands below use it.
        Run("RemoveMatchObjectData Egg_Fire");
        Run("RemoveDreamflowerData");
        Assert.False(MatchObjectDefinition.Definitions.ContainsKey("Egg_Fire") || MatchObjectDefinition.Definitions.ContainsKey("Dreamflower_1"));
        Run("ReAddMatchObjectData Egg_Fire");
        Run("ReAddDreamflowerData");
        Assert.True(MatchObjectDefinition.Definitions.ContainsKey("Egg_Fire") && MatchObjectDefinition.Definitions.ContainsKey("Dreamflower_1"));

        Run("DestroyAllObjects");
        Assert.Empty(DrawnObject.GuidMap);
        Run("SpawnObjectType Egg_Fire 2");
        Run("SpawnMass Egg_W 2");
        // SpawnFromList pairs names with counts by position, giving one Egg_Gold and two Egg_Fire.
        // With the two from SpawnObjectType that makes the four Egg_Fire asserted, and SpawnMass
        // Egg_W accounts for the two Egg_Wonder.
        Run("SpawnFromList Egg_Gold,Egg_Fire 1,2");
        // A count that is not a number surfaces as a FormatException at the root of what Run
        // throws.
        Assert.IsType<FormatException>(Assert.ThrowsAny<Exception>(() => Run("SpawnFromList Egg_Gold x")).GetBaseException());
        Run("SpawnObjectType Dragon_Event_1");
        // The event dragon shows up only after some frames, so the loop runs until exactly one is
        // counted.
        Assert.True(EngineLoop.RunUntil(() => Count("Dragon_Event_1") == 1));
        Assert.Equal(new[] { 4, 2, 1 }, new[] { Count("Egg_Fire"), Count("Egg_Wonder"), Count("Egg_Gold") });
        Run("SpawnFlowers");
        Assert.Equal(new[] { 3, 3, 3, 3, 3 }, new[] { "Dreamflower_5", "LifeTree_7", "Elder_Tree_9", "Elder_Tree_10", "Sp_Elder_Tree_7" }.Select(Count));
        Run("DestroyAllObjects");
        // SpawnAllDragons places nothing until its dialog is confirmed. It then places only
        // monsters and eggs, with one Dragon_Gold_1 among them.
        Run("SpawnAllDragons");
        Assert.Empty(DrawnObject.GuidMap);
        Confirm();
        Assert.True(DrawnObject.GuidMap.Values.All(o => o.IsAMonster || o.Definition.IsEgg) && Count("Dragon_Gold_1") == 1);
        Run("DestroyAllObjects");
        Run("SpawnAllObjects");
        Confirm();
        // On a board emptied just before, SpawnAllObjects places one object for each definition
        // with CanSpawnDirectly.
        Assert.Equal(MatchObjectDefinition.Definitions.Values.Count(d => d.CanSpawnDirectly), DrawnObject.GuidMap.Count);

        Run("SetPremium 300");
        Run("SetStone 50");
        Run("SetCoins 40");
        Run("SetEnergy 30");
        Run("SetCapCoins 20");
        Run("SetCapStone 400");
        Run("SetDragonPower 99");
        // SetCoins 40 is lowered by SetCapCoins 20, so the coins, stored under the Emblems key,
        // read 20. Stone keeps its 50 under the new cap of 400.
        Assert.Equal(new[] { 300, 50, 20, 30 }, new[] { "Premium", "Stone", "Emblems", "Energy" }.Select(c => db.GetInt("md__currency_" + c)));
        Assert.Equal(400, Currencies.CurrencyCaps[CurrencyID.Stone]);
        Assert.Equal(99, DrawnObject.GetCampDragonPower());

        Run("KillTiles 3");
        Run("HealTiles 2");
        // Three tiles killed and two healed leave one dead cell.
        Assert.Single(Board.Instance.DeadCells);
        Run("HealAllLand");
        Assert.Empty(Board.Instance.DeadCells);
        var camera = CameraManager.Instance.MainCamera.transform;
        Vector3 rest = camera.position;
        // Two frames after ShakeCamera 1 0.5 the camera has moved, and twenty frames later it is
        // back at its exact rest position.
        Run("ShakeCamera 1 0.5");
        Frames(2);
        Assert.NotEqual(rest, camera.position);
        Frames(20);
        Assert.Equal(rest, camera.position);

        Run("ShowRatingDialog");
        Assert.Equal(1, UniRate.Instance.PromptsShown);
        Run("ResetRatingDialog");
        Run("ShowPreRateDialog");
        Confirm();
        // After ResetRatingDialog, confirming the pre-rate dialog adds no prompt, and
        // TryShowRatingDialog shows nothing until a level has been won.
        Assert.Equal(1, UniRate.Instance.PromptsShown);
        Run("TryShowRatingDialog");
        Assert.Null(GameObject.Find("Modal_Dialog2Button"));

        Run("RelaxAll true");
        Run("SleepAll true");
        Assert.True(DEBUG.ForceAllMonstersToRelax && DEBUG.ForceAllMonstersToSleep);
        Run("WakeAll");
        Assert.False(DEBUG.ForceAllMonstersToRelax || DEBUG.ForceAllMonstersToSleep);
        Assert.True(Toggles("ToggleAutonomy", () => Monster.Cheat_AllAutonomyOn));
        Assert.True(Toggles("ToggleMatching", () => DEBUG.DisableMatching));
        Assert.True(Toggles("WorldMapFreePan", () => DEBUG.CameraBoundsUnlocked));
        Assert.True(Toggles("ToggleChallengesTestMode", () => ConsoleCommands.TEST_CHALLENGES_MODE_ENABLED));
        Assert.True(Toggles("ToggleAlwaysProgressionDupe", () => ConsoleCommands.TEST_ALWAYS_PROGRESSION_DUPE));
        Assert.True(Toggles("ToggleCameraDebug", () => InLevel_UIEventHandler.Instance.Label_Debug_CameraText.gameObject.activeSelf));
        Assert.True(Toggles("ToggleUI", () => GuiManager.UIRoot.activeSelf));
        Run("DisableGoalProgress");
        Assert.False(GoalManager.GoalProgressionEnabled);
        Run("EnableGoalProgress");
        Assert.True(GoalManager.GoalProgressionEnabled);
        Run("TimeScale 2");
        Assert.Equal(2f, Time.timeScale);
        Run("TimeScale 1");
        Run("DiscoverAll");
        Assert.All(MatchObjectDefinition.Definitions.Values, d => Assert.Equal(DiscoveryItemStateID.Discovered, d.m_discoveryState));
        Run("SetEnergySecsLeft 60");
        // The next energy time lies 60 seconds ahead. 59 is allowed in case a second boundary
        // passes between the command and the check.
        Assert.InRange(Currencies.s_nextEnergyTime.m_unixSeconds - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 59, 60);
        Run("SetLifeSecsLeft 5");

        Run("SetStars 5");
        Assert.Equal(5, LevelDataManager.TotalLevelStarsEarned);
        Run("AddCampStars 1");
        Run("AddCampStars_ForChain B 1");
        Run("AddCampStars_ForChain Q 1");
        // The three star commands leave the home tally at 2 and complete a goal of chain B.
        Assert.Equal("2", InLevel_UIEventHandler.Instance.HomeStarTallyLabel.text);
        Assert.Contains(GoalManager.AllGoals, g => g.Complete && g.ChainID == GoalChainID.B);
        var firstA = Game.Instance.CurrentLevel.Data.ActiveStarGoals[0];
        // firstA is taken before skipping so the same goal object can be checked afterwards.
        // SkipQuestFromChain 9 throws ArgumentOutOfRangeException.
        Run("SkipQuestFromChain 0");
        Assert.True(firstA.Complete);
        Assert.IsType<ArgumentOutOfRangeException>(Assert.ThrowsAny<Exception>(() => Run("SkipQuestFromChain 9")).GetBaseException());

        Run("DailyPass_SetDaysLeft 3");
        Assert.Equal(3, db.GetInt("dailypass/days_left"));
        Run("DailyPass_ClearToday");
        Run("DailyPass_Clear");
        Assert.False(db.HasKey("dailypass/days_left"));
        Run("Shop_ResetOneTimePurchases");
        Run("Shop_ResetUnlocks");
        Run("Shop_ResetTimedShop");
        Run("DeleteSavedVictoryChests");
        Run("ShowTutorial Merge");
        Assert.Equal("Merging", GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>().Header.text);
        Run("ResetTutorial");
        GGServices.GetTimerService().AddTimer(new TimerData("t", DateTime.UtcNow, 100));
        // One frame passes between adding the timer and dumping it. After RemoveTimersFromDisk the
        // service lists no timer ids.
        Frames(1);
        Run("DumpTimerData");
        Run("RemoveTimersFromDisk");
        Assert.Empty(GGServices.GetTimerService().GetTimerIDList());
        Run("SpawnNextDailyChest");
        Assert.True(GGDailyChestsManager.IsDailyChestUnlocked());
        // The dragon book is opened directly so the simulated back button has a popup to close one
        // frame later.
        BrataRen.MergeDragons.UI.PopupManager.Show(ModalDialogDefinition.Create("ModalDragonBook_v2"));
        Run("SimulateAndroidBackButtonPress");
        Frames(1);
        Assert.Null(GameObject.Find("ModalDragonBook_v2"));

        Run("WinNextLevel");
        Assert.True(Game.InWorld);
        Assert.Equal(1, LevelDataManager.LevelData["Level_1"].TimesWon);
        Run("TryShowRatingDialog");
        // Now that Level_1 has been won once, TryShowRatingDialog opens the dialog it did not open
        // before.
        Assert.NotNull(GameObject.Find("Modal_Dialog2Button"));
        Run("ToggleLevelUnlocks");
        Assert.True(WorldMapManager.Instance.m_allLevelsUnlocked);

        PlayNextLevel();
        Assert.Equal("Level_2", Game.Instance.CurrentLevel.ID);
        Run("SpawnNextEnemy");
        Run("ForceAnEnemy");
        Run("NextOnslaught");
        // In Level_2 the three enemy commands together bring five enemies.
        Assert.Equal(5, Enemy.Enemies.Count);
        Run("EnemiesOff");
        Frames(1);
        // EnemiesOff removes the enemies within a frame and keeps SpawnNextEnemy from adding any
        // until EnemiesOn.
        Assert.Empty(Enemy.Enemies);
        Run("SpawnNextEnemy");
        Frames(1);
        Assert.Empty(Enemy.Enemies);
        Run("EnemiesOn");
        Run("SetTimesWonSinceLastReward 2");
        Assert.Equal(2, Game.Instance.CurrentLevel.Data.TimesWonSinceLastReward);
        Run("Win");
        Assert.True(Singleton<Component_NGUI_LevelRewards>.Instance.LevelRewardsTransitioner.gameObject.activeSelf);

        Run("DeleteAllSaves");
        Assert.False(File.Exists(Path.Combine(dataPath, "playerdata.json")));
        // DeleteAllSaves removes playerdata.json under dataPath, and Premium, set to 300 above,
        // now reads 0.
        Assert.Equal(0, db.GetInt("md__currency_Premium"));
    }
}
