using System;
using System.Linq;
using System.Threading.Tasks;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends.UI;
using BrataRen.MergeDragons.UI;
using HubButton = BrataRen.MergeDragons.BrataRen.Friends.UI.Component_NGUI_FriendHubButton;
using Nakama;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Another player on the Nakama stand-in, playing through the Nakama client as the game does.
/// </summary>
public class OtherPlayer
{
    readonly IClient client = new Client("http", "127.0.0.1", GameHost.Nakama.Port, GameHost.Nakama.ServerKey);
    readonly ISession session;
    public readonly string Id, Tag, Name;

    /// <summary>A new player with a camp profile; the name gets a suffix of its own.</summary>
    public OtherPlayer(string name)
    {
        Name = name + " " + Guid.NewGuid().ToString("N").Substring(0, 4);
        session = Run(() => client.AuthenticateDeviceAsync(Guid.NewGuid().ToString("N")));
        Id = session.UserId;
        Tag = (string)Rpc("create_profile", new { display_name = Name, avatar_url = "Profile_picture_2" })["payload"]["tag"];
    }

    public JObject Rpc(string id, object payload)
    {
        return JObject.Parse(Run(() => client.RpcAsync(session, id, JsonConvert.SerializeObject(payload))).Payload);
    }

    public void AddFriend(string userId) { Run(async () => { await client.AddFriendsAsync(session, new[] { userId }); return 0; }); }

    public IApiNotification[] Notifications() { return Run(() => client.ListNotificationsAsync(session, 100)).Notifications.ToArray(); }

    static T Run<T>(Func<Task<T>> call) { return Task.Run(call).GetAwaiter().GetResult(); }
}

public abstract class FriendTest : GameTest
{
    protected static ISocialModuleFriendService Friends { get { return GGServices.GetFriendService(); } }
    protected static string MyId { get { return Friends.GetMyUserModel().Id; } }

    /// <summary>Starts the game as the host does and waits for the friends sign-in.</summary>
    protected static void SignIn()
    {
        GameHost.Boot();
        Assert.True(EngineLoop.RunUntil(() => Friends.IsAuthenticated(), 300));
    }

    protected static void SetProfile(string name)
    {
        bool done = false;
        Friends.SetProfileInfo(name, "Profile_picture_3", () => done = true, () => { });
        Assert.True(EngineLoop.RunUntil(() => done, 300));
    }

    /// <summary>The other player asks, and the player's service adds them back: friends on both sides.</summary>
    protected static void BefriendOnServer(OtherPlayer other)
    {
        other.AddFriend(MyId);
        bool done = false;
        Friends.InviteFriend(new GGUserModel { Id = other.Id }, "test", r => done = true, () => { });
        Assert.True(EngineLoop.RunUntil(() => done, 300));
    }

    /// <summary>Taps the HUD's friends button once it shows, and returns the hub it opens.</summary>
    protected static Component_NGUI_FriendHub OpenHub()
    {
        var button = GameObject.Find("HUD").GetComponent<HubButton>();
        Assert.True(EngineLoop.RunUntil(() => button.FriendHubButton.activeSelf && !button.FriendHubDisabledIcon.activeSelf, 300));
        Press(button.FriendHubButton.transform);
        return GameObject.Find("FriendHub").GetComponent<Component_NGUI_FriendHub>();
    }

    protected static Component_NGUI_FriendScrollItem[] Rows(Transform list)
    {
        return list.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(true).Where(r => r.gameObject != null).ToArray();
    }

    protected static Component_NGUI_FriendScrollItem Row(Transform list, string name)
    {
        Component_NGUI_FriendScrollItem row = null;
        Assert.True(EngineLoop.RunUntil(() => (row = Rows(list).FirstOrDefault(r => r.PlayerName.text == name)) != null, 300));
        return row;
    }

    protected static JObject Metadata(string userId) { return GameHost.Nakama.Find(userId).Metadata; }
}

