using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using UnityEngine;
using Xunit;

/// <summary>
/// Server offers from the EOS stand-in: requested by the game's moments, listed on the HUD and
/// bought in Modal_CRMOffer.
/// </summary>
public class CRMOfferTests : GameTest
{
    readonly EosServer eos = GameHost.Eos;

    public CRMOfferTests()
    {
        eos.RemoveExperiment();
    }

    public override void Dispose()
    {
        eos.RemoveExperiment();
        base.Dispose();
    }

    /// <summary>
    /// The offer's item list is serialized into a JSON string and stored as one field inside the
    /// offer object; the duration is in seconds, 3600 by default.
    /// </summary>
    static object Offer(string i_id, string i_type, int i_price, string i_currency, object[] i_items, bool i_oneTime = false, double i_seconds = 3600)
    {
        return new { id = i_id, offerType = i_type, bundleId = "crm_offer", name = "Offer " + i_id, description = "An offer", duration = i_seconds, price = i_price, savings = 0.25, items = Newtonsoft.Json.JsonConvert.SerializeObject(i_items), currency = i_currency, isOneTime = i_oneTime };
    }

    List<JObject> Requests()
    {
        // ToList takes a snapshot under the lock, so the queries run on a copy.
        lock (eos.Requests) return eos.Requests.ToList();
    }

    // Three eggs merge into a dragon: the camp's dragon power grows.
    static void MergeEggs()
    {
        // Three Egg_Wonder eggs at x 4, 5 and 6 on row 5; the first egg is given the other two as
        // match partners, so activating it merges all three.
        var eggs = Enumerable.Range(4, 3).Select(x => DrawnObject.Create(MatchObjectDefinition.Definitions["Egg_Wonder"], x, 5)).ToList();
        eggs[0].MatchPartners = eggs.Skip(1).ToList();
        Assert.True(eggs[0].TryActivateMatch());
    }

    static bool Shown(Component i_screen, string i_part = null)
    {
        // If i_part names no child, Transform.Find returns null and this line throws instead of
        // returning false.
        return (i_part == null ? i_screen.transform : i_screen.transform.Find(i_part)).gameObject.activeInHierarchy;
    }

