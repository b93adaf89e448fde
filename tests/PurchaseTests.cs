/*
 * PurchaseTest gives the purchase tests two shared readers: the gem balance and the top active
 * popup of a given name. PurchaseTests drives real-money purchases through the HUD's store
 * buttons. UnityPurchasing.TestCompletesPurchases decides whether a store purchase completes at
 * all. The verification policy written to the settings context decides what happens when
 * verification fails: 1 refuses it, 2 grants it but flags it, and the grant tests use 0. The last
 * test covers the parental gate that turns no-purchase mode on and off, and the lock it puts on
 * every purchase button.
 */
using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// What the purchase tests read: the gem balance and the popups on top.
/// </summary>
public abstract class PurchaseTest : GameTest
{
    /// <summary>The balance; a charge of nothing reads it.</summary>
    protected static int Gems()
    {
        return Currencies.Charge(CurrencyID.Premium, 0);
    }

    /// <summary>The popup of that name on top of the others.</summary>
    protected static T Top<T>(string name) where T : Component
    {
        // Returns null when no active object of that name exists; tests assert that null to show a
        // popup has closed.
        return Object.FindObjectsOfType<T>().LastOrDefault(c => c.name == name && c.gameObject.activeInHierarchy);
    }

    protected static string TopDialog()
    {
        // Gives the header of the open one-button dialog, or null when none is open, so tests can
        // compare it directly with messages like "Not Enough Gems".
        var dialog = Top<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain");
        return dialog == null ? null : dialog.Header.text;
    }

}

/// <summary>
/// The store, the HUD's purchase buttons and the no-purchase mode, through the HUD and screens that
/// GameHost.Boot puts up.
/// </summary>
public class PurchaseTests : PurchaseTest
{
    /// <summary>
    /// Opens the store through the premium button's m_button child and presses the one item whose
    /// pack has this UnityID; Single fails the test if no item or several match.
    /// </summary>
    static void BuyInStore(string pack)
    {
        Press(InLevel_UIEventHandler.Instance.PremiumPurchaseButton, "m_button");
        var menu = Top<Component_NGUI_PremiumCurrencyMenu>(Component_NGUI_PremiumCurrencyMenu.PopupName);
        Press(menu.GetComponentsInChildren<Component_NGUI_PremiumCurrencyMenuItem>().Single(i => i.Pack.UnityID == pack));
    }

    static void SetPolicy(int policy)
    {
        // Writes the verification policy into the settings context with the same PutData form the
        // egg bank test uses for its variant.
        Context.GetInstance().PutData("mdsettingsctx", "sttg/iapvpolicy", policy, true);
    }

    [Fact]
    public void Store_RefusesUnpaid_GrantsWithTheTestSwitch_AndRestoresNothing()
    {
        GameHost.Boot();
        Frames(2);
        Assert.Equal(BillingStateID.Ready, Billing.State);
        // The store's product IDs must match the pack definitions' IDs, in the same order.
        Assert.Equal(PremiumCurrencyPackDefinition.Definitions.Select(d => d.UnityID), Billing.RemoteStoreProducts.all.Select(p => p.definition.id));

        // Without the test switch the store never completes the purchase: "Purchase Incomplete"
        // and still 0 gems.
        BuyInStore("small");
        Assert.Equal("Purchase Incomplete", TopDialog());
        Assert.Equal(0, Gems());

        // With the switch and policy 0 the small pack grants 60. The purchase count rises to 1
        // both in memory and in the saved metrics.
        UnityPurchasing.TestCompletesPurchases = true;
        SetPolicy(0);
        BuyInStore("small");
        Assert.Equal(60, Gems());
        Assert.Equal(I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Title, TopDialog());
        Assert.Equal(1, InnerMetrics.NumPurchasesMade);
        Assert.Equal(1, GGSaveLoad.LoadMetrics().NumPurchasesMade);

        // Restore is only attempted on iPhone, so the platform is faked for the call and put back
        // straight afterwards. The callback must report false, and the balance must not change.
        var platform = Application.platform;
        Application.platform = RuntimePlatform.IPhonePlayer;
        bool? restored = null;
        Billing.Instance.RestorePurchases(result => restored = result);
        Application.platform = platform;
        Assert.False(restored);
        Assert.Equal(60, Gems());
    }

    [Fact]
    public void VerificationPolicy_SyncRefusesWhatFailsVerification_AsyncGrantsAndFlagsIt()
    {
        GameHost.Boot();
        Frames(2);
        UnityPurchasing.TestCompletesPurchases = true;

        // Policy 1 refuses the tiny pack outright, sets the failed-verification flag and shows
        // "Item Unavailable".
        SetPolicy(1);
        BuyInStore("tiny");
        Assert.Equal(0, Gems());
        Assert.True(InnerMetrics.HasEverFailedIapVerification);
        Assert.Equal("Item Unavailable", TopDialog());

        // The flag is cleared first so that policy 2 is shown to set it again. Policy 2 grants the
        // 10 gems but records no verified dollars.
        InnerMetrics.HasEverFailedIapVerification = false;
        SetPolicy(2);
        BuyInStore("tiny");
        Assert.Equal(10, Gems());
        Assert.True(InnerMetrics.HasEverFailedIapVerification);
        Assert.Equal(0, InnerMetrics.DollarsSpentVerified);
    }

