/*
 * Exercises each gem-priced screen end to end through the live HUD. Each test boots the game,
 * opens the screen with its button and checks the labels it shows. It then tries the purchase with
 * too few gems and again with enough. A short balance must leave the gems and the world unchanged
 * and put up the "Not Enough Gems" dialog. A paid purchase must subtract the price and put the
 * bought chest or object in the camp. Some tests quit and restart the engine to prove the result
 * is kept, and time is moved forward by shifting the timer service's delta rather than by waiting.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.Core;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The screens that sell for gems: timed bundle, glass case, egg bank and decision egg, victory
/// chests, upgrades and the purchase confirmation.
/// </summary>
public class PurchaseScreenTests : PurchaseTest
{
    /// <summary>
    /// Sets the premium balance outright rather than adding to it, so every purchase step starts
    /// from a known figure and the expected remainder is a plain subtraction, e.g. 250 set minus a
    /// 200 bundle leaves 50.
    /// </summary>
    static void SetGems(int gems)
    {
        Currencies.SetCurrencyAmount(CurrencyID.Premium, gems, false);
    }

    /// <summary>
    /// Collects every drawn object whose definition has this prefab name; the tests pair it with
    /// Assert.Single to demand exactly one chest, or with Assert.Empty to show a chest was opened
    /// and removed.
    /// </summary>
    static List<DrawnObject> Camp(string prefab)
    {
        return DrawnObject.GetAllDrawnObjects().Where(o => o.Definition.PrefabName == prefab).ToList();
    }

    /// <summary>
    /// Moves game time forward by adding to the timer service's remote-to-local delta, then runs
    /// two frames so countdown labels and expiry checks get an update with the new time.
    /// </summary>
    static void PassTime(double seconds)
    {
        GGServices.GetTimerService().RemoteLocalTimeDelta += seconds;
        Frames(2);
    }

    [Fact]
    public void TimedBundle_FromTheSheet_ShowsItsItemsAndCountdown_RefusesTooFewGems_AndAwardsTheContentsOnce()
    {
        GameHost.Boot();
        Frames(2);
        var hud = InLevel_UIEventHandler.Instance;
        var bundle = hud.ModalTimedBundle;

        Press(hud, "TimedBundleButton");
        Frames(1);
        Assert.True(bundle.transitioner.gameObject.activeSelf);
        // Three name slots exist; the two whelps share one line as "x2", so only two are filled
        // and the third stays blank.
        Assert.Equal(new[] { "Wonder Whelp x2", "Nature Egg", "" }, bundle.names.Select(l => l.text));
        Assert.Contains("23h 59m", bundle.timerLabelCustom.text);
        Assert.Equal("200", bundle.buttonLabelCustom.text);

        // 150 is short of the 200 price: the press must keep the balance at 150, show the dialog
        // and close the bundle, which is why the HUD button is pressed again before the next try.
        SetGems(150);
        Press(bundle, "buttonLabelCustom");
        Assert.Equal(150, Gems());
        Assert.Equal("Not Enough Gems", TopDialog());
        Assert.False(bundle.transitioner.gameObject.activeSelf);

        SetGems(250);
        Press(hud, "TimedBundleButton");
        Press(bundle, "buttonLabelCustom");
        Assert.Equal(50, Gems());
        // 250 − 200 = 50. The contents arrive packed in a single baby-dragon chest, whose loot
        // lists the whelp twice (the "x2") followed by the egg.
        Assert.Equal(new[] { "Dragon_Wonder_1", "Dragon_Wonder_1", "Egg_Nature" }, Assert.Single(Camp("Chest_Baby_Dragons")).CustomLootBundle.PrefabLoot);

        // After a restart the bundle button no longer opens the modal, so the one-time purchase is
        // remembered in the saved game.
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Frames(2);
        Press(InLevel_UIEventHandler.Instance, "TimedBundleButton");
        Frames(1);
        Assert.False(InLevel_UIEventHandler.Instance.ModalTimedBundle.transitioner.gameObject.activeSelf);

        // The chest also survived the restart; tapping it must add exactly two whelps and one egg
        // and remove the chest.
        int whelps = Count("Dragon_Wonder_1"), eggs = Count("Egg_Nature");
        UICamera.Tap(Assert.Single(Camp("Chest_Baby_Dragons")).gameObject);
        Assert.Equal((whelps + 2, eggs + 1), (Count("Dragon_Wonder_1"), Count("Egg_Nature")));
        Assert.Empty(Camp("Chest_Baby_Dragons"));
    }

    [Fact]
    public void ProgressionDupe_OffersTheCaseWithItsTimer_BuyingGivesTheItem_AndAnOfferClosesOnExpiry()
    {
        GameHost.Boot();
        Frames(2);
        // The debug command makes every match produce the glass-case offer, so the test doesn't
        // depend on chance.
        GameHost.Execute("ToggleAlwaysProgressionDupe");
        var whelps = Enumerable.Range(0, 6).Select(i => DrawnObject.Create(MatchObjectDefinition.Definitions["Dragon_Wonder_1"], 6, 6)).ToList();
        // Matches the first three whelps only; the other three are kept for the expiry check at
        // the end.
        whelps[0].MatchPartners = whelps.Skip(1).Take(2).ToList();
        Assert.True(whelps[0].TryActivateMatch());
        Frames(2);
        var glassCase = Assert.Single(Camp("ProgressionDupe_Case_1x1"));
        Assert.Equal(new[] { "Dragon_Wonder_2" }, glassCase.CustomLootBundle.PrefabLoot);
        // A fresh case starts its one-hour countdown, read from the time-down meter on the case's
        // progress bar.
        Assert.Equal("59m 59s", glassCase.GetProgressBar().ProgressBarSlider.GetComponent<ProgressMeter_TimeDown>().m_label_timer.text);

        var offer = InLevel_UIEventHandler.Instance.ModalProgressionDupeOffer;
        UICamera.Tap(glassCase.gameObject);
        Frames(1);
        Assert.True(offer.gameObject.activeSelf);
        Assert.Equal("Wonder Dragon (Level 2)", offer.itemName.text);
        Assert.Equal("25", offer.purchaseButtonLabel.text);
        Assert.Equal("59m 59s", offer.timer.text);
        // 20 is below the 25 price, so the case must still pass Verify; that check turns false
        // only once the case is bought.
        SetGems(20);
        Press(offer, "PurchaseButton");
        Assert.Equal("Not Enough Gems", TopDialog());
        Assert.True(glassCase.Verify());

        // 30 − 25 = 5; the bought case is replaced by a separate purchased-case object that still
        // has to be tapped open.
        SetGems(30);
        UICamera.Tap(glassCase.gameObject);
        Press(offer, "PurchaseButton");
        Assert.Equal(5, Gems());
        Assert.False(glassCase.Verify());
        var bought = Assert.Single(Camp("ProgressionDupe_Case_Purchased_1x1"));
        Frames(1);
        UICamera.Tap(bought.gameObject);
        // Sixty frames let the opening finish; then there are two level-2 dragons: the one the
        // match made and the one from the case.
        Frames(60);
        Assert.Empty(Camp("ProgressionDupe_Case_Purchased_1x1"));
        Assert.Equal(2, Camp("Dragon_Wonder_2").Count);

        // The second match uses whelps 3 to 5. 3601 seconds is one second past the hour the
        // countdown started from, so the open offer must close and the case must disappear.
        whelps[3].MatchPartners = whelps.Skip(4).ToList();
        whelps[3].TryActivateMatch();
        Frames(2);
        UICamera.Tap(Assert.Single(Camp("ProgressionDupe_Case_1x1")).gameObject);
        Assert.True(offer.gameObject.activeSelf);
        PassTime(3601);
        Assert.False(offer.gameObject.activeSelf);
        Assert.Empty(Camp("ProgressionDupe_Case_1x1"));
    }

    [Fact]
    public void EggBank_KeepsItsEggs_OpensDecisionEggsAsChosen_AndSellsTheBankWithTheMysteryEggWhenFull()
    {
        GameHost.Boot();
        Frames(2);
        // Each add up to MaxEggs succeeds and the next one is refused, so the bank holds at most
        // MaxEggs eggs; the restart below proves the count is saved.
        for (int i = 0; i < GGEggBankManager.MaxEggs; i++) Assert.True(GGEggBankManager.AddEgg(true));
        Assert.False(GGEggBankManager.AddEgg(true));
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Frames(2);
        Assert.Equal(GGEggBankManager.MaxEggs, GGEggBankManager.GetCollectedEggsCount());

        var hud = InLevel_UIEventHandler.Instance;
        var bank = hud.ModalEggBank;
        Press(hud, "EggBankButton");
        Assert.Equal("Full! A mystery egg comes with the eggs", bank.mysteryEggLabel.text);
        Assert.Equal("150", bank.openBankCostLabel.text);
        // The full bank shows its price, but the open button stays disabled until every decision
        // egg in it has been resolved (enabled again at the end of the loop).
        Assert.False(bank.openBankButton.isEnabled);

        var slots = bank.EggList.GetComponentsInChildren<Component_NGUI_EggBankSlot>();
        var chosen = new List<string>();
        // For each slot: the first press shows a jeweled decision egg, and the second opens the
        // decision modal with three different options. OK stays hidden until one is picked.
        // Picking option 1 turns the slot's egg into that prefab, recorded to compare with the
        // bank's loot later.
        foreach (var slot in slots)
        {
            Press(slot);
            Assert.Equal("JeweledEggDecision", slot.Egg.Name);
            Press(slot);
            var options = hud.DecisionEggOptions.Options.Select(o => o.GetComponentInChildren<DrawnObject>().Definition.PrefabName).ToList();
            Assert.Equal(3, options.Distinct().Count());
            Assert.False(hud.ModalDecisionEgg.OkayButton.activeSelf);
            Press(hud.DecisionEggOptions.Options[1]);
            Press(hud.ModalDecisionEgg, "OkayButton");
            Assert.False(hud.ModalDecisionEgg.gameObject.activeSelf);
            Assert.Equal(options[1], slot.Egg.Name);
            chosen.Add(options[1]);
        }
        Assert.True(bank.openBankButton.isEnabled);

        // With 100 against 150 the confirmation appears first; confirming it is refused and every
        // egg stays in the bank.
        SetGems(100);
        Press(bank, "openBankButton");
        var confirm = Top<Component_NGUI_ModalConfirmPurchase>("Modal_ConfirmPurchase");
        Assert.Equal("150", confirm.m_costLabel.text);
        Assert.Equal("Buy the Egg Bank?", confirm.m_body_short.text);
        Press(confirm, "m_confirmButton");
        Assert.Equal("Not Enough Gems", TopDialog());
        Assert.Equal(GGEggBankManager.MaxEggs, GGEggBankManager.GetCollectedEggsCount());

        // 200 − 150 = 50. The bank empties into one EggBank chest whose instance loot is the
        // chosen eggs in slot order, then the mystery egg, which carries its own list of prefabs.
        SetGems(200);
        Press(hud, "EggBankButton");
        Press(bank, "openBankButton");
        Press(Top<Component_NGUI_ModalConfirmPurchase>("Modal_ConfirmPurchase"), "m_confirmButton");
        Assert.Equal(50, Gems());
        Assert.Equal(0, GGEggBankManager.GetCollectedEggsCount());
        var loot = Assert.Single(Camp("EggBank")).CustomLootBundle.InstanceLoot;
        Assert.Equal(chosen.Append("EggBankMystery"), loot.Select(l => l.prefab));
        var mysteryLoot = loot.Last().m_customLootData.m_lootPrefabNames;
        Assert.NotEmpty(mysteryLoot);
        Assert.False(bank.gameObject.activeSelf);

        int objects = DrawnObject.GuidMap.Count;
        UICamera.Tap(Camp("EggBank").Single().gameObject);
        // Net growth is chosen.Count: n chosen eggs plus the mystery egg arrive and the bank chest
        // leaves, n + 1 − 1 = n.
        Assert.Equal(objects + chosen.Count, DrawnObject.GuidMap.Count);
        Assert.Empty(Camp("EggBank"));
        // Only the first mystery prefab is counted, yet it must rise by the whole list's length,
        // so this relies on every entry in the list naming that same prefab.
        int mysteryPrefabs = Count(mysteryLoot[0]);
        UICamera.Tap(Assert.Single(Camp("EggBankMystery")).gameObject);
        Assert.Equal(mysteryPrefabs + mysteryLoot.Count, Count(mysteryLoot[0]));
        Assert.Empty(Camp("EggBankMystery"));
    }

    [Fact]
    public void EggBankCost_GrowsWithTheEggs_OrIsFlatByTheTestVariant()
    {
        GameHost.Boot();
        GGEggBankManager.AddEgg(true);
        GGEggBankManager.AddEgg(true);
        // Two eggs cost 50, and a mystery egg needs four more, so it becomes available at six
        // eggs.
        Assert.Equal(50, GGEggBankManager.GetCost());
        Assert.False(GGEggBankManager.CanGetMysteryEgg());
        Assert.Equal(4, GGEggBankManager.GetRemainingEggCountForMysteryEgg());
        // A flat-priced variant in the settings context overrides the growing price. It is removed
        // afterwards because the context is a shared instance that later tests would otherwise
        // read.
        Context.GetInstance().PutData("mdsettingsctx", "egg_bank", new GGEggBankVariant { pricing = new GGEggBankPricing { isFlat = true, value = 40 } }, true);
        Assert.Equal(40, GGEggBankManager.GetCost());
        Context.GetInstance().RemoveData("mdsettingsctx", "egg_bank");
    }

    [Fact]
    public void VictoryChests_AreWonByVictories_TheRoomCountsDown_ALockedOneIsSpedUpWithGems_AndAReadyOneCollected()
    {
        GameHost.Boot();
        Frames(2);
        // Fifty energy covers both levels; each of the two wins earns one victory chest, and the
        // map's home button then returns to the camp HUD.
        GameHost.Execute("SetEnergy 50");
        for (int i = 0; i < 2; i++)
        {
            PlayNextLevel();
            GameHost.Execute("Win");
        }
        Press(InLevel_UIEventHandler.Instance, "WorldMapButton");
        Press(WorldMap_UIEventHandler.Instance, "HomeButton");
        var hud = InLevel_UIEventHandler.Instance;
        var room = hud.VictoryChestRoom;
        var panel = hud.VictoryChestPurchaseConfirmation;

        Press(hud.LevelLootWorldButton);
        Assert.True(room.gameObject.activeSelf);
        Assert.Equal(new[] { "Victory Chest", "Victory Chest", "", "" }, room.chestItems.Select(c => c.labelName.text));
        // Only the first chest counts down: it shows 59m 59s while the second still shows its full
        // hour. After 600 s the first reads 49m.
        Assert.Equal(new[] { "59m 59s", "1h 0m 0s" }, room.chestItems.Take(2).Select(c => c.labelState.text));
        PassTime(600);
        Assert.StartsWith("49m", room.chestItems[0].labelState.text);

        // Pressing the locked second chest closes the room and opens the speed-up panel at 25
        // gems. With 20 the buy is refused and slot 1 keeps its chest.
        Press(room.chestItems[1]);
        Assert.False(room.gameObject.activeSelf);
        Assert.True(panel.buttonBuy.gameObject.activeSelf);
        Assert.Equal("25", panel.labelGemCost.text);
        SetGems(20);
        Press(panel.buttonBuy);
        Assert.Equal("Not Enough Gems", TopDialog());
        Assert.True(VictoryChestManager.chestsInventory[1].IsNotEmpty());

        // 30 − 25 = 5; slot 1 empties and the chest appears in the camp as a VictoryChest object.
        SetGems(30);
        Press(hud.LevelLootWorldButton);
        Press(room.chestItems[1]);
        Press(panel.buttonBuy);
        Assert.Equal(5, Gems());
        Assert.False(VictoryChestManager.chestsInventory[1].IsNotEmpty());
        Assert.Single(Camp("VictoryChest"));

        Press(hud.LevelLootWorldButton);
        // An hour on, the first chest is Ready. Collecting it costs nothing, so gems stay at 5,
        // and a second VictoryChest appears.
        PassTime(3600);
        Assert.Equal("Ready!", room.chestItems[0].labelState.text);
        Press(room.chestItems[0]);
        Assert.Equal("Ready!", panel.labelProgress.text);
        Assert.True(panel.buttonCollect.gameObject.activeSelf);
        Press(panel.buttonCollect);
        Assert.Equal(5, Gems());
        Assert.False(VictoryChestManager.chestsInventory[0].IsNotEmpty());
        Assert.Equal(2, Camp("VictoryChest").Count);
    }

    [Fact]
    public void DirectUpgrade_TheStartingCampsNatureWhelpShowsItsTag_ConfirmsChargesAndUpgrades_AndATapOutsideClosesThePurchaseConfirmation()
    {
        GameHost.Boot();
        Frames(2);
        // The starting camp holds exactly one nature whelp and one upgrade tag, floating one unit
        // above it and priced at 20.
        var whelp = Assert.Single(Camp("Dragon_Nature_1"));
        var tag = Assert.Single(Object.FindObjectsOfType<Component_NGUI_DirectUpgrade>());
        Assert.Equal("20", tag.UpgradeCost.text);
        Assert.Equal(whelp.transform.position + Vector3.up, tag.transform.position);

        SetGems(10);
        Press(tag);
        // Looks for the clone by name first and otherwise takes the last active confirm component.
        var confirm = Top<Component_NGUI_ModalUpgradeConfirm>("Modal_UpgradeConfirm(Clone)") ?? Object.FindObjectsOfType<Component_NGUI_ModalUpgradeConfirm>().Last(c => c.gameObject.activeSelf);
        Assert.Equal("Nature Whelp\n(Level 1)", confirm.FromDescription.text);
        Assert.Equal("Nature Dragon\n(Level 2)", confirm.ToDescription.text);
        // With 10 gems against a 20 cost the price shows in red; confirming is refused and the
        // whelp remains.
        Assert.Equal(Color.red, confirm.UpgradeCostLabel.color);
        Press(confirm, "ConfirmButton");
        Assert.Equal("Not Enough Gems", TopDialog());
        Assert.True(whelp.Verify());

        // 30 − 20 = 10. The whelp becomes a level-2 dragon, and two frames later no upgrade tag
        // remains.
        SetGems(30);
        Press(tag);
        confirm = Object.FindObjectsOfType<Component_NGUI_ModalUpgradeConfirm>().Last(c => c.gameObject.activeSelf);
        Press(confirm, "ConfirmButton");
        Assert.Equal(10, Gems());
        Assert.False(whelp.Verify());
        Assert.Single(Camp("Dragon_Nature_2"));
        Frames(2);
        Assert.Null(Object.FindObjectOfType<Component_NGUI_DirectUpgrade>());

        bool cancelled = false;
        // A purchase confirmation shown directly with a cancel callback. A tap on its own header
        // must keep it open, while a tap on nothing closes it and runs the callback. Nothing is
        // charged, so the balance stays at 10.
        PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation("Buy?", "Buy it?", CurrencyID.Premium, 5, false, null, false, () => { }, () => cancelled = true));
        var dialog = Top<Component_NGUI_ModalConfirmPurchase>("Modal_ConfirmPurchase");
        Frames(2);
        UICamera.Tap(dialog.m_header.gameObject);
        Frames(1);
        Assert.NotNull(Top<Component_NGUI_ModalConfirmPurchase>("Modal_ConfirmPurchase"));
        UICamera.Tap(null);
        Frames(2);
        Assert.True(cancelled);
        Assert.Null(Top<Component_NGUI_ModalConfirmPurchase>("Modal_ConfirmPurchase"));
        Assert.Equal(10, Gems());
    }
}
