using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using Stubs.Servers;
using UnityEngine;
using Xunit;

/// <summary>
/// Promo codes, gifts and segments, against the host's CRM server stand-in.
/// </summary>
public class CRMTests : GameTest
{
    readonly CRMServer server = GameHost.CRM;
    readonly string userId;

    public CRMTests()
    {
        Boot();
        userId = GGServices.GetUserService().GetUserID();
        // The gift-redeem request for this user is one of the calls made at start-up.
        Assert.True(EngineLoop.RunUntil(() => Requests().Contains("/gift/redeem " + userId), 150));
    }

    List<string> Requests()
    {
        lock (server.Requests) return server.Requests.ToList();
    }

    // A new start of the game on the same save, as the host makes it.
    static void Boot()
    {
        // The game quits before the restart, so the next boot runs like a new start of the
        // program.
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Frames(1);
    }

    // Opens the redeem popup from the HUD, types the code and taps OK; returns the status text.
    static string Redeem(string i_code)
    {
        var hud = InLevel_UIEventHandler.Instance;
        hud.CRMCodeRedeemButton.OnClick();
        Modal_CRMCodeRedeemPopup popup = hud.CRMCodeRedeemPopup;
        // The popup opens with its status label hidden; after OK, the test waits until the label
        // shows before closing the popup.
        Assert.True(popup.m_transitioner.gameObject.activeInHierarchy);
        Assert.False(popup.StatusLabel.gameObject.activeSelf);
        popup.CodeInputField.value = i_code;
        popup.OKButton.OnClick();
        Assert.True(EngineLoop.RunUntil(() => popup.StatusLabel.gameObject.activeSelf, 150));
        popup.CloseButton.OnClick();
        Assert.False(popup.m_transitioner.gameObject.activeInHierarchy);
        // The status text is read after closing, since the label keeps it.
        return popup.StatusLabel.text;
    }

    [Fact]
    public void PromoCodes_CreditByTheirProduct_AndAReturnCodeTakesBack_EachOncePerPlayer()
    {
        // AddCode returns the code, and its product decides the effect: gem gives Premium, stone
        // gives Stone and stone_return takes stones back.
        string gems = server.AddCode("merge_dragons_gem", 50);
        string stones = server.AddCode("merge_dragons_stone", 8);
        string stonesBack = server.AddCode("merge_dragons_stone_return", 3);
        int gemsBefore = Balance(CurrencyID.Premium);

        var lines = new List<string>();
        Debug.Logged += lines.Add;
        Assert.Equal("Success!", Redeem(gems));
        Debug.Logged -= lines.Add;
        // The grant is also logged as an econ_earn event with the source crm_code.
        Assert.Contains(lines, l => l.Contains("event econ_earn {source=crm_code, currency=Premium, amount=50,"));
        Assert.Equal(gemsBefore + 50, Balance(CurrencyID.Premium));
        // A second use of the same code fails, and the balance does not change.
        Assert.Equal("Something went wrong", Redeem(gems));
        Assert.Equal(gemsBefore + 50, Balance(CurrencyID.Premium));

        int stonesBefore = Balance(CurrencyID.Stone);
        Assert.Equal("Success!", Redeem(stones));
        Assert.Equal("Success!", Redeem(stonesBack));
        // +8 − 3 = a net gain of 5 stones.
        Assert.Equal(stonesBefore + 5, Balance(CurrencyID.Stone));
    }

    [Fact]
    public void PromoCodes_OfWrongFormOrUnknown_OrAReturnThePlayerCantAfford_Fail()
    {
        // A return code for 1,000,000 gems, more than the player holds.
        string takeBack = server.AddCode("merge_dragons_gem_return", 1000000);
        int gems = Balance(CurrencyID.Premium);

        var popup = InLevel_UIEventHandler.Instance.CRMCodeRedeemPopup;
        // Codes of 6 or 9 characters, or with a hyphen, fail in the popup itself: the status shows
        // an error and OK is hidden.
        foreach (string code in new[] { "ABC123", "ABCD12345", "ABCD-123" })
        {
            InLevel_UIEventHandler.Instance.CRMCodeRedeemButton.OnClick();
            popup.CodeInputField.value = code;
            popup.OKButton.OnClick();
            Assert.Equal("Something went wrong", popup.StatusLabel.text);
            Assert.False(popup.OKButton.gameObject.activeSelf);
        }
        // None of these malformed codes reaches the server as a redeem request.
        Assert.DoesNotContain("/code/redeem " + userId, Requests());

        // ZZZZ0000 has the right form but is unknown to the server.
        Assert.Equal("Something went wrong", Redeem("ZZZZ0000"));
        Assert.Equal("Something went wrong", Redeem(takeBack));
        Assert.Equal(gems, Balance(CurrencyID.Premium));
    }

    [Fact]
    public void WaitingGifts_AreRedeemedAtStartAndShown_Once()
    {
        server.AddGift(userId, "merge_dragons_gem", 25);
        server.AddGift(userId, "merge_dragons_coin", 7);
        // A gift for an unknown product grants nothing and shows no dialog.
        server.AddGift(userId, "merge_dragons_unknown", 3);
        int gems = Balance(CurrencyID.Premium), emblems = Balance(CurrencyID.Emblems);

        Boot();
        // At the next start, the two known gifts are granted and each shows its own dialog; the
        // texts are sorted to give a fixed order. Every gift, the unknown one included, ends up
        // REDEEMED on the server.
        Assert.True(EngineLoop.RunUntil(() => Balance(CurrencyID.Emblems) == emblems + 7, 150));
        Assert.Equal(gems + 25, Balance(CurrencyID.Premium));
        Assert.Equal(new[] { "You received 0 gems, 7 emblems and 0 stones.", "You received 25 gems, 0 emblems and 0 stones." },
            Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>().Select(d => d.Body.text).OrderBy(t => t));
        Assert.All(server.GetGifts(userId), g => Assert.Equal("REDEEMED", g.Status));

        // A further start grants nothing again and shows no dialogs.
        Boot();
        Frames(30);
        Assert.Equal(gems + 25, Balance(CurrencyID.Premium));
        Assert.Empty(Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>());
    }

    [Fact]
    public void Segments_AreFetchedAtStart_AndAViperSeesTheHypePopupUpToItsSavedCount()
    {
        // The player is given two segments, one of them VIPER_USER, and the saved limit for the
        // hype popup is 2.
        server.SetSegments(userId, "VIPER_USER", "PAYER");
        GGServices.GetDB().SetInt("hypePopupMaxShowCount", 2, true);

        // Over three starts the hype popup shows on the first two only; on the first, confirm
        // closes it, and the shown count ends at 2.
        for (int start = 1; start <= 3; start++)
        {
            Boot();
            var segmentation = ServiceLocator.Instance.GetService<ICRMUserSegmentationService>();
            Assert.True(EngineLoop.RunUntil(() => segmentation.GetUserSegments().Count == 2, 150));
            Transform hype = InLevel_UIEventHandler.Instance.ModalHype.transform;
            Frames(2);
            Assert.Equal(start <= 2, hype.Find("transition").gameObject.activeSelf);
            if (start == 1)
            {
                hype.Find("confirmLabel").GetComponent<UIButton>().OnClick();
                Assert.False(hype.Find("transition").gameObject.activeSelf);
            }
        }
        Assert.Equal(2, GGServices.GetDB().GetInt("hypePopupShown"));
    }
}
