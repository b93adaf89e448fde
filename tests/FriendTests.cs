/*
 * Tests the Nakama-based friends feature end to end. The game signs in against the Nakama server
 * that GameHost runs, while OtherPlayer objects act as further accounts through the Nakama client
 * and the server's RPCs. FriendTest holds the shared steps: signing in, setting the camp profile,
 * befriending on both sides, opening the friend hub and finding its rows. Each test class then
 * covers one area: sign-in and profile, the hub, gifts, blocking, camp visits and cloud upload,
 * invites and Facebook, and the service's rules. Replies arrive over later frames, so most checks
 * wait through EngineLoop.RunUntil and read server state back through GameHost.Nakama.Find.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// Each OtherPlayer has its own client, pointed at the port and server key of GameHost.Nakama
    /// on 127.0.0.1.
    /// </summary>
    readonly IClient client = new Client("http", "127.0.0.1", GameHost.Nakama.Port, GameHost.Nakama.ServerKey);
    readonly ISession session;
    public readonly string Id, Tag, Name;

    /// <summary>A new player with a camp profile; the name gets a suffix of its own.</summary>
    public OtherPlayer(string name)
    {
        // Four characters of a fresh GUID make the name one that rows can be found by without
        // other accounts sharing it, for example "Rex 3fa8".
        Name = name + " " + Guid.NewGuid().ToString("N").Substring(0, 4);
        GameHost.Nakama.Start();
        // Authenticating with a new random device id gives a new account, whose user id becomes
        // Id.
        session = Run(() => client.AuthenticateDeviceAsync(Guid.NewGuid().ToString("N")));
        Id = session.UserId;
        // The create_profile reply carries the player's tag at payload.tag, which find-by-tag and
        // secondary-device tests use.
        Tag = (string)Rpc("create_profile", new { display_name = Name, avatar_url = "Profile_picture_2" })["payload"]["tag"];
    }

    public JObject Rpc(string id, object payload)
    {
        // The payload is sent as JSON and the reply's payload is parsed, so callers can index into
        // it, as with status_code.
        return JObject.Parse(Run(() => client.RpcAsync(session, id, JsonConvert.SerializeObject(payload))).Payload);
    }

    /// <summary>
    /// The async calls return 0 only because Run needs a result type.
    /// </summary>
    public void AddFriend(string userId) { Run(async () => { await client.AddFriendsAsync(session, new[] { userId }); return 0; }); }

    public void LinkFacebook(string token) { Run(async () => { await client.LinkFacebookAsync(session, token); return 0; }); }

    public IApiNotification[] Notifications() { return Run(() => client.ListNotificationsAsync(session, 100)).Notifications.ToArray(); }

    /// <summary>
    /// Blocks until the client call finishes, and GetResult rethrows a failure as its own exception
    /// rather than an AggregateException.
    /// </summary>
    static T Run<T>(Func<Task<T>> call) { return Task.Run(call).GetAwaiter().GetResult(); }
}

public abstract class FriendTest : GameTest
{
    /// <summary>
    /// Each access asks GGServices again instead of keeping a reference.
    /// </summary>
    protected static ISocialModuleFriendService Friends { get { return GGServices.GetFriendService(); } }
    protected static string MyId { get { return Friends.GetMyUserModel().Id; } }

    /// <summary>Starts the game as the host does and waits for the friends sign-in.</summary>
    protected static void SignIn()
    {
        GameHost.Boot();
        // A sign-in that does not authenticate within RunUntil's limit of 300 fails the test here.
        Assert.True(EngineLoop.RunUntil(() => Friends.IsAuthenticated(), 300));
    }

    protected static void SetProfile(string name)
    {
        bool done = false;
        // done is set only by the success callback, so an error leaves it false and the wait
        // fails.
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
        // The button counts as ready only when it shows and its disabled icon is off.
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
        // Lists fill over later frames, so the row is polled for by its exact name, and the
        // assignment inside the condition keeps the row that matched.
        Assert.True(EngineLoop.RunUntil(() => (row = Rows(list).FirstOrDefault(r => r.PlayerName.text == name)) != null, 300));
        return row;
    }

    /// <summary>Taps a button once it shows: a row's gift and visit buttons show a frame after the row is built.</summary>
    protected static void PressShown(Component view, string button = null)
    {
        // A null button means the view itself is waited on and pressed.
        var target = button == null ? view.transform : view.transform.Find(button);
        Assert.True(EngineLoop.RunUntil(() => target.gameObject.activeInHierarchy, 300));
        Press(view, button);
    }

    /// <summary>
    /// Reads an account's metadata straight from the server, not through the game's service.
    /// </summary>
    protected static JObject Metadata(string userId) { return GameHost.Nakama.Find(userId).Metadata; }

    public override void Dispose()
    {
        // The Facebook SDK is logged out after each test so a login does not carry into the next.
        Stubs.Sdk.FacebookSdk.LogOut();
        base.Dispose();
    }
}

public class FriendTests : FriendTest
{
    [Fact]
    public void SignIn_ByDevice_SavesTheTokenAndSetsThePlayersId_ARestartRestoresTheSession()
    {
        int deviceSignIns = 0;
        // Counts device sign-ins in the log. The restart below must restore the session from the
        // saved token, so exactly one is expected.
        Debug.Logged += line => { if (line.Contains("Device authentication")) deviceSignIns++; };
        SignIn();
        var account = GameHost.Nakama.FindByDevice(SystemInfo.deviceUniqueIdentifier);
        Assert.Equal(account.Id, MyId);
        // The account found by this device's id is the one the service reports, and its metadata
        // holds the user service's id as servogram_id.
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
        Press(InLevel_UIEventHandler.Instance, "CampProfileButton");
        var screen = GameObject.Find("ModalEditCamp").GetComponent<Component_NGUI_EditCampProfile>();
        Assert.False(screen.CloseButton.activeSelf);
        // A blank name, a name broken up by punctuation and a web address are each refused with
        // the same dialog. The dialog is dismissed and given a frame before the next try.
        foreach (string refused in new[] { "   ", "d.a_mn", "www.camp.com" })
        {
            screen.CampNameInput.value = refused;
            Press(screen, "saveButton");
            var dialog = GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>();
            Assert.Equal("That name can't be used. Please choose another.", dialog.Body.text);
            Press(dialog.Button);
            Frames(1);
        }
        // None of the refused names left a camp profile set.
        Assert.False(Friends.HasCampProfileBeenSet());

        Press(screen.ProfilePics[4]);
        // ProfilePics[4] picks Profile_picture_5, and the padded name is stored trimmed as Rex
        // Camp.
        screen.CampNameInput.value = " Rex Camp ";
        Press(screen, "saveButton");
        Assert.True(EngineLoop.RunUntil(() => Friends.HasCampProfileBeenSet(), 300));
        var account = GameHost.Nakama.Find(MyId);
        Assert.Equal(new[] { "Rex Camp", "Profile_picture_5" }, new[] { account.DisplayName, account.AvatarUrl });
        Assert.Equal((string)account.Metadata["tag"], Friends.GetMyUserModel().Tag);
        // After the profile is set, the camp's dragon power reaches the account's metadata.
        Assert.True(EngineLoop.RunUntil(() => (int?)Metadata(MyId)["dragon_power"] == DrawnObject.GetCampDragonPower(), 300));

        SetProfile("Rex Keep");
        Assert.Equal("Rex Keep", GameHost.Nakama.Find(MyId).DisplayName);
        // Renaming through the service changes the display name but keeps the tag from the
        // server's metadata.
        Assert.Equal((string)account.Metadata["tag"], Friends.GetMyUserModel().Tag);
    }
}

public class FriendHubTests : FriendTest
{
    [Fact]
    public void Hub_ListsFriendsRequestsAndSuggestions_FindsByTag_AddsAndAnswersRequests_TheOwnRowOpensTheCampProfile()
    {
        SignIn();
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        var ann = new OtherPlayer("Ann");
        var zed = new OtherPlayer("Zed");
        // Rex and Ann ask before the hub opens, so both show in the inbox with a pip of 2. Zed
        // asks nothing and is found by tag instead.
        rex.AddFriend(MyId);
        ann.AddFriend(MyId);

        var hub = OpenHub();
        Assert.Equal(Friends.GetMyUserModel().Tag, hub.TagLabel.text);
        // The player's own row is listed among the friends under its profile name.
        Assert.True(Row(hub.FriendList, "Me Camp").IsOwnProfile);
        var request = Row(hub.InboxList, rex.Name);
        Row(hub.InboxList, ann.Name);
        Assert.Equal("2", hub.RequestCountPip.FriendMessagePipValueLabel.text);
        Assert.True(hub.RequestCountPip.FriendMessagePipContainer.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => Rows(hub.SuggestionList).Length > 0, 300));
        // Suggestions leave out Rex, who already asked.
        Assert.DoesNotContain(Rows(hub.SuggestionList), r => r.PlayerName.text == rex.Name);

        hub.TagInput.value = zed.Tag;
        Press(hub.FindButton);
        var found = Row(hub.SuggestionList, zed.Name);
        Press(found.AddButton.transform);
        Assert.True(found.FriendAddedGraphic.activeSelf);
        // Adding from the found row marks it added at once and reaches Zed as a code -2
        // notification sent by the player.
        Assert.True(EngineLoop.RunUntil(() => zed.Notifications().Any(n => n.Code == -2 && n.SenderId == MyId), 300));

        Press(request, "InboxFriendContainer/acceptButton");
        Row(hub.FriendList, rex.Name);
        // Accepting Rex's request lists him as a friend and sets the player's server edge to him
        // to 0. Rex then gets a code -3 notification.
        Assert.Equal(0, GameHost.Nakama.Find(MyId).Edges[rex.Id]);
        Assert.True(EngineLoop.RunUntil(() => rex.Notifications().Any(n => n.Code == -3), 300));

        Press(Row(hub.InboxList, ann.Name), "InboxFriendContainer/blockButton");
        // Blocking Ann sets that edge to 3, after which the inbox is empty and its pip reads 0.
        Assert.True(EngineLoop.RunUntil(() => GameHost.Nakama.Find(MyId).Edges.TryGetValue(ann.Id, out var state) && state == 3, 300));
        Assert.True(EngineLoop.RunUntil(() => Rows(hub.InboxList).Length == 0 && hub.RequestCountPip.FriendMessagePipValueLabel.text == "0", 300));

        // The own row opens the camp profile editor through its profile container.
        PressShown(Row(hub.FriendList, "Me Camp"), "PlayerProfileContainer");
        Assert.NotNull(Screen<Component_NGUI_EditCampProfile>("ModalEditCamp"));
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
        // send_gift answers status_code 0 for Rex's dragon. Zed's grass gift is sent without
        // checking the answer.
        Assert.Equal(0, (int)rex.Rpc("send_gift", new { user_id = MyId, gift_id = "Dragon_Friend_0" })["status_code"]);
        var zed = new OtherPlayer("Zed");
        BefriendOnServer(zed);
        zed.Rpc("send_gift", new { user_id = MyId, gift_id = "Grass_1" });

        var hub = OpenHub();
        int before = DrawnObject.GuidMap.Count;
        Press(Row(hub.InboxList, rex.Name), "InboxGiftContainer/collectButton");
        // Each collected gift adds exactly one object to the camp. Rex's is a Dragon_Friend_0
        // labelled Gifts from friends, and Zed's is Grass_1.
        Assert.True(EngineLoop.RunUntil(() => DrawnObject.GuidMap.Count == before + 1, 300));
        var orb = DrawnObject.GuidMap.Values.Last();
        Assert.Equal(new[] { "Dragon_Friend_0", "Gifts from friends" }, new[] { orb.Definition.PrefabName, orb.GetComponent<Component_ObjectLabel>().Text });
        Press(Row(hub.InboxList, zed.Name), "InboxGiftContainer/collectButton");
        Assert.True(EngineLoop.RunUntil(() => DrawnObject.GuidMap.Count == before + 2, 300));
        Assert.Equal("Grass_1", DrawnObject.GuidMap.Values.Last().Definition.PrefabName);
        // Tapping the collected orb adds nothing more and the orb still verifies. No code 10
        // notification is left for the player.
        UICamera.Tap(orb.gameObject);
        Assert.Equal(before + 2, DrawnObject.GuidMap.Count);
        Assert.True(orb.Verify());
        Assert.DoesNotContain(GameHost.Nakama.Find(MyId).Notifications, n => (int)n["code"] == 10);

        var friend = Row(hub.FriendList, rex.Name);
        PressShown(friend.GiftingButton);
        // Gifting from Rex's row shows the sent container and drops the gifts left to 4. Rex gets
        // a code 10 notification, and the server records Rex as the only recipient.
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
        // The hub's edit mode gives each friend row its block control.
        Press(hub.EditButton);
        Press(Row(hub.FriendList, rex.Name), "ShowHideFriendContainer/BlockButtonSprite");
        var dialog = GameObject.Find("Modal_BlockUnBlock").GetComponent<Component_NGUI_ModalBlockUnBlock>();
        Assert.Equal(new[] { "Block this player?", rex.Name }, new[] { dialog.question.text, dialog.profileNameLabel.text });
        Press(dialog, "actionButton");
        // Confirming sets the edge to Rex to 3 on the server and closes the dialog.
        Assert.True(EngineLoop.RunUntil(() => GameHost.Nakama.Find(MyId).Edges[rex.Id] == 3, 300));
        Assert.Null(GameObject.Find("Modal_BlockUnBlock"));

        Frames(2);
        // The row is found again two frames after the block, and it then offers Unblock.
        var row = Row(hub.FriendList, rex.Name);
        Assert.True(EngineLoop.RunUntil(() => row.BlockLabel.text == "Unblock", 300));
        // The row rebuilt in editing mode keeps its gift and visit buttons off; a hidden friend's row offers Show.
        Frames(2);
        Assert.False(row.GiftVisitFriendContainer.activeSelf);
        row.SetShowHideUIActive(true, true);
        Assert.Equal("Show", row.ShowHideLabel.text);
        Press(row, "ShowHideFriendContainer/BlockButtonSprite");
        dialog = GameObject.Find("Modal_BlockUnBlock").GetComponent<Component_NGUI_ModalBlockUnBlock>();
        Assert.Equal("Unblock this player?", dialog.question.text);
        Press(dialog, "actionButton");
        // Unblocking removes the edge entirely instead of setting it back to 0.
        Assert.True(EngineLoop.RunUntil(() => !GameHost.Nakama.Find(MyId).Edges.ContainsKey(rex.Id), 300));

        bool blocked = false;
        var hud = InLevel_UIEventHandler.Instance;
        // The HUD's own block panel calls its callback when its action button is pressed and then
        // hides.
        hud.ShowBlockUnblockUser(Friends.GetMyUserModel(), true, () => blocked = true);
        Press(hud.BlockUnBlockPanel, "actionButton");
        Assert.True(blocked);
        Assert.False(hud.BlockUnBlockPanel.gameObject.activeSelf);
    }
}

public class FriendCampTests : FriendTest
{
    /// <summary>
    /// Serializes to JSON and then compresses, the form in which save_upload is given the camp
    /// here.
    /// </summary>
    static string Compressed(object file) { return GGSaveLoad.Compress(JsonConvert.SerializeObject(file)); }

    [Fact]
    public void Visit_LoadsTheCampTheFriendUploaded_AndSavesTheHomeCampFirst()
    {
        SignIn();
        GGServices.GetDB().SetBool(MDConsts.UPLOAD_CAMP_TO_NAKAMA, true);
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        BefriendOnServer(rex);
        var camp = new[] { new SaveData_DrawnObject { guid = 7, prefab = "Dragon_Gold_1", x = 4, y = 4 }, new SaveData_DrawnObject { guid = 8, prefab = "Egg_Fire", x = 5, y = 4 } };
        // Rex uploads a camp of a gold dragon and a fire egg under Level_Home, with only the
        // dragon as his owned monsters.
        rex.Rpc("save_upload", new { data = new Dictionary<string, string> {
            { "Level_Home", Compressed(new SaveData_PlayerData { campObjects = camp.ToList() }) },
            { "_ownedMonsters", Compressed(new { monsters = camp.Take(1) }) } } });
        int homeObjects = DrawnObject.GuidMap.Count;

        var hub = OpenHub();
        PressShown(Row(hub.FriendList, rex.Name), "GiftVisitFriendContainer/visitButton");
        // The visit loads the friend camp level with exactly Rex's two objects and leaves the home
        // camp area. The hub is gone a frame later.
        Assert.True(EngineLoop.RunUntil(() => Game.Instance.CurrentLevel?.ID == Game.FRIEND_CAMP_LEVEL_ID, 300));
        Assert.Equal(new[] { "Dragon_Gold_1", "Egg_Fire" }, DrawnObject.GuidMap.Values.Select(o => o.Definition.PrefabName).OrderBy(p => p));
        Assert.False(Game.InHomeCampArea);
        Frames(1);
        Assert.Null(GameObject.Find("FriendHub"));
        // The saved home camp still holds the objects counted before the visit.
        Assert.Equal(homeObjects, GGSaveLoad.LoadPlayerData().campObjects.Count);
    }

    [Fact]
    public void Visit_WithoutNakamaUploads_LoadsTheCampThatTheFriendsGameStateHoldsOnTheBackend()
    {
        SignIn();
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        BefriendOnServer(rex);
        string servogramId = "srv-" + rex.Id;
        // Rex's account is tied to a servogram id, and his camp is posted to the backend's /sync
        // as a save command for that id. The command holds one Egg_Gold in Level_Home and no
        // monsters.
        rex.Rpc("set_servogram_id", new { servogram_id = servogramId });
        var file = JsonConvert.SerializeObject(new SaveData_PlayerData { campObjects = { new SaveData_DrawnObject { guid = 9, prefab = "Egg_Gold", x = 3, y = 3 } } });
        var command = new JObject { ["ActionID"] = "save", ["data"] = new JArray(new JObject { ["key"] = "Level_Home", ["value"] = file }, new JObject { ["key"] = "_ownedMonsters", ["value"] = "{\"monsters\":[]}" }) };
        using (var http = new System.Net.Http.HttpClient())
            Assert.True(http.PostAsync(GameHost.Backend.Url + "/sync", new System.Net.Http.StringContent(new JObject { ["userId"] = servogramId, ["command"] = command }.ToString())).Result.IsSuccessStatusCode);

        var hub = OpenHub();
        PressShown(Row(hub.FriendList, rex.Name), "GiftVisitFriendContainer/visitButton");
        Assert.True(EngineLoop.RunUntil(() => Game.Instance.CurrentLevel?.ID == Game.FRIEND_CAMP_LEVEL_ID, 300));
        // Without a Nakama upload, the visit shows exactly the backend's one Egg_Gold.
        Assert.Equal(new[] { "Egg_Gold" }, DrawnObject.GuidMap.Values.Select(o => o.Definition.PrefabName));
    }

    [Fact]
    public void Upload_SendsTheCampAndDragons_ClearingTheDirtyFlagOnlyOnSuccess()
    {
        Stubs.Sdk.FacebookSdk.LogIn("fb-" + Guid.NewGuid().ToString("N"), "token-" + Guid.NewGuid().ToString("N"));
        SignIn();
        GGServices.GetDB().SetBool(MDConsts.UPLOAD_CAMP_TO_NAKAMA, true);
        SetProfile("Me Camp");
        // Cloud save is switched on through the HUD button once the manager is ready. The test
        // waits until the manager is active and no longer syncing before restarting.
        Assert.True(EngineLoop.RunUntil(() => Game.Instance.CloudSaveManager.isReady, 300));
        Singleton<BrataRen.MergeDragons.UI.HUD_Button_CloudSettings>.Instance.cloudButton.OnClick();
        Assert.True(EngineLoop.RunUntil(() => Game.Instance.CloudSaveManager.isActive && !Game.Instance.CloudSaveManager.isSyncing, 300));
        EngineLoop.Quit();
        Restart();
        SignIn();
        Assert.True(GGSyncManager.IsEnabled);
        // The private static _isUploading field is read by reflection to tell when an upload is
        // running.
        var uploading = typeof(BrataRen.MergeDragons.BrataRen.Friends.GGNakamaCloudSave).GetField("_isUploading", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // An upload that the saves before the restart started may still be on its way.
        Assert.True(EngineLoop.RunUntil(() => !(bool)uploading.GetValue(null), 3000));
        // With the server stopped, a save starts an upload at once, the upload ends without
        // success and the dirty flag stays set. The finally starts the server again even if an
        // assert fails.
        GameHost.Nakama.Stop();
        try
        {
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            Assert.True((bool)uploading.GetValue(null));
            Assert.True(EngineLoop.RunUntil(() => !(bool)uploading.GetValue(null), 3000));
            Assert.True(BrataRen.MergeDragons.BrataRen.Friends.GGNakamaCloudSave.IsDirty());
        }
        finally
        {
            GameHost.Nakama.Start();
        }
        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        // With the server back, the next save uploads and clears the dirty flag, leaving exactly
        // the two keys on the server.
        Assert.True(EngineLoop.RunUntil(() => !BrataRen.MergeDragons.BrataRen.Friends.GGNakamaCloudSave.IsDirty(), 300));
        var saves = GameHost.Nakama.Find(MyId).Saves;
        Assert.Equal(new[] { "_ownedMonsters", "Level_Home" }, saves.Keys.OrderBy(k => k));

        var download = GGServices.GetCloudService().Download("Level_Home", "_ownedMonsters");
        Assert.True(EngineLoop.RunUntil(() => download.IsCompleted, 300));
        // Downloading the same two keys returns the stored values. Level_Home, split from them,
        // holds as many camp objects as the board.
        Assert.Equal(saves, download.Result);
        var home = GGCloudSaveManager.SplitMigratedData(download.Result).dataSyncObject["Level_Home"];
        Assert.Equal(DrawnObject.GuidMap.Count, JsonConvert.DeserializeObject<SaveData_PlayerData>(home.WriteToJson()).campObjects.Count);
    }
}

public class FriendSocialTests : FriendTest
{
    [Fact]
    public void SocialInvites_AreCounted_AndTheFourthClaimsTheFriendDragon()
    {
        SignIn();
        SetProfile("Me Camp");
        var hub = OpenHub();
        var account = GameHost.Nakama.Find(MyId);
        for (int i = 1; i <= 3; i++)
        {
            int sent = i;
            Press(hub.InviteButton);
            // Each invite raises InvitesSent both on the server and in the service's user model.
            // Three of four fill the meter to 0.75.
            Assert.True(EngineLoop.RunUntil(() => account.InvitesSent == sent && Friends.GetMyUserModel().InvitesSent == sent, 300));
        }
        Assert.Equal(0.75f, hub.SocialDragonProgress.ProgressFill.fillAmount);

        Press(hub.InviteButton);
        // The fourth invite claims a reward: RewardsClaimed becomes 1, the invite count restarts
        // at 0 and a Dragon_Friend_0 appears. The meter then reads 8 left and shows empty.
        Assert.True(EngineLoop.RunUntil(() => account.RewardsClaimed == 1 && Friends.GetMyUserModel().RewardsClaimed == 1, 300));
        Assert.Equal(0, account.InvitesSent);
        Assert.Contains(DrawnObject.GuidMap.Values, o => o.Definition.PrefabName == "Dragon_Friend_0");
        Assert.Equal(new[] { "8 left", "0" }, new[] { hub.SocialDragonProgress.DragonsLeft.text, hub.SocialDragonProgress.ProgressFill.fillAmount.ToString() });
        Frames(31);
        // 31 frames later the label shows a Come back in countdown.
        Assert.StartsWith("Come back in", hub.SocialDragonProgress.ProgressLabel.text);
    }

    [Fact]
    public void Facebook_ALinkTakenByAnotherAccountIsHijacked_RelinkedForANewUser_ASecondDeviceJoinsByTagAndGetsItsRequests_OrLinksAFacebookUserNobodyHas()
    {
        var rex = new OtherPlayer("Rex");
        // Zed asks Rex, and Rex links the Facebook user the SDK is logged in as, so the player
        // signs in without a Facebook link.
        new OtherPlayer("Zed").AddFriend(rex.Id);
        string facebookId = "fb-" + Guid.NewGuid().ToString("N");
        Stubs.Sdk.FacebookSdk.LogIn(facebookId, "token-" + facebookId);
        rex.LinkFacebook(Stubs.Sdk.FacebookSdk.AccessToken);
        SignIn();
        Assert.Null(GameHost.Nakama.Find(MyId).FacebookId);

        bool? done = null;
        // Hijacking moves that Facebook link from Rex's account to the player's.
        Friends.HijackFacebookLink(ok => done = ok);
        Assert.True(EngineLoop.RunUntil(() => done != null, 300) && done.Value);
        Assert.Equal(facebookId, GameHost.Nakama.Find(MyId).FacebookId);
        Assert.Null(GameHost.Nakama.Find(rex.Id).FacebookId);

        Stubs.Sdk.FacebookSdk.LogIn("fb-new-" + facebookId, "token-new-" + facebookId);
        var service = (BrataRen.MergeDragons.BrataRen.Friends.GGNakamaFriendService)Friends;
        done = null;
        // A different Facebook user then links straight to the player's account.
        service.LinkFacebook(ok => done = ok);
        Assert.True(EngineLoop.RunUntil(() => done != null, 300) && done.Value);
        Assert.Equal("fb-new-" + facebookId, GameHost.Nakama.Find(MyId).FacebookId);

        new OtherPlayer("Ann").AddFriend(MyId);
        Assert.Single(Requests());
        done = null;
        // Ann's request gives the player one request first. Joining by Rex's tag then makes Rex's
        // id the player's and adds this device to Rex's devices. After a clock move of 61, the
        // requests list again holds exactly one.
        service.SetAsSecondaryDevice(rex.Tag, ok => done = ok);
        Assert.True(EngineLoop.RunUntil(() => done != null, 300) && done.Value);
        Assert.True(EngineLoop.RunUntil(() => Friends.IsAuthenticated() && MyId == rex.Id, 300));
        Assert.Contains(SystemInfo.deviceUniqueIdentifier, GameHost.Nakama.Find(rex.Id).Devices);
        GGServices.GetTimerService().RemoteLocalTimeDelta += 61;
        Assert.Single(Requests());

        Stubs.Sdk.FacebookSdk.LogIn("fb-third-" + facebookId, "token-third-" + facebookId);
        done = null;
        // With a null tag and a third Facebook login, SetAsSecondaryDevice links that Facebook id
        // to the account now in use, which is Rex's.
        service.SetAsSecondaryDevice(null, ok => done = ok);
        Assert.True(EngineLoop.RunUntil(() => done != null, 300) && done.Value);
        Assert.Equal("fb-third-" + facebookId, GameHost.Nakama.Find(rex.Id).FacebookId);
    }

    static List<GGBaseRequestModel> Requests()
    {
        List<GGBaseRequestModel> requests = null;
        // The error callback is ignored, so a failed fetch shows up as a timed-out wait.
        Friends.GetRequestsList(r => requests = r, () => { });
        Assert.True(EngineLoop.RunUntil(() => requests != null, 300));
        return requests;
    }

    [Fact]
    public void HubButton_HiddenWithoutAProfile_OfflineWhileBanned_HiddenWhenTheFriendsSignInFails()
    {
        SignIn();
        var button = GameObject.Find("HUD").GetComponent<HubButton>();
        // For 40 frames after a sign-in without a profile, the button and all its icons stay
        // hidden.
        Frames(40);
        Assert.DoesNotContain(new[] { button.FriendHubButton, button.FriendsHubBannedIcon, button.FriendHubDisabledIcon, button.FriendNoGiftCooldownPipContainer }, icon => icon.activeSelf);
        SetProfile("Me Camp");
        Assert.True(EngineLoop.RunUntil(() => button.FriendHubButton.activeSelf && !button.FriendHubDisabledIcon.activeSelf, 300));
        Assert.False(button.FriendsHubBannedIcon.activeSelf);

        string userId = GGServices.GetUserService().GetUserID();
        // A ban with an expiry 7200 past the current epoch timestamp is set in moderation. After
        // the restart the button shows with its disabled icon, not the banned one, and pressing it
        // opens no hub.
        GameHost.Moderation.SetUserState(userId, "BANNED", "ban-" + userId, BrataRen.Framework.Core.TimeUtils.GetEpochTimestamp() + 7200, "other");
        EngineLoop.Quit();
        Restart();
        SignIn();
        button = GameObject.Find("HUD").GetComponent<HubButton>();
        Assert.True(EngineLoop.RunUntil(() => button.FriendHubButton.activeSelf && button.FriendHubDisabledIcon.activeSelf, 300));
        Assert.False(button.FriendsHubBannedIcon.activeSelf);
        Press(button.FriendHubButton.transform);
        Assert.Null(GameObject.Find("FriendHub"));

        // With Nakama stopped the friends sign-in cannot succeed. Boot is used instead of SignIn,
        // whose wait for authentication would fail. Within 60 the button never shows, and the
        // finally starts the server again.
        GameHost.Nakama.Stop();
        try
        {
            EngineLoop.Quit();
            Restart();
            GameHost.Boot();
            button = GameObject.Find("HUD").GetComponent<HubButton>();
            Assert.False(EngineLoop.RunUntil(() => button.FriendHubButton.activeSelf, 60));
        }
        finally
        {
            GameHost.Nakama.Start();
        }
    }
}

public class FriendRuleTests : FriendTest
{
    static T Wait<T>(Action<Action<T>> call) where T : class
    {
        // Callers pass an empty string for successes that carry no value, because a null result
        // would look like no answer yet.
        T result = null;
        call(r => result = r);
        Assert.True(EngineLoop.RunUntil(() => result != null, 300));
        return result;
    }

    static List<GGBaseRequestModel> Requests()
    {
        return Wait<List<GGBaseRequestModel>>(done => Friends.GetRequestsList(done, () => { }));
    }

    /// <summary>
    /// Adds 61 to the timer service's RemoteLocalTimeDelta. The tests call it before a fetch that
    /// must reach the server again.
    /// </summary>
    static void PollAgain() { GGServices.GetTimerService().RemoteLocalTimeDelta += 61; }

    [Fact]
    public void Requests_RejectRemovesBothSides_BlockBlocks_AcceptedElsewhereTurnsPendingIntoAFriend_AnUnknownAnswerDoesNothing()
    {
        SignIn();
        SetProfile("Me Camp");
        var ann = new OtherPlayer("Ann");
        var bob = new OtherPlayer("Bob");
        var zed = new OtherPlayer("Zed");
        ann.AddFriend(MyId);
        bob.AddFriend(MyId);
        var requests = Requests().Cast<GGFriendRequestModel>().ToList();
        Assert.Equal(2, Friends.GetRequestCount());

        var fromAnn = requests.Single(r => r.From.Id == ann.Id);
        bool answered = false;
        // Answer 2 gets neither callback within 20 and leaves both requests counted.
        Friends.RespondFriendRequest(fromAnn, 2, key => answered = true, () => answered = true);
        Assert.False(EngineLoop.RunUntil(() => answered, 20));
        Assert.Equal(2, Friends.GetRequestCount());

        // Answer 1 removes the edge on both accounts. Answer 3 to Bob leaves an edge of 3, after
        // which no request is counted and no code -2 notification remains for the player.
        Wait<string>(done => Friends.RespondFriendRequest(fromAnn, 1, key => done(""), () => { }));
        Assert.False(GameHost.Nakama.Find(MyId).Edges.ContainsKey(ann.Id));
        Assert.False(GameHost.Nakama.Find(ann.Id).Edges.ContainsKey(MyId));
        Wait<string>(done => Friends.RespondFriendRequest(requests.Single(r => r.From.Id == bob.Id), 3, key => done(""), () => { }));
        Assert.Equal(3, GameHost.Nakama.Find(MyId).Edges[bob.Id]);
        Assert.Equal(0, Friends.GetRequestCount());
        Assert.Empty(GameHost.Nakama.Find(MyId).Notifications.Where(n => (int)n["code"] == -2));

        Wait<string>(done => Friends.InviteFriend(new GGUserModel { Id = zed.Id }, "test", r => done(""), () => { }));
        // The invite to Zed counts as sent until Zed adds the player. After PollAgain and a
        // request fetch, Zed is in the friend list and the invite no longer counts.
        Assert.True(Friends.HasInviteBeenSent(new GGUserModel { Id = zed.Id }));
        zed.AddFriend(MyId);
        PollAgain();
        Requests();
        var friends = Wait<List<GGUserModel.Friend>>(done => Friends.GetFriendLists(done, () => { }));
        Assert.Contains(friends, f => f.Id == zed.Id);
        Assert.False(Friends.HasInviteBeenSent(new GGUserModel { Id = zed.Id }));
    }

    [Fact]
    public void Gifts_FiveAPeriod_OneEachFriend_TheLimitComesBackWhenThePeriodEnds()
    {
        SignIn();
        SetProfile("Me Camp");
        var friends = Enumerable.Range(0, 6).Select(i => new OtherPlayer("Friend")).ToList();
        friends.ForEach(BefriendOnServer);
        // Five gifts to five different friends use up the limit, and each of those friends counts
        // as sent one.
        for (int i = 0; i < 5; i++)
        {
            var to = new GGUserModel { Id = friends[i].Id };
            Wait<string>(done => Friends.SendGiftToUser(to, new GGGiftModel(to.Id, "Grass_1", null), () => done(""), code => { }));
            Assert.True(Friends.HasUserBeenSentGift(to));
        }
        Assert.Equal(0, Friends.GetNumberOfGiftsLeftToSend());
        var last = new GGUserModel { Id = friends[5].Id };
        // The sixth friend's gift fails through the error callback with code 2, and a second gift
        // to the first friend fails with code 3.
        Assert.Equal("2", Wait<string>(done => Friends.SendGiftToUser(last, new GGGiftModel(last.Id, "Grass_1", null), () => { }, code => done(code.ToString()))));
        Assert.Equal("3", Wait<string>(done => Friends.SendGiftToUser(new GGUserModel { Id = friends[0].Id }, new GGGiftModel(friends[0].Id, "Grass_1", null), () => { }, code => done(code.ToString()))));

        // GiftReset, in Unix milliseconds, is moved a minute into the past before the restart.
        // This gives back all five gifts and clears who was sent one, and one send then leaves 4.
        GameHost.Nakama.Find(MyId).GiftReset = DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeMilliseconds();
        EngineLoop.Quit();
        Restart();
        SignIn();
        Assert.Equal(5, Friends.GetNumberOfGiftsLeftToSend());
        Assert.False(Friends.HasUserBeenSentGift(new GGUserModel { Id = friends[0].Id }));
        Wait<string>(done => Friends.SendGiftToUser(last, new GGGiftModel(last.Id, "Grass_1", null), () => done(""), code => { }));
        Assert.Equal(4, Friends.GetNumberOfGiftsLeftToSend());
    }

    [Fact]
    public void FriendList_IsServedFromItsCacheForTenMinutes_ThenFetchedAgain()
    {
        SignIn();
        SetProfile("Me Camp");
        var rex = new OtherPlayer("Rex");
        BefriendOnServer(rex);
        Assert.Single(Wait<List<GGUserModel.Friend>>(done => Friends.GetFriendLists(done, () => { })));

        var ann = new OtherPlayer("Ann");
        ann.AddFriend(MyId);
        // Setting both edges to 0 makes Ann a friend directly on the server, so the service sees
        // her only when it fetches again.
        GameHost.Nakama.Find(MyId).Edges[ann.Id] = GameHost.Nakama.Find(ann.Id).Edges[MyId] = 0;
        // With 540 added to the delta the single friend is still returned. 120 more makes 660, and
        // the fetch then finds both.
        GGServices.GetTimerService().RemoteLocalTimeDelta += 9 * 60;
        Assert.Single(Wait<List<GGUserModel.Friend>>(done => Friends.GetFriendLists(done, () => { })));
        GGServices.GetTimerService().RemoteLocalTimeDelta += 2 * 60;
        Assert.Equal(2, Wait<List<GGUserModel.Friend>>(done => Friends.GetFriendLists(done, () => { })).Count);
    }
}