    [Fact]
    public void DragonPowerAndLevelOffers_AreListedBoughtWithGemsOrClosed_AndExpireFromTheMenu()
    {
        // The dragon-power offer costs 40 gems and grants one Egg_Nature and 5 coins, which appear
        // later as 5 more Emblems.
        eos.SetVariant("md_dragon_power_offer", "dp", Offer("dp-1", "dragon_power_offer", 40, "gem",
            new object[] { new { ItemId = "Egg_Nature", Type = "IN_GAME_ITEM", Amount = 1 }, new { ItemId = "Magic_Coin_1_Root", Type = "COIN", Amount = 5 } }));
        // The level offer has a dollar price of 0, no items and is one-time, lasting only 30
        // seconds; its variant also carries a completed_level attribute of Level_1.
        eos.SetVariant("md_level_complete_offer", "lvl", Offer("lvl-1", "level_offer", 0, "dollar", new object[0], true, 30),
            new Dictionary<string, object> { { "request.custom.completed_level", "Level_1" } });
        GameHost.Boot();
        // Two frames let the boot finish before the offers service and the HUD are read.
        Frames(2);
        var offers = GGServices.GetCRMOfferService();
        var hud = InLevel_UIEventHandler.Instance;

        MergeEggs();
        Assert.True(EngineLoop.RunUntil(() => offers.GetOffers().Count == 1, 150));
        // The last request for this experiment carries the game's total dragon power, a non-payer
        // flag and the player's ID as zid.
        JObject request = Requests().Last(r => (string)r["assignments"][0]["experiment"] == "md_dragon_power_offer");
        Assert.Equal(DrawnObject.TotalDragonPower, (int)request["attributes"]["request.custom.dragon_power"]);
        Assert.False((bool)request["attributes"]["request.custom.is_payer_user"]);
        Assert.Equal(GGServices.GetUserService().GetUserID(), (string)request["zid"]);

        // The new offer shows at once; closed, it stays on the HUD's button, which opens the menu,
        // whose row opens the offer again.
        Modal_CRMOffer popup = hud.ModalCRMOffer;
        // A new offer opens its popup at once.
        Assert.True(Shown(popup));
        Press(popup, "closeButton");
        Assert.False(Shown(popup));
        Assert.True(hud.CRMOfferButton.gameObject.activeSelf);
        Press(hud.CRMOfferButton);
        var rows = hud.CRMOffer_Menu.GetComponentsInChildren<Component_NGUI_CRMShopMenuScrollItem>();
        Assert.Equal("Offer dp-1", Assert.Single(rows).m_productName.text);
        Assert.Equal("40", rows[0].m_cost.text);
        Press(hud.CRMOffer_Menu.transform, "CloseButton");
        Assert.False(hud.CRMOffer_Menu.activeSelf);
        Press(hud.CRMOfferButton);
        rows = hud.CRMOffer_Menu.GetComponentsInChildren<Component_NGUI_CRMShopMenuScrollItem>();
        Press(rows[0].m_button);
        Assert.True(Shown(popup));
        Assert.False(hud.CRMOffer_Menu.activeSelf);

        // Too few gems: refused, and the offer comes back when the dialog closes.
        Currencies.SetCurrencyAmount(CurrencyID.Premium, 39, false);
        Press(popup, "buyButton");
        Assert.Equal(39, Balance(CurrencyID.Premium));
        var dialog = Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>();
        Assert.Equal("Not Enough Gems", dialog.Header.text);
        // Closing the "Not Enough Gems" dialog brings the offer popup back.
        Press(dialog, "Button");
        Assert.True(Shown(popup));

        Currencies.SetCurrencyAmount(CurrencyID.Premium, 100, false);
        // These counts are taken before the purchase, so the grants can be checked as differences.
        int emblems = Balance(CurrencyID.Emblems), eggs = DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == "Egg_Nature");
        Press(popup, "buyButton");
        // 100 − 40 leaves 60 gems; the offer is used up, and the popup and HUD button go away.
        Assert.Equal(60, Balance(CurrencyID.Premium));
        Assert.Equal(emblems + 5, Balance(CurrencyID.Emblems));
        Assert.Equal(eggs + 1, DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == "Egg_Nature"));
        Assert.Empty(offers.GetOffers());
        Assert.False(Shown(popup));
        Assert.False(hud.CRMOfferButton.gameObject.activeSelf);
        // Another merge within 30 frames brings no new offer.
        MergeEggs();
        Frames(30);
        Assert.Empty(offers.GetOffers());

        // A won level asks with its ID; closing the one-time offer asks first, and its time runs out.
        GameHost.Execute("SetEnergy 50");
        PlayNextLevel();
        GameHost.Execute("Win");
        Assert.True(EngineLoop.RunUntil(() => offers.GetOffers().Count == 1, 150));
        // The one-time level offer does not open by itself; it waits on the HUD button.
        Assert.False(Shown(popup));
        Frames(1);
        // The remaining time shows whole seconds left of the 30, so a value from 20s to 39s
        // passes.
        Assert.Matches("^[23][0-9]s$", hud.CRMOfferButton.m_remainingTime.text);
        Press(hud.CRMOfferButton);
        Press(hud.CRMOffer_Menu.GetComponentInChildren<Component_NGUI_CRMShopMenuScrollItem>().m_button);
        Assert.Equal("One-time offer", popup.transform.Find("remainingTimeLabel").GetComponent<UILabel>().text);

        // Bought in the store, which answers unpaid: nothing is granted and the offer stays.
        Press(popup, "buyButton");
        Assert.Null(offers.GetPendingPurchaseOffer());
        Assert.Single(offers.GetOffers());
        Assert.False(Shown(popup));
        Press(hud.CRMOfferButton);
        Press(hud.CRMOffer_Menu.GetComponentInChildren<Component_NGUI_CRMShopMenuScrollItem>().m_button);
        // Closing a one-time offer first opens its "modal" confirmation; cancelling returns to the
        // offer.
        Press(popup, "closeButton");
        Assert.True(Shown(popup, "modal"));
        Press(popup.transform.Find("modal"), "oneTimeCancelButton");
        Assert.True(Shown(popup));
        Press(hud.CRMOfferButton);
        var row = hud.CRMOffer_Menu.GetComponentInChildren<Component_NGUI_CRMShopMenuScrollItem>();
        // Moving the timer delta 31 seconds takes the game past the 30-second duration; one frame
        // later the offer is dropped, the open row reads "Expired" and the popup closes.
        GGServices.GetTimerService().RemoteLocalTimeDelta = 31;
        Frames(1);
        Assert.Empty(offers.GetOffers());
        Assert.Equal("Expired", row.m_remainingTime.text);
        Assert.False(Shown(popup));
        // One more tick removes the row and closes the now-empty menu.
        EngineLoop.Tick(1);
        Assert.Empty(hud.CRMOffer_Menu.GetComponentsInChildren<Component_NGUI_CRMShopMenuScrollItem>());
        Assert.False(hud.CRMOffer_Menu.activeSelf);

        // Opened with no offers left, the menu stays closed.
        Component_NGUI_CRMOfferMenu.TriggerMenu();
        Assert.False(hud.CRMOffer_Menu.activeSelf);
    }

    [Fact]
    public void EosRequests_AreSignedForThePlayer_AndErrorAnswersReachTheErrorHandler()
    {
        GameHost.Boot();
        string zid = GGServices.GetUserService().GetUserID();
        GGServices.GetCRMOfferService().RequestOffer(WellezoCRMConstants.LoyaltyEvent, "4");
        Assert.True(EngineLoop.RunUntil(() => Requests().Any(r => (string)r["attributes"]["request.custom.day_count"] == "4"), 150));
        // No variant is set in this test, so the loyalty request returns no offer.
        Assert.Empty(GGServices.GetCRMOfferService().GetOffers());

        string authorization;
        // Authorizations line up with Requests by index, so the same index gives this request's
        // header.
        lock (eos.Requests) authorization = eos.Authorizations[eos.Requests.FindLastIndex(r => (string)r["attributes"]["request.custom.day_count"] == "4")];
        Assert.StartsWith("token ", authorization);
        // After "token " (6 characters) comes base64 text that splits on '|' into: a hash, "gram",
        // the zid, the app ID, then an expiry in milliseconds.
        string[] token = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(authorization.Substring(6))).Split('|');
        Assert.Equal(new[] { "gram", zid, "YOUR_EOS_APP_ID" }, token.Skip(1).Take(3));
        string signed = string.Join("|", token.Skip(1));
        // The hash is a lowercase hex HMAC-SHA256 of every field after the hash, joined with '|',
        // using the API key and secret joined by '|' as the HMAC key.
        var expected = WellezoEosService.ToHexString(WellezoEosService.ComputeHMACSHA256Hash(System.Text.Encoding.UTF8.GetBytes("YOUR_EOS_API_KEY|YOUR_EOS_API_SECRET"), System.Text.Encoding.UTF8.GetBytes(signed))).ToLower();
        Assert.Equal(expected, token[0]);
        long dayAhead = System.DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds();
        // The expiry is one day ahead of the time of the request; a window of one minute allows
        // for the time since the request was signed.
        Assert.InRange(long.Parse(token[4]), dayAhead - 60000, dayAhead);

        // The adapter is built directly, so its error callback can be watched without the offer
        // service in between.
        var adapter = new BrataRen.Framework.Services.CRMService.WellezoEOS.WellezoEOSAdapter("app", "1", 15f);
        var errors = new List<string>();
        System.Action ask = () => adapter.GetAssignments("req", zid, new BrataRen.Framework.Services.CRMService.WellezoEOS.Request.EOSGetAssignmetsRequest { Assignments = new List<Dictionary<string, object>>() },
            (id, response, raw) => errors.Add("success"), (id, error, raw) => errors.Add(id + " " + error.ErrorCode + " " + error.ErrorMessage));
        // Pointing the context url at an unknown path gives 404 NOT_FOUND.
        BrataRen.Framework.Context.ContextBuilder.Create().BeginContext("ctx/eos").PutData("url", eos.Url + "/wrong", true);
        ask();
        Assert.True(EngineLoop.RunUntil(() => errors.Count == 1, 150));
        var stopped = new EosServer();
        // A request to this server's URL fails with 10000 UNKNOWN.
        BrataRen.Framework.Context.ContextBuilder.Create().BeginContext("ctx/eos").PutData("url", stopped.Url + "/", true);
        ask();
        Assert.True(EngineLoop.RunUntil(() => errors.Count == 2, 150));
        // A server that answers success with a body that is not JSON.
        using var notJson = new System.Net.HttpListener();
        notJson.Prefixes.Add(stopped.Url + "/");
        notJson.Start();
        // GetContext is called once, so the listener answers exactly one request with HTML and a
        // success status, which the adapter reports as 10000 INVALID_JSON.
        System.Threading.Tasks.Task.Run(() =>
        {
            var context = notJson.GetContext();
            context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("<html>ok</html>"));
            context.Response.Close();
        });
        ask();
        Assert.True(EngineLoop.RunUntil(() => errors.Count == 3, 150));
        Assert.Equal(new[] { "req 404 NOT_FOUND", "req 10000 UNKNOWN", "req 10000 INVALID_JSON" }, errors);
    }

    // Boots as a new start of the program on this save.
    static void Start()
    {
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
    }

    static void SetLastLogin(System.DateTime i_utc)
    {
        // The last login is stored as a UTC file time under crm_lastlogindate.
        GGServices.GetDB().SetLong("crm_lastlogindate", i_utc.ToFileTimeUtc(), true);
    }

    int LoyaltyRequests(string i_dayCount)
    {
        string zid = GGServices.GetUserService().GetUserID();
        // Counts loyalty-offer requests from this player that carry the given day_count.
        return Requests().Count(r => (string)r["zid"] == zid && (string)r["assignments"][0]["experiment"] == "md_loyalty_offer" && (string)r["attributes"]["request.custom.day_count"] == i_dayCount);
    }

    [Fact]
    public void LoginCounter_CountsAStartOnTheNextDay_AndAsksTheLoyaltyOffer_ButNotOnTheSameDay()
    {
        GameHost.Boot();
        System.DateTime today = System.DateTime.UtcNow.Date;
        // The first boot records the last login and leaves the login count at 0.
        Assert.True(EngineLoop.RunUntil(() => GGServices.GetDB().HasKey("crm_lastlogindate"), 150));
        Assert.Equal(0, GGServices.GetDB().GetInt("crm_logincount"));

        // 23:59 yesterday is on a different calendar day from today, so the start raises the count
        // from 2 to 3 and asks for the loyalty offer with day 3.
        SetLastLogin(today.AddDays(-1).AddHours(23).AddMinutes(59));
        GGServices.GetDB().SetInt("crm_logincount", 2, true);
        Start();
        Assert.True(EngineLoop.RunUntil(() => LoyaltyRequests("3") == 1, 150));
        Assert.Equal(3, GGServices.GetDB().GetInt("crm_logincount"));

        // One minute past midnight today is the same day, so the next start leaves the count at 3
        // and sends no loyalty request.
        SetLastLogin(today.AddMinutes(1));
        Start();
        Frames(30);
        Assert.Equal(3, GGServices.GetDB().GetInt("crm_logincount"));
        Assert.Equal(1, LoyaltyRequests("3"));
        Assert.Equal(0, LoyaltyRequests("4"));
    }

    [Fact]
    public void LoginCounter_AfterDaysAway_AsksTheWelcomeBackOfferAndStartsTheCountAgain()
    {
        var lines = new List<string>();
        Debug.Logged += lines.Add;
        GameHost.Boot();
        // Noon three days ago: the start logs a welcome-back count of 3, resets the count to 0 and
        // sends no loyalty request for day 0 or day 1.
        SetLastLogin(System.DateTime.UtcNow.Date.AddDays(-3).AddHours(12));
        GGServices.GetDB().SetInt("crm_logincount", 5, true);
        Start();
        Assert.True(EngineLoop.RunUntil(() => GGServices.GetDB().GetInt("crm_logincount", -1) == 0, 150));
        Debug.Logged -= lines.Add;
        Assert.Contains(lines, l => l.Contains("Welcome back Login Counter: 3"));
        Assert.Equal(0, LoyaltyRequests("0") + LoyaltyRequests("1"));
    }
}
