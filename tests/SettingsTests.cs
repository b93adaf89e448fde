/*
 * Integration tests that boot the game and drive it through its UI and services: the language
 * modal and popup list, the rate-app dialog, score roll-up, crash-log routing, screen sizing,
 * weighted gift draws and stat listeners. Each test boots with GameHost.Boot, presses named
 * buttons, advances frames and asserts on labels or service state. Tests that check persistence
 * call EngineLoop.Quit and Restart before booting again, so anything asserted after that must have
 * been saved before the quit. Global state the tests change is put back in finally blocks so later
 * tests start from defaults.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void LanguageSelector_ListsTheLanguages_AndTheChosenOneShowsItsTextsAndIsKeptAcrossARestart()
    {
        GameHost.Boot();
        Press(InLevel_UIEventHandler.Instance, "LanguageButton");
        var selector = Object.FindObjectOfType<Modal_LanguageSelector>();
        var items = selector.m_grid.GetComponentsInChildren<LanguageSelectorItem>();
        // Each language is listed by its own name, so French shows as "Français", and English
        // starts highlighted as the active language at boot.
        Assert.Equal(new[] { "English", "Français" }, items.Select(i => i.label_languageName.text));
        Assert.True(items[0].selectionHighlight.activeSelf);
        Press(items[1]);
        // Pressing an item moves the single highlight to it, and the texts are checked only after
        // Save closes the modal.
        Assert.True(items[1].selectionHighlight.activeSelf && !items[0].selectionHighlight.activeSelf);
        Press(selector, "SaveButton");
        Assert.Null(GameObject.Find("Modal_LanguageSelector"));
        Assert.Equal("D'accord", ScriptLocalization.Script.Button_Okay);
        // Get resolves a term by its category path, so terms without a generated Script property
        // must follow the switch as well.
        Assert.Equal("Dreamflowers", ScriptLocalization.Get("Chain/Dreamflower"));
        Press(InLevel_UIEventHandler.Instance, "LanguageButton");
        items = Object.FindObjectOfType<Modal_LanguageSelector>().m_grid.GetComponentsInChildren<LanguageSelectorItem>();
        // Reopening after the switch shows the same names, so the list labels do not follow the
        // active language.
        Assert.Equal(new[] { "English", "Français" }, items.Select(i => i.label_languageName.text));

        EngineLoop.Quit();
        Restart();
        // Forcing English before the boot checks that the boot restores the saved choice instead
        // of keeping whatever the localization manager holds.
        LocalizationManager.CurrentLanguage = "English";
        GameHost.Boot();
        Assert.Equal("fr", LanguageManager.CurrentLangaugeCode);
        Assert.Equal("Terminé !", ScriptLocalization.Script.Daily_Quest_Complete);

        PopupManager.Show("LanguageSelection");
        var list = Object.FindObjectOfType<UIPopupList>();
        Frames(1);
        // The popup list uses English names, unlike the modal, and the frame lets it fill before
        // its items are read.
        Assert.Equal(new[] { "English", "French" }, list.items);
        Assert.Equal("French", list.value);
        // Assigning the value switches the language at once, with no save step.
        list.value = "English";
        Assert.Equal("Okay", ScriptLocalization.Script.Button_Okay);
    }

    [Fact]
    public void LanguageSelector_SavedWithNoItemChosen_WhileTheActiveLanguageIsNotListed_ClosesAndKeepsIt()
    {
        GameHost.Boot();
        // No listed item matches Deutsch, so nothing is highlighted, and Save must close the modal
        // without falling back to another language.
        LocalizationManager.CurrentLanguage = "Deutsch";
        try
        {
            Press(InLevel_UIEventHandler.Instance, "LanguageButton");
            Press(Object.FindObjectOfType<Modal_LanguageSelector>(), "SaveButton");
            Assert.Null(GameObject.Find("Modal_LanguageSelector"));
            Assert.Equal("Deutsch", LocalizationManager.CurrentLanguage);
        }
        finally { LocalizationManager.CurrentLanguage = "English"; }
    }

    [Fact]
    public void RateDialog_RemindLaterKeepsTheButton_NoHidesIt_YesRates_AndTheAnswerIsRemembered()
    {
        GameHost.Boot();
        Game.Instance.Request_LoadWorldMap(false);
        var map = WorldMap_UIEventHandler.Instance;
        Press(map, "RateButton");
        Frames(1);
        var dialog = Object.FindObjectOfType<Component_NGUI_ModalRateApp>();
        // The dialog shows the signed reward amount and a drawn dragon prefab, and its backdrop is
        // anchored to the modal panel.
        Assert.Equal("+55", dialog.m_rewardAmountLabel.text);
        Assert.Equal("Dragon_Crimson_1_Root", dialog.m_dragonIcon.GetComponentInChildren<DrawnObject>().Definition.PrefabName);
        Assert.Same(UIPanelManager.Instance.ModalPanel.transform, dialog.m_screenBackdrop.leftAnchor.target);
        Press(dialog, "RemindMeButton");
        Assert.Null(GameObject.Find("Modal_RateApp"));
        // Remind me counts one request and keeps the map's rate button, while No sets Declined and
        // hides the button.
        Assert.Equal(1, UniRate.Instance.RemindRequests);
        Assert.True(map.RateButton.activeSelf);

        Press(map, "RateButton");
        Press(Object.FindObjectOfType<Component_NGUI_ModalRateApp>(), "NoButton");
        Assert.True(UniRate.Instance.Declined);
        Assert.False(map.RateButton.activeSelf);

        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        // The declined answer survives the restart, so no prompt is shown until ResetRatingDialog
        // clears it.
        GameHost.Execute("ShowRatingDialog");
        Assert.Equal(0, UniRate.Instance.PromptsShown);
        GameHost.Execute("ResetRatingDialog");
        GameHost.Execute("ShowRatingDialog");
        Assert.Equal(1, UniRate.Instance.PromptsShown);

        Game.Instance.Request_LoadWorldMap(false);
        Press(WorldMap_UIEventHandler.Instance, "RateButton");
        Press(Object.FindObjectOfType<Component_NGUI_ModalRateApp>(), "YesButton");
        Assert.True(UniRate.Instance.Rated);
        // Yes marks the app as rated and opens a one-button dialog with a thanks header.
        Assert.Equal("Thank You!", GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>().Header.text);
    }

    [Fact]
    public void GuiManager_RollsTheScoreUpToItsTarget_SendsErrorsToTheCrashLog_AndTheScreenIsSizedFromTheScreenSettings()
    {
        GameHost.Boot();
        var score = InLevel_UIEventHandler.Instance.ScoreLabel_PointsAmount;
        Game.Instance.CurrentLevel.Points = 1000;
        Frames(1);
        // The label rolls toward the target frame by frame: one frame after the target is set to
        // 1000 it reads 40, and after 200 more frames it reaches "1,000".
        Assert.Equal("40", score.text);
        Frames(200);
        Assert.Equal("1,000", score.text);
        // A lower target is reached within 10 frames, so the roll also runs downward.
        Game.Instance.CurrentLevel.Points = 990;
        Frames(10);
        Assert.Equal("990", score.text);

        var log = new List<string>();
        // The handler is removed in finally so log lines from later tests are not collected.
        Debug.Logged += log.Add;
        try { GuiManager.ErrorMessage("Something broke"); }
        finally { Debug.Logged -= log.Add; }
        Assert.Contains(log, line => line.Contains("[crashlytics] Something broke"));

        var screen = Object.FindObjectOfType<ApplyScreenSize>().GetComponent<UIWidget>();
        Frames(1);
        // The height is held at 1280 and the width follows the screen's aspect: a 1080x1920 screen
        // gives 1280 × 1080 / 1920 = 720.
        Assert.Equal(new[] { 720, 1280 }, new[] { screen.width, screen.height });
        UnityEngine.Screen.width = 1920;
        UnityEngine.Screen.height = 1080;
        try
        {
            // For 1920x1080 the width becomes 1280 × 1920 / 1080 ≈ 2275.6, rounded to 2276, and
            // the 31 frames give the size check time to run.
            Frames(31);
            Assert.Equal(new[] { 2276, 1280 }, new[] { screen.width, screen.height });
        }
        finally
        {
            UnityEngine.Screen.width = 1080;
            UnityEngine.Screen.height = 1920;
        }
        Assert.NotNull(UIPanelManager.Instance.HUDPanel);
    }

    [Fact]
    public void GuiManager_RollsTheScorePastAThousand_OnADeviceWhoseGroupSeparatorIsNotAComma()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE groups digits with a dot, yet "2,000" is expected, so the score format must not
        // follow the current culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            GameHost.Boot();
            Game.Instance.CurrentLevel.Points = 2000;
            Frames(300);
            Assert.Equal("2,000", InLevel_UIEventHandler.Instance.ScoreLabel_PointsAmount.text);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void SmallScreens_CloudLockShowsItsPictures_GiftsAreDrawnByWeight_AndGameStatsAreCountedAndWatched()
    {
        GameHost.Boot();
        PopupManager.Show("Modal_MysticCloudLock");
        Frames(1);
        var cloud = Object.FindObjectOfType<Modal_MysticCloudLock>();
        Assert.Equal("MysticCloud_LockAndCloudsImage", cloud.m_drawnIcon_lock.GetComponentInChildren<DrawnObject>().Definition.PrefabName);
        Assert.Equal("MysticCloud_HowToUnlock", cloud.m_drawnIcon_howTo.GetComponentInChildren<DrawnObject>().Definition.PrefabName);
        Press(cloud, "CloseButton");
        Assert.Null(GameObject.Find("Modal_MysticCloudLock"));

        // A fixed seed makes the 4000 draws repeatable, and the ranges bound each reward's share
        // of them.
        Random.InitState(7);
        var gifts = Enumerable.Range(0, 4000).Select(i => GGGiftManager.GetRandomGift().rewardId).ToList();
        // These ids must never come up in 4000 draws.
        Assert.DoesNotContain("Grass_1", gifts);
        Assert.DoesNotContain("Unearthed Skeleton", gifts);
        Assert.InRange(gifts.Count(g => g == "Magic_Coin_1_Root") / 4000f, 0.32f, 0.41f);
        Assert.InRange(gifts.Count(g => g == "Dragon_Friend_0_Fragment") / 4000f, 0.10f, 0.16f);
        // Every drawn id must name a known object definition.
        Assert.All(gifts, g => Assert.True(MatchObjectDefinition.Definitions.ContainsKey(g)));

        var stats = GGServices.GetGameStatsService();
        var seen = new List<object>();
        // The listener gets the new total after each change: Increment adds (2, then 3), Update
        // sets 10, and the next Increment goes on from there to 11.
        stats.TrackStat("merges", (key, value) => seen.Add(value));
        stats.Increment("merges", 2);
        stats.Increment("merges", 1);
        stats.Update("merges", 10);
        stats.Increment("merges", 1);
        Assert.Equal(new object[] { 2, 3, 10, 11 }, seen);
    }
}