public class FriendTests : FriendTest
{
    [Fact]
    public void SignIn_ByDevice_SavesTheTokenAndSetsThePlayersId_ARestartRestoresTheSession()
    {
        int deviceSignIns = 0;
        Debug.Logged += line => { if (line.Contains("Device authentication")) deviceSignIns++; };
        SignIn();
        var account = GameHost.Nakama.FindByDevice(SystemInfo.deviceUniqueIdentifier);
        Assert.Equal(account.Id, MyId);
        Assert.Equal(GGServices.GetUserService().GetUserID(), (string)account.Metadata["servogram_id"]);
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("__nakama_session_token")));

        EngineLoop.Quit();
        Restart();
        SignIn();
        Assert.Equal(account.Id, MyId);
        Assert.Equal(1, deviceSignIns);
    }

    [Fact]
    public void EditCampProfile_RefusesEmptyAndProfaneNames_SetsAGoodOne_AndSendsTheStats()
    {
        SignIn();
        PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp"));
        var screen = GameObject.Find("ModalEditCamp").GetComponent<Component_NGUI_EditCampProfile>();
        Assert.False(screen.CloseButton.activeSelf);
        foreach (string refused in new[] { "   ", "d.a_mn", "www.camp.com" })
        {
            screen.CampNameInput.value = refused;
            Press(screen, "saveButton");
            var dialog = GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>();
            Assert.Equal("That name can't be used. Please choose another.", dialog.Body.text);
            Press(dialog.Button);
            Frames(1);
        }
        Assert.False(Friends.HasCampProfileBeenSet());

        Press(screen.ProfilePics[4]);
        screen.CampNameInput.value = " Rex Camp ";
        Press(screen, "saveButton");
        Assert.True(EngineLoop.RunUntil(() => Friends.HasCampProfileBeenSet(), 300));
        var account = GameHost.Nakama.Find(MyId);
        Assert.Equal(new[] { "Rex Camp", "Profile_picture_5" }, new[] { account.DisplayName, account.AvatarUrl });
        Assert.Equal((string)account.Metadata["tag"], Friends.GetMyUserModel().Tag);
        Assert.True(EngineLoop.RunUntil(() => (int?)Metadata(MyId)["dragon_power"] == DrawnObject.GetCampDragonPower(), 300));

        SetProfile("Rex Keep");
        Assert.Equal("Rex Keep", GameHost.Nakama.Find(MyId).DisplayName);
        Assert.Equal((string)account.Metadata["tag"], Friends.GetMyUserModel().Tag);
    }
}

public class FriendHubTests : FriendTest
{
    [Fact]
    public void Hub_ListsFriendsRequestsAndSuggestions_FindsByTag_AddsAndAnswersRequests()
    {
        SignIn();
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        var ann = new OtherPlayer("Ann");
        var zed = new OtherPlayer("Zed");
        rex.AddFriend(MyId);
        ann.AddFriend(MyId);

        var hub = OpenHub();
        Assert.Equal(Friends.GetMyUserModel().Tag, hub.TagLabel.text);
        Assert.True(Row(hub.FriendList, "Me Camp").IsOwnProfile);
        var request = Row(hub.InboxList, rex.Name);
        Row(hub.InboxList, ann.Name);
        Assert.Equal("2", hub.RequestCountPip.FriendMessagePipValueLabel.text);
        Assert.True(hub.RequestCountPip.FriendMessagePipContainer.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => Rows(hub.SuggestionList).Length > 0, 300));
        Assert.DoesNotContain(Rows(hub.SuggestionList), r => r.PlayerName.text == rex.Name);

        hub.TagInput.value = zed.Tag;
        Press(hub.FindButton);
        var found = Row(hub.SuggestionList, zed.Name);
        Press(found.AddButton.transform);
        Assert.True(found.FriendAddedGraphic.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => zed.Notifications().Any(n => n.Code == -2 && n.SenderId == MyId), 300));

        Press(request, "InboxFriendContainer/acceptButton");
        Row(hub.FriendList, rex.Name);
        Assert.Equal(0, GameHost.Nakama.Find(MyId).Edges[rex.Id]);
        Assert.True(EngineLoop.RunUntil(() => rex.Notifications().Any(n => n.Code == -3), 300));

        Press(Row(hub.InboxList, ann.Name), "InboxFriendContainer/blockButton");
        Assert.True(EngineLoop.RunUntil(() => GameHost.Nakama.Find(MyId).Edges.TryGetValue(ann.Id, out var state) && state == 3, 300));
        Assert.True(EngineLoop.RunUntil(() => Rows(hub.InboxList).Length == 0 && hub.RequestCountPip.FriendMessagePipValueLabel.text == "0", 300));
    }
}

