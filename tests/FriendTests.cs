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
    public readonly string Id, Tag;

    public OtherPlayer(string name)
    {
        session = Run(() => client.AuthenticateDeviceAsync(Guid.NewGuid().ToString("N")));
        Id = session.UserId;
        Tag = (string)Rpc("create_profile", new { display_name = name, avatar_url = "Profile_picture_2" })["payload"]["tag"];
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
        Tap(button.FriendHubButton);
        return GameObject.Find("FriendHub").GetComponent<Component_NGUI_FriendHub>();
    }

    protected static void Tap(GameObject clickable) { clickable.GetComponent<UIButton>().OnClick(); }

    protected static void Tap(Component row, string path) { Tap(row.transform.Find(path).gameObject); }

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
            Tap(screen, "saveButton");
            var dialog = GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>();
            Assert.Equal("That name can't be used. Please choose another.", dialog.Body.text);
            Tap(dialog.Button.gameObject);
            Frames(1);
        }
        Assert.False(Friends.HasCampProfileBeenSet());

        Tap(screen.ProfilePics[4].gameObject);
        screen.CampNameInput.value = " Rex Camp ";
        Tap(screen, "saveButton");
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