    [Fact]
    public void HudButtons_OpenTheStore_RefillEnergy_AndCollectTheDailyPassGems()
    {
        GameHost.Boot();
        Frames(2);
        var hud = InLevel_UIEventHandler.Instance;
        Assert.False(hud.PremiumPurchaseButton.m_purchaseLockIcon.activeSelf);
        Assert.False(hud.DailyPassHudButton.activeSelf);

        Press(hud.ShopButton);
        var menu = Top<Component_NGUI_PremiumCurrencyMenu>(Component_NGUI_PremiumCurrencyMenu.PopupName);
        Assert.Equal(new[] { "10", "60", "130", "280" }, menu.GetComponentsInChildren<Component_NGUI_PremiumCurrencyMenuItem>().Select(i => i.m_gemsLabel.text));
        Press(menu, "CloseButton");
        Assert.Null(Top<Component_NGUI_PremiumCurrencyMenu>(Component_NGUI_PremiumCurrencyMenu.PopupName));

        // 15 − 10 = 5 for the energy refill, which brings energy to 100 once the two-button dialog
        // is confirmed.
        Currencies.SetCurrencyAmount(CurrencyID.Premium, 15, false);
        Press(hud.PremiumPurchaseButton, "RefillEnergyButton");
        Press(Top<Component_NGUI_ModalDialog2Button>("Modal_Dialog2Button"), "ConfirmButton");
        Assert.Equal(5, Gems());
        Assert.Equal(100, Currencies.Charge(CurrencyID.Energy, 0));

        UnityPurchasing.TestCompletesPurchases = true;
        SetPolicy(0);
        // After the daily pass is bought, the first press collects 20 gems (5 → 25) and shows the
        // dialog. A second press the same day adds nothing, and 29 days remain.
        GameHost.Execute("TestPurchase daily_pass");
        Assert.True(hud.DailyPassHudButton.activeSelf);
        Press(hud.DailyPassHudButton.GetComponent<Component_NGUI_DailyPassHudButton>());
        Assert.Equal(25, Gems());
        Assert.Equal("Daily gems", TopDialog());
        Press(hud.DailyPassHudButton.GetComponent<Component_NGUI_DailyPassHudButton>());
        Assert.Equal(25, Gems());
        Assert.Equal(29, DailyPass.DaysLeft);
    }

    /// <summary>The gate's code, read back from the words it shows.</summary>
    static string Code(Modal_NoPurchaseModeToggle gate)
    {
        var words = "zero one two three four five six seven eight nine".Split(' ').ToList();
        // Each word's position in the list is its digit, concatenated, so "four two" becomes "42";
        // a word not in the list would contribute "-1".
        return string.Concat(gate.m_codeLabel.text.Split(' ').Select(w => words.IndexOf(w)));
    }

    /// <summary>
    /// Opens the entry modal, checks that it shows the expected current setting and toggle text,
    /// and presses the toggle. The entry must close, and the gate modal it leads to is returned.
    /// </summary>
    static Modal_NoPurchaseModeToggle OpenGate(string setting, string toggle)
    {
        Press(InLevel_UIEventHandler.Instance, "NoPurchaseModeButton");
        var entry = Top<Modal_NoPurchaseModeEntry>("ModalChildModeEntry");
        Assert.Equal("No-purchase mode is - " + setting + " -", entry.m_currentSettingLabel.text);
        Assert.Equal(toggle, entry.m_toggleButtonText.text);
        Press(entry, "ToggleButton");
        Frames(1);
        Assert.Null(Top<Modal_NoPurchaseModeEntry>("ModalChildModeEntry"));
        return Top<Modal_NoPurchaseModeToggle>("ModalChildModeToggle");
    }

    [Fact]
    public void NoPurchaseMode_ParentalGateTurnsItOnAndOff_AndPurchasesAreRefusedWhileOn()
    {
        GameHost.Boot();
        Frames(2);
        var hud = InLevel_UIEventHandler.Instance;
        var gate = OpenGate("Off", "Enable");
        // An empty entry is refused and the gate offers another number, which is why the code is
        // read from the label only after this miss.
        Press(gate, "EnterButton");
        Assert.False(Game.NoPurchaseModeOn);
        Assert.Equal("That number is not right. Try this one:", gate.m_bodyLabel.text);

        // The digits are entered space-separated here and unspaced when turning the mode off, so
        // the gate accepts both forms.
        gate.m_input.value = string.Join(" ", Code(gate).ToCharArray());
        Press(gate, "EnterButton");
        Assert.True(Game.NoPurchaseModeOn);
        Assert.Equal("No-purchase mode on", TopDialog());
        Assert.True(hud.PremiumPurchaseButton.m_purchaseLockIcon.activeSelf);

        // Each pass first closes the dialog still on top ("No-purchase mode on" the first time),
        // then presses a purchase entry point. It expects "Purchases Off" and no store menu.
        foreach (var button in new Component[] { hud.PremiumPurchaseButton.transform.Find("m_button"), hud.ShopButton.transform })
        {
            Press(Top<Component_NGUI_ModalDialog1ButtonPlain>("Modal_Dialog1ButtonPlain"), "Button");
            Press(button);
            Assert.Equal("Purchases Off", TopDialog());
            Assert.Null(Top<Component_NGUI_PremiumCurrencyMenu>(Component_NGUI_PremiumCurrencyMenu.PopupName));
        }

        // The mode is kept across a restart, and turning it off also removes the lock icon from
        // the purchase button.
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Frames(2);
        Assert.True(Game.NoPurchaseModeOn);
        gate = OpenGate("On", "Disable");
        gate.m_input.value = Code(gate);
        Press(gate, "EnterButton");
        Assert.False(Game.NoPurchaseModeOn);
        Assert.False(InLevel_UIEventHandler.Instance.PremiumPurchaseButton.m_purchaseLockIcon.activeSelf);
    }
}
