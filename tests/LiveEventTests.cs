/*
 * Drives the live event feature end to end. A test writes an event definition based on winter.json
 * into GameHost.Eos, boots the game, and waits for the event manager to reach its loaded or error
 * state. From there it checks the two-request fetch, the saved event record, the event bar and
 * tier rewards, and the entry, upsell, event-over and gacha screens. It also covers the timed
 * offer and its loot orb, the cached event key, the event state against the server clock, and
 * retries of image downloads. Boot calls Restart every time, so a second Boot in one test is a
 * relaunch on the same save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.MergeDragons;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class LiveEventTests : GameTest
{
    /// <summary>
    /// The sample file sits beside the test binaries; its folder also holds teaser.png, which the
    /// first test compares byte for byte.
    /// </summary>
    static readonly string SampleEvent = Path.Combine(AppContext.BaseDirectory, "LiveEvent", "winter.json");

    /// <summary>The example event on the EOS stand-in, starting and ending that many seconds from now; no images unless a change adds them.</summary>
    static void PutEvent(long startsIn = -3600, long endsIn = 86400, Action<JObject> change = null)
    {
        var data = JObject.Parse(File.ReadAllText(SampleEvent));
        // Start and end are shifted against the real clock. For example, the defaults give an
        // event that began an hour ago and ends in a day: now - 3600 to now + 86400.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        data["StartDateTimestamp"] = now + startsIn;
        data["EndDateTimestamp"] = now + endsIn;
        data.Remove("ExternalResources");
        // The change runs last, so it can override any field, including putting ExternalResources
        // back.
        change?.Invoke(data);
        GameHost.PutLiveEvent("winter", data.ToString());
    }

    static void Boot(Func<bool> until)
    {
        Restart();
        GameHost.Boot();
        // Fails the test if the condition does not hold within the loop bound of 300; one extra
        // frame then runs after it holds.
        Assert.True(EngineLoop.RunUntil(until, 300));
        Frames(1);
    }

    static string[] Experiments()
    {
        string zid = GGServices.GetUserService().GetUserID();
        // Only requests carrying this user's zid count, and each contributes the experiment of its
        // first assignment. The array is therefore the fetch order, e.g. md_main_event then
        // md_event_data for one full fetch.
        return GameHost.Eos.Requests.Where(r => (string)r["zid"] == zid).Select(r => (string)r["assignments"][0]["experiment"]).ToArray();
    }

    /// <summary>
    /// Unlike the base Count, skips objects marked Dead.
    /// </summary>
    new static int Count(string prefab) { return DrawnObject.GuidMap.Values.Count(o => o.Definition.PrefabName == prefab && !o.Dead); }
    internal static void Merge(string prefab, int count)
    {
        // All pieces are created at the same cell, 6,6, and the first takes the rest as its
        // partners. TryActivateMatch must report success or the test fails.
        var pieces = Enumerable.Range(0, count).Select(i => DrawnObject.Create(MatchObjectDefinition.Definitions[prefab], 6, 6)).ToList();
        pieces[0].MatchPartners = pieces.Skip(1).ToList();
        Assert.True(pieces[0].TryActivateMatch());
    }

    [Fact]
    public void Start_FetchesTheEventInTwoSteps_SavesItsRecord_DownloadsItsImages_AndLoadsItsBundles()
    {
        // Unlike PutEvent, this passes the sample file's path unchanged, so the file's own dates
        // and ExternalResources are used and the images get downloaded.
        GameHost.PutLiveEvent(SampleEvent);
        Boot(GGEventManager.IsEventLoaded);
        // One boot makes two requests: md_main_event first, then md_event_data.
        Assert.Equal(new[] { "md_main_event", "md_event_data" }, Experiments());
        var ev = GGEventManager.GetCurrentEvent();
        Assert.Equal(("Winter Festival", GGEventDefinition.EventState.Live), (ev.EventName, ev.GetEventState()));
        var record = Assert.Single(BrataRen.MergeDragons.GGSaveLoad.LoadPlayerData().eventsData);
        // The saved record names the event level and ends with Dragon_Event_1 at threshold 80, the
        // figure the point tests below rely on.
        Assert.Equal(("Level_Event", "Dragon_Event_1", 80), (record.m_eventId, record.m_rewardIds.Last(), record.m_rewardProgressThresholds.Last()));
        Assert.True(GGServices.GetAssetBundleService().IsAssetBundleLoaded("level_event"));
        // Textures arrive after the event has loaded, so the loop runs until both are set.
        Assert.True(EngineLoop.RunUntil(() => ev.GetEventTeaserTexture() != null && ev.GetEventButtonIconTexture() != null, 300));
        Assert.Equal(File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(SampleEvent), "teaser.png")), File.ReadAllBytes(Path.Combine(dataPath, "CRMImages", "teaser.png")));
    }

    [Fact]
    public void Start_WithNoEventOrTheServerStopped_EndsInTheErrorState_AndShowsNothing()
    {
        // With nothing put on the server, the load ends in the error state, and neither the entry
        // modal nor the offer button appears.
        Boot(GGEventManager.IsEventLoadedWithError);
        Assert.Null(GGEventManager.GetCurrentEvent());
        Assert.Null(GameObject.Find("Modal_EventEntry"));
        Assert.False(InLevel_UIEventHandler.Instance.TimedEventOfferButton.activeSelf);

        PutEvent();
        // Stopped after the event is put, so this covers an event that exists but can't be
        // reached. The finally block restarts the server even if an assertion fails, because later
        // tests use it.
        GameHost.Eos.Stop();
        try
        {
            Boot(GGEventManager.IsEventLoadedWithError);
            Assert.Null(GGEventManager.GetCurrentEvent());
            Assert.Null(GameObject.Find("Modal_EventEntry"));
        }
        finally { GameHost.Eos.Start(); }
    }

    [Fact]
    public void Playing_TheEventLevel_EarnsPointsByTheMultipliers_ShownByTheEventBar_CrossingATierGivesItsReward_AndProgressSurvivesARestart()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        // A merge in the camp, before entering the event level, earns no points and leaves the bar
        // hidden.
        Merge("Dragon_Wonder_1", 3);
        Frames(40);
        Assert.Equal(0, GGEventManager.GetCurrentEventCurrency());
        var bar = InLevel_UIEventHandler.Instance.EventBar;
        Assert.False(bar.gameObject.activeSelf);

        Assert.True(WorldMapManager.TryEnterLevelAndChargeProperEnergyCost("Level_Event", false, null, null));
        Frames(1);
        // The bar shows the first reward, Egg_Fire, and progress toward its threshold of 10.
        Assert.Equal(("Egg_Fire", "0/10"), (Label(bar, "m_rewardLabel"), Label(bar, "m_currentProgressLabel")));
        Merge("Dragon_Wonder_1", 3);
        Frames(40);
        // Three Dragon_Wonder_1 merged inside the event level give 6 points.
        Assert.Equal(6, GGEventManager.GetCurrentEventCurrency());
        Assert.Equal("6/10", Label(bar, "m_currentProgressLabel"));
        // Three Egg_Fire add 9 more, taking points from 6 to 15.
        Merge("Egg_Fire", 3);
        Frames(40);
        Assert.Equal(15, GGEventManager.GetCurrentEventCurrency());
        // 15 crosses the first threshold of 10. The bar moves on to Egg_Gold at 5 of the next 10
        // with an overall count of 1, and the Egg_Fire reward is queued under
        // md__bringhomerewards.
        Assert.Equal(("Egg_Gold", "5/10", "1"), (Label(bar, "m_rewardLabel"), Label(bar, "m_currentProgressLabel"), Label(bar, "m_overallProgressLabel")));
        Assert.Contains("Egg_Fire", GGServices.GetDB().GetString("md__bringhomerewards"));

        // A relaunch on the same folder restores the 15 points from the save.
        Boot(GGEventManager.IsEventLoaded);
        Assert.Equal(15, GGEventManager.GetCurrentEventCurrency());
    }

    [Fact]
    public void EventEntry_ShowsTheTeaserWithItsCountdown_ThenThePromo_WhosePlayButtonEntersTheLevelForItsEnergy()
    {
        // Starts in two hours and lasts three days, so the entry modal opens in its teaser form.
        PutEvent(startsIn: 2 * 3600, endsIn: 3 * 86400);
        Boot(GGEventManager.IsEventLoaded);
        var entry = Screen<Modal_EventEntry>("Modal_EventEntry");
        Assert.Equal("Winter Festival", entry.TitleLabel.text);
        Assert.Equal("Winter Festival is coming soon!", entry.EventDescription.text);
        Assert.Equal("Needs 10 dragon power", entry.EntryRequirementLabel.text);
        Assert.True(entry.TimeContainer.activeSelf);
        // Two hours less the seconds spent booting reads as 1 hours, 59 minutes.
        Assert.StartsWith("1 hours, 59 minutes", entry.TimeLabel.text);
        // In teaser form the button only closes the modal, leaving the player at home.
        Press(entry, "ButtonLabel");
        Frames(2);
        Assert.Null(GameObject.Find("Modal_EventEntry"));
        Assert.True(Game.InAHomeArea);

        // Moving the server clock three hours ahead puts it past the start. After two frames the
        // modal reopens as the promo, with a Play button and no countdown.
        GGServices.GetTimerService().RemoteLocalTimeDelta = 3 * 3600;
        Frames(2);
        entry = Screen<Modal_EventEntry>("Modal_EventEntry");
        Assert.Equal("Play", entry.ButtonLabel.text);
        Assert.False(entry.TimeContainer.activeSelf);
        // With 9 energy the Play press does not enter the level. With 25 it does and leaves 15, so
        // the level costs 10.
        GameHost.Execute("SetEnergy 9");
        Press(entry, "ButtonLabel");
        Assert.True(Game.InAHomeArea);

        // After the failed attempt, the HUD's event button reopens the modal.
        Press(GameObject.Find("HUD").GetComponent<InLevel_UIEventHandler>(), "EventButton");
        GameHost.Execute("SetEnergy 25");
        Press(Screen<Modal_EventEntry>("Modal_EventEntry"), "ButtonLabel");
        Assert.Equal("Level_Event", Game.Instance.CurrentLevel.ID);
        Assert.Equal(15, Balance(CurrencyID.Energy));
        Assert.True(GGEventManager.HasEventBeenStarted("Level_Event"));
    }

    [Fact]
    public void AfterTheEvent_TheUpsellAndTheEventOverPanel_SellTheNextTierForGems_RefusingTooFew()
    {
        // The event ends in an hour. After the entry is cancelled, progress is set to 50 and gems
        // to 1, then the clock moves two hours ahead so the event is over and the upsell shows.
        PutEvent(endsIn: 3600);
        Boot(GGEventManager.IsEventLoaded);
        Press(Screen<Modal_EventEntry>("Modal_EventEntry"), "CancelButton");
        GGEventManager.GetEventSaveDataForCurrentEvent().m_eventProgress = 50;
        GameHost.Execute("SetPremium 1");
        int fireWhelps = Count("Dragon_Fire_1");
        GGServices.GetTimerService().RemoteLocalTimeDelta = 7200;
        Frames(1);

        var upsell = Screen<Component_NGUI_ModalLiveEvent_Upsell>("ModalDialog_LiveEvent_Upsell");
        Assert.Equal("winter_festival is over!", upsell.titleLabel.text);
        Assert.Equal("Get the Fire Whelp now!", upsell.EventOverItemDescription.text);
        Assert.Equal("2", upsell.ButtonDescription.text);
        // At 50 points the upsell shows 5/15 toward the next tier, priced at 2 gems.
        Assert.Equal("5/15", upsell.progressLabel.text);
        Press(upsell, "ButtonDescription");
        // With 1 gem the purchase is refused with a dialog, and neither gems nor points change.
        Assert.Equal("Not Enough Gems", Screen<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain").Header.text);
        Assert.Equal((1, 50), (Balance(CurrencyID.Premium), GGEventManager.GetCurrentEventCurrency()));
        Screen<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain").MainButtonPressed();

        GameHost.Execute("SetPremium 5");
        Press(upsell, "ButtonDescription");
        // With 5 gems the purchase costs 2 and leaves 3; points go from 50 to 61 and one Fire
        // Whelp is added.
        Assert.Equal((3, 61, fireWhelps + 1), (Balance(CurrencyID.Premium), GGEventManager.GetCurrentEventCurrency(), Count("Dragon_Fire_1")));
        Screen<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain").MainButtonPressed();
        Frames(2);
        Assert.Null(GameObject.Find("ModalDialog_LiveEvent_Upsell"));

        var eventOver = GameObject.Find("HUD").GetComponent<InLevel_UIEventHandler>().EventOverPanel;
        Assert.True(eventOver.gameObject.activeSelf);
        // The HUD's event-over panel then offers the final tier for 3 gems. Buying it spends the
        // rest, takes points to 81 (one past the last threshold of 80), gives Dragon_Event_1 and
        // saves the progress.
        Assert.Equal("3", eventOver.ButtonDescription.text);
        Press(eventOver, "ButtonDescription");
        Assert.Equal((0, 81, 1), (Balance(CurrencyID.Premium), GGEventManager.GetCurrentEventCurrency(), Count("Dragon_Event_1")));
        Screen<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain").MainButtonPressed();
        Assert.False(eventOver.gameObject.activeSelf);
        Assert.Equal(81, BrataRen.MergeDragons.GGSaveLoad.LoadPlayerData().eventsData.Single().m_eventProgress);
    }

    [Fact]
    public void Gacha_OpensFromTheHud_DrawsTheSmallTierFreeOncePerPeriod_AndTheOthersForAmount()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        var hud = GameObject.Find("HUD").GetComponent<InLevel_UIEventHandler>();
        Press(hud, "GachaButton");
        var gacha = hud.GachaPanel;
        Frames(1);
        // On first open the small draw is free and the medium costs 15.
        Assert.Equal(("Winter Festival Gacha", "0", "15", "10-20"), (gacha.TitlePopup.text, gacha.costLabel_Small.text, gacha.costLabel_Medium.text, gacha.resourceRewardCountLabel_Large.text));
        Assert.Equal("event_token", gacha.resourceIcons[0].spriteName);
        Press(gacha, "CloseButton");
        Assert.False(gacha.gameObject.activeSelf);
        Press(hud, "GachaButton");
        int eggs = Count("Egg_Fire") + Count("Egg_Gold");

        // The free draw closes the panel, adds one egg and between 2 and 4 event points, and uses
        // up the free draw.
        Press(gacha, "costLabel_Small");
        Assert.False(gacha.gameObject.activeSelf);
        Assert.Equal(eggs + 1, Count("Egg_Fire") + Count("Egg_Gold"));
        Assert.InRange(GGEventManager.GetCurrentEventCurrency(), 2, 4);
        Assert.False(GGGachaManager.IsGachaFree());

        Press(hud, "GachaButton");
        Frames(1);
        // Once the free draw is used, the small draw costs 5.
        Assert.Equal("5", gacha.costLabel_Small.text);
        // Pressing medium without enough gems keeps the panel open behind a dialog. With 20 gems
        // it costs 15, leaves 5 and closes the panel.
        Press(gacha, "costLabel_Medium");
        Assert.True(gacha.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("Modal_Dialog1ButtonPlain"));
        GameHost.Execute("SetPremium 20");
        Press(gacha, "costLabel_Medium");
        Assert.Equal(5, Balance(CurrencyID.Premium));
        Assert.False(gacha.gameObject.activeSelf);
    }

    [Fact]
    public void TimedEventOfferButton_ShowsWithTheOfferInTheCampOrTheEventLevel_AndBuysItInTheStore_CreditingTheEventCurrency_AndDroppingTheRewardsInAnOrb()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        var hud = InLevel_UIEventHandler.Instance;
        Assert.True(hud.TimedEventOfferButton.activeSelf);
        Press(hud, "TimedEventOfferButton");
        // While TestCompletesPurchases is off, the purchase ends incomplete and no points are
        // credited.
        Assert.Equal("Purchase Incomplete", Screen<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain").Header.text);
        Assert.Equal(0, GGEventManager.GetCurrentEventCurrency());

        // With both settings made before the second press, the purchase credits 30 event points
        // and drops an Egg_Fire orb holding four treasures.
        UnityEngine.Purchasing.UnityPurchasing.TestCompletesPurchases = true;
        BrataRen.Framework.Context.Context.GetInstance().PutData("mdsettingsctx", "sttg/iapvpolicy", 0, true);
        Press(hud, "TimedEventOfferButton");
        Assert.Equal(30, GGEventManager.GetCurrentEventCurrency());
        var orb = DrawnObject.GuidMap.Values.Select(o => o.GetComponent<LootOrb>()).Single(o => o != null);
        Assert.Equal("Egg_Fire", orb.GetComponent<DrawnObject>().Definition.PrefabName);
        Assert.Equal(new[] { "Egg_Gold", "Chest_Baby_Dragons", "Currency_Gem", "Dragon_Event_1" }, orb.Treasures);

        // The offer button hides in Level_1 and shows again in the event level.
        WorldMapManager.TryEnterLevelAndChargeProperEnergyCost("Level_1", false, null, null);
        Assert.False(hud.TimedEventOfferButton.activeSelf);
        WorldMapManager.TryEnterLevelAndChargeProperEnergyCost("Level_Event", false, null, null);
        Assert.True(hud.TimedEventOfferButton.activeSelf);

        // The running loop is stopped before the relaunch; the orb and its four treasures come
        // back from the save.
        EngineLoop.Quit();
        Boot(GGEventManager.IsEventLoaded);
        orb = DrawnObject.GuidMap.Values.Select(o => o.GetComponent<LootOrb>()).Single(o => o != null);
        Assert.Equal(4, orb.Treasures.Count);
        int eventDragons = Count("Dragon_Event_1"), objects = DrawnObject.GuidMap.Count;
        // A tap spills every treasure: four new objects, one of them an event dragon. The orb is
        // left empty and still passes Verify.
        UICamera.Tap(orb.gameObject);
        Assert.Equal((eventDragons + 1, objects + 4), (Count("Dragon_Event_1"), DrawnObject.GuidMap.Count));
        Assert.Empty(orb.Treasures);
        Assert.True(orb.GetComponent<DrawnObject>().Verify());
    }

    [Fact]
    public void EosAnswers_TheKeyIsCachedUntilAnErrorAnswer_AndHoldoutOrDataWithoutDataMeanNoEvent()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        // With md_event_data removed, the relaunch asks only md_event_data, because the key from
        // md_main_event is cached; the error answer clears that key.
        GameHost.Eos.RemoveExperiment("md_event_data");
        Boot(GGEventManager.IsEventLoadedWithError);
        Assert.Equal(new[] { "md_main_event", "md_event_data", "md_event_data" }, Experiments());
        Assert.Null(PlayerPrefs.GetString("eos_md_main_event_event_id", null));

        // A variant without data also ends in error. This boot asks both experiments again, five
        // requests in all, and the key stays cleared.
        GameHost.Eos.SetVariant("md_event_data", "winter", new { id = "no data" }, new Dictionary<string, object> { ["request.custom.eventkey"] = "winter" });
        Boot(GGEventManager.IsEventLoadedWithError);
        Assert.Equal(5, Experiments().Length);
        Assert.Null(PlayerPrefs.GetString("eos_md_main_event_event_id", null));

        // A holdout variant on md_main_event means no event, even though event data is present.
        GameHost.Eos.RemoveExperiment();
        GameHost.Eos.SetVariant("md_main_event", "holdout", new { data = "winter" });
        PutEvent();
        Boot(GGEventManager.IsEventLoadedWithError);
        Assert.Null(GGEventManager.GetCurrentEvent());
    }

    [Fact]
    public void EventState_FollowsTheServerClock_AndAnEventThatHasEndedIsFetchedOnceMore()
    {
        // Ended an hour ago; because it has ended, the manager fetches once more in the same boot,
        // hence four requests.
        PutEvent(startsIn: -7200, endsIn: -3600);
        Boot(GGEventManager.IsEventLoaded);
        Assert.Equal(4, Experiments().Length);
        Assert.Equal(GGEventDefinition.EventState.Finished, GGEventManager.GetCurrentEvent().GetEventState());
        Assert.False(GGEventManager.DoesCurrentAndActiveEventExist());
        Assert.True(GGEventManager.ShouldTryFetchNewEvent());

        // A delta of -5400 puts the server clock at now - 5400, between start (now - 7200) and end
        // (now - 3600), so the event is Live. At -9000 the clock is before the start, so it is in
        // Countdown.
        GGServices.GetTimerService().RemoteLocalTimeDelta = -5400;
        Assert.Equal(GGEventDefinition.EventState.Live, GGEventManager.GetCurrentEvent().GetEventState());
        GGServices.GetTimerService().RemoteLocalTimeDelta = -9000;
        Assert.Equal(GGEventDefinition.EventState.Countdown, GGEventManager.GetCurrentEvent().GetEventState());
        Assert.True(GGEventManager.DoesCurrentAndActiveEventExist());
    }

    [Fact]
    public void EventPoints_CrossingSeveralTiersGivesEachReward_AtHomeInTheCamp_AndStopAtTheTopTier()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        // 35 points cross three thresholds at once and return all three rewards in order; the
        // chest appears in the camp.
        Assert.Equal(new[] { "Egg_Fire", "Egg_Gold", "Chest_Baby_Dragons" }, GGEventManager.RecieveEventCurrency(35).Select(d => d.PrefabName));
        Assert.Equal(1, Count("Chest_Baby_Dragons"));
        // 50 more points (85 in total) cross the last three thresholds. Past the top tier, points
        // still add up but return nothing.
        Assert.Equal(new[] { "Currency_Gem", "Dragon_Fire_1", "Dragon_Event_1" }, GGEventManager.RecieveEventCurrency(50).Select(d => d.PrefabName));
        Assert.Empty(GGEventManager.RecieveEventCurrency(10));
        Assert.Equal(85, GGEventManager.GetCurrentEventCurrency());
    }

    [Fact]
    public void EventPoints_ReachingTheLastThresholdExactly_GiveTheLastReward_AndTheTimeLeftCountsWholeDays()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        // Exactly 80 points yields Dragon_Event_1, and further points give nothing.
        Assert.Equal("Dragon_Event_1", GGEventManager.RecieveEventCurrency(80).Last().PrefabName);
        Assert.Empty(GGEventManager.RecieveEventCurrency(5));
        // 2 days 30 minutes shows as 48h 30m, because whole days are folded into hours.
        Assert.Equal("48h 30m", GGEventDefinition.FormatTimeSpanWithUnits(new TimeSpan(2, 0, 30, 0)));
    }

    [Fact]
    public void AnEventThatReturnsWithANewEndAndTiers_UpdatesItsSavedRecord()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        // The second put changes the end and sets tier index 5 to 90. The single saved record
        // takes the new last threshold; no second record is added.
        PutEvent(endsIn: 7200, change: data => data["RewardData"]["Tiers"][5]["Tier"] = 90);
        Boot(GGEventManager.IsEventLoaded);
        var record = Assert.Single(BrataRen.MergeDragons.GGSaveLoad.LoadPlayerData().eventsData);
        Assert.Equal(90, record.m_rewardProgressThresholds.Last());
    }

    [Fact]
    public void AnEventRequest_LeavesTheCallersAttributesAsTheyWere_SoTheyServeASecondRequest()
    {
        PutEvent();
        Boot(GGEventManager.IsEventLoaded);
        var api = new GGEventApi(new WellezoEOSAdapter("EOS_APP_ID", "3", 15f), GGServices.GetZIDService(), "md_main_event");
        var attributes = new Dictionary<string, object> { { "request.client.appversion", "1.0.0" } };
        for (int i = 0; i < 2; i++)
        {
            string answer = null;
            api.RequestEvent(attributes, data => answer = data);
            Assert.True(EngineLoop.RunUntil(() => answer != null, 300));
            // The dictionary still holds only the caller's one attribute, so it can serve the next
            // request.
            Assert.Single(attributes);
        }
    }

    [Fact]
    public void AnImageDownloadThatStalls_TimesOutAndIsTriedAgain()
    {
        // Port 0 lets the system pick a free port; the listener accepts connections but never
        // answers them.
        var stalling = new TcpListener(IPAddress.Loopback, 0);
        stalling.Start();
        try
        {
            string url = "http://127.0.0.1:" + ((IPEndPoint)stalling.LocalEndpoint).Port + "/teaser.png";
            PutEvent(change: data => data["ExternalResources"] = new JObject { ["teaser"] = url });
            Boot(GGEventManager.IsEventLoaded);
            Assert.True(SpinWait.SpinUntil(stalling.Pending, 5000));
            using (stalling.AcceptTcpClient())
            {
                // Holding the connection open through 25 one-second ticks must time the download
                // out and bring a second connection.
                for (int i = 0; i < 25; i++) EngineLoop.Tick(1f);
                Assert.True(SpinWait.SpinUntil(stalling.Pending, 5000));
            }
        }
        finally { stalling.Stop(); }
    }

    public override void Dispose()
    {
        // Experiments put on GameHost.Eos would otherwise carry over into the next test.
        GameHost.Eos.RemoveExperiment();
        base.Dispose();
    }
}