public class FriendGiftTests : FriendTest
{
    [Fact]
    public void Gifts_TheFriendsGiftIsCollectedIntoTheCamp_AndAGiftSentReachesTheFriend()
    {
        SignIn();
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        BefriendOnServer(rex);
        Assert.Equal(0, (int)rex.Rpc("send_gift", new { user_id = MyId, gift_id = "Dragon_Friend_0" })["status_code"]);

        var hub = OpenHub();
        var gift = Row(hub.InboxList, rex.Name);
        int before = DrawnObject.GuidMap.Count;
        Press(gift, "InboxGiftContainer/collectButton");
        Assert.True(EngineLoop.RunUntil(() => DrawnObject.GuidMap.Count == before + 1, 300));
        var orb = DrawnObject.GuidMap.Values.Last();
        Assert.Equal(new[] { "Dragon_Friend_0", "Gifts from friends" }, new[] { orb.Definition.PrefabName, orb.GetComponent<Component_ObjectLabel>().Text });
        Assert.DoesNotContain(GameHost.Nakama.Find(MyId).Notifications, n => (int)n["code"] == 10);

        var friend = Row(hub.FriendList, rex.Name);
        Press(friend.GiftingButton);
        Assert.True(EngineLoop.RunUntil(() => friend.GiftSentContainer.activeSelf, 300));
        Assert.Equal("4", hub.GiftsLeftLabel.text);
        Assert.Contains(rex.Notifications(), n => n.Code == 10 && n.SenderId == MyId);
        Assert.Equal(new[] { rex.Id }, GameHost.Nakama.Find(MyId).GiftRecipients);
    }
}

public class FriendBlockTests : FriendTest
{
    [Fact]
    public void BlockDialogs_BlockAndUnblockAFriend_OnTheServer()
    {
        SignIn();
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        BefriendOnServer(rex);

        var hub = OpenHub();
        Press(hub.EditButton);
        Press(Row(hub.FriendList, rex.Name), "ShowHideFriendContainer/BlockButtonSprite");
        var dialog = GameObject.Find("Modal_BlockUnBlock").GetComponent<Component_NGUI_ModalBlockUnBlock>();
        Assert.Equal(new[] { "Block this player?", rex.Name }, new[] { dialog.question.text, dialog.profileNameLabel.text });
        Press(dialog, "actionButton");
        Assert.True(EngineLoop.RunUntil(() => GameHost.Nakama.Find(MyId).Edges[rex.Id] == 3, 300));
        Assert.Null(GameObject.Find("Modal_BlockUnBlock"));

        Frames(2);
        var row = Row(hub.FriendList, rex.Name);
        Assert.True(EngineLoop.RunUntil(() => row.BlockLabel.text == "Unblock", 300));
        Press(row, "ShowHideFriendContainer/BlockButtonSprite");
        dialog = GameObject.Find("Modal_BlockUnBlock").GetComponent<Component_NGUI_ModalBlockUnBlock>();
        Assert.Equal("Unblock this player?", dialog.question.text);
        Press(dialog, "actionButton");
        Assert.True(EngineLoop.RunUntil(() => !GameHost.Nakama.Find(MyId).Edges.ContainsKey(rex.Id), 300));

        bool blocked = false;
        var hud = InLevel_UIEventHandler.Instance;
        hud.ShowBlockUnblockUser(Friends.GetMyUserModel(), true, () => blocked = true);
        Press(hud.BlockUnBlockPanel, "actionButton");
        Assert.True(blocked);
        Assert.False(hud.BlockUnBlockPanel.gameObject.activeSelf);
    }
}
