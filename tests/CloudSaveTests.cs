/*
 * Tests cloud save and save sync across two simulated devices. Each device is its own persistent
 * data folder and app version, logged in under one social id per test. Changing device means
 * quitting the engine loop, restarting, setting the folder and version, and booting again. The
 * helpers read the backend's stored cloud save and sync files and turn any camp into a sorted list
 * of prefab names, so that camps can be compared whatever their order. Tests drive popups by
 * tapping named buttons and wait with EngineLoop.RunUntil under a frame limit. Dispose restores
 * the version, starts the backend again because some tests stop it, and deletes the second
 * device's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using Newtonsoft.Json;
using Stubs.Sdk;
using UnityEngine;
using Xunit;

public class CloudSaveTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test logs in under its own id and gets
    /// its own cloud save on the backend.
    /// </summary>
    readonly string facebookId = "fb-" + Guid.NewGuid().ToString("N");
    readonly string otherDevice = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The version is captured because StartDevice overwrites the static Application.version, and
    /// Dispose puts it back.
    /// </summary>
    readonly string version = Application.version;

    static GGCloudSaveManager Cloud { get { return Game.Instance.CloudSaveManager; } }

    /// <summary>Starts the game on the device whose save folder is i_path, logged in to Facebook.</summary>
    void StartDevice(string i_path, string i_version, bool i_online = true)
    {
        // The order matters: the old loop is stopped and the game restarted before the folder and
        // version are set. Only then does boot read the chosen device's save under that version.
        EngineLoop.Quit();
        Restart();
        Application.persistentDataPath = i_path;
        Application.version = i_version;
        // The token is built from the folder name, so the two devices present different tokens for
        // the same id.
        FacebookSdk.LogIn(facebookId, "token-" + Path.GetFileName(i_path));
        GameHost.Boot();
        // An offline start skips the wait for the cloud manager to become ready.
        Assert.True(!i_online || EngineLoop.RunUntil(() => Cloud.isReady, 100));
    }

    /// <summary>The first device turns the cloud save on; started again, it syncs.</summary>
    string StartSyncing()
    {
        // Turning the cloud save on and then restarting the same device means the second boot
        // starts with sync already enabled. The returned user id is the key under which the
        // backend keeps that user's sync files.
        StartDevice(dataPath, version);
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive && !Cloud.isSyncing, 100));
        StartDevice(dataPath, version);
        Assert.True(GGSyncManager.IsEnabled);
        return GGServices.GetUserService().GetUserID();
    }

    /// <summary>
    /// When the backend holds no Level_Home file, the text "{}" is parsed in its place.
    /// </summary>
    static List<string> ServerCamp(string i_user) { return Camp(GameHost.Backend.GetFile(i_user, "Level_Home") ?? "{}"); }

    static void TapCloudButton() { Singleton<HUD_Button_CloudSettings>.Instance.cloudButton.OnClick(); }

    static string CloudLabel { get { return Singleton<HUD_Button_CloudSettings>.Instance.cloudLabel.text; } }

    static void Tap(string i_popup, string i_button) { Press(GameObject.Find(i_popup).transform, i_button); }

    /// <summary>
    /// Dead objects are left out, so the list only holds objects still in the camp.
    /// </summary>
    static List<string> LocalCamp() { return DrawnObject.GuidMap.Values.Where(o => !o.Dead).Select(o => o.Definition.PrefabName).OrderBy(p => p).ToList(); }

    static List<string> Camp(string i_json) { return JsonConvert.DeserializeObject<SaveData_PlayerData>(i_json).campObjects.Select(o => o.prefab).OrderBy(p => p).ToList(); }

    string CloudFile(string i_fileId)
    {
        var save = GameHost.Backend.GetCloudSave(facebookId);
        // Cloud save entries are base64 text of compressed data, so they are decoded and then
        // decompressed. The method returns null when there is no save or no entry for the id.
        return save != null && save.Data.TryGetValue(i_fileId, out var data) ? GGSaveLoad.Decompress(Convert.FromBase64String(data)) : null;
    }

    static void AddEgg() { DrawnObject.CreateInFreeCell("Egg_Fire", null, false, false, true, Vector3.zero); }

    public override void Dispose()
    {
        Application.version = version;
        GameHost.Backend.Start();
        base.Dispose();
        // DirectoryNotFoundException derives from IOException, so a test that never created the
        // second folder still disposes without error.
        try { Directory.Delete(otherDevice, true); } catch (IOException) { }
    }

    [Fact]
    public void CloudSave_LinksAndUploadsTheCamp_ASecondDeviceChoosesBetweenTheSaves_KeepingItsOwnLeavesTheFirstActive_LoadingTakesTheSave()
    {
        // The first device runs version 2.0.0, so its uploads are newer than the second device's
        // 1.0.0 start below.
        StartDevice(dataPath, "2.0.0");
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive && !Cloud.isSyncing && CloudFile("Level_Home") != null, 100));
        Assert.Equal(LocalCamp(), Camp(CloudFile("Level_Home")));
        AddEgg();
        // The wait ends only once the new egg is in the cloud camp and nothing is left pending, so
        // firstCamp matches what was uploaded.
        Assert.True(EngineLoop.RunUntil(() => Camp(CloudFile("Level_Home")).Contains("Egg_Fire") && !Cloud.HasPending(), 100));
        var firstCamp = LocalCamp();

        StartDevice(otherDevice, "1.0.0");
        var ownCamp = LocalCamp();
        TapCloudButton();
        // An older local version facing a newer cloud save brings up the version dialog, which
        // lists the remote version first and the local one second.
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_CloudSaveVersionIncompatible") != null, 100));
        var found = GameObject.Find("Modal_CloudSaveVersionIncompatible").GetComponent<Modal_CloudSaveVersionIncompatible>();
        Assert.Equal(new[] { "2.0.0", "1.0.0" }, new[] { found.m_label_remoteAppVersion.text, found.m_label_localAppVersion.text });
        Assert.StartsWith("Saved on ", found.m_label_dateTime.text);
        // Keeping the local save closes the version dialog and opens the upload choice. Keeping
        // local there too leaves the cloud inactive and both camps unchanged.
        Tap("Modal_CloudSaveVersionIncompatible", "KeepLocalSaveButton");
        Frames(1);
        Assert.Null(GameObject.Find("Modal_CloudSaveVersionIncompatible"));
        Tap("Modal_CloudSaveUploadChoice", "KeepLocalButton");
        Frames(2);
        Assert.False(Cloud.isActive);
        Assert.Equal(ownCamp, LocalCamp());
        Assert.Equal(firstCamp, Camp(CloudFile("Level_Home")));

        StartDevice(dataPath, "2.0.0");
        Assert.True(EngineLoop.RunUntil(() => CloudLabel == "Cloud save: on", 100));
        AddEgg();
        // The first device is still linked after its restart, so a second egg reaches the cloud.
        // Its camp there then holds two Egg_Fire.
        Assert.True(EngineLoop.RunUntil(() => Camp(CloudFile("Level_Home")).Count(p => p == "Egg_Fire") == 2 && !Cloud.isSyncing && Cloud.isActive, 100));
        firstCamp = LocalCamp();

        // Now that both devices run the same version, confirming the two-button dialog loads the
        // cloud camp. The assertions check it in memory and in playerdata.json on disk.
        StartDevice(otherDevice, "2.0.0");
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_Dialog2Button") != null, 100));
        Tap("Modal_Dialog2Button", "ConfirmButton");
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive && !Cloud.isSyncing, 100));
        Assert.Equal(firstCamp, LocalCamp());
        Assert.Equal(firstCamp, Camp(File.ReadAllText(Path.Combine(otherDevice, "playerdata.json"))));

        // A second tap on the cloud button turns the cloud save off on this device.
        TapCloudButton();
        Assert.False(Cloud.isActive);
        Assert.Equal("Cloud save: off", CloudLabel);

        StartDevice(dataPath, "2.0.0");
        // When the first device starts again, the cloud save reads as off there too.
        Assert.True(EngineLoop.RunUntil(() => !Cloud.isActive && CloudLabel == "Cloud save: off", 100));
    }

    [Fact]
    public void Mismatch_LoadingAMigratedSaveReadsItsBinaryWallet_AndUploadingOverTheCloudSaveMakesThisDeviceHoldIt_DeactivatingTheOther()
    {
        StartDevice(dataPath, version);
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive && !Cloud.isSyncing, 100));
        // This wallet is serialised in its binary form and uploaded under "_wallet" by hand, so
        // the second device has to load a wallet in that form.
        var oldWallet = new SaveData_Wallet { m_premium = 777, m_stone = 12, m_cap_stone = 50, m_cap_energy = 30 };
        var bytes = new MemoryStream();
        using (var writer = new GGBinaryWriter(new BinaryWriter(bytes))) oldWallet.Write(writer);
        AddEgg();
        Assert.True(EngineLoop.RunUntil(() => !Cloud.HasPending() && !Cloud.isSyncing, 100));
        bool? saved = null;
        // The save reports through the callback, and the test waits for success before continuing.
        Cloud.Save(new Dictionary<string, string> { { "_wallet", Convert.ToBase64String(bytes.ToArray()) } }, true, ok => saved = ok);
        Assert.True(EngineLoop.RunUntil(() => saved == true, 100));
        var firstCamp = LocalCamp();

        StartDevice(otherDevice, version);
        GGCloudSaveMismatch mismatch = null;
        // Activating directly reports the mismatch object instead of showing dialogs, and
        // resolving it with LoadFromRemote takes the cloud data.
        Cloud.Activate(FacebookSdk.AccessToken, (result, found) => mismatch = found);
        Assert.True(EngineLoop.RunUntil(() => mismatch != null, 100));
        bool? loaded = null;
        Cloud.ResolveMismatch(mismatch, GGCloudSaveMismatch.Action.LoadFromRemote, ok => loaded = ok);
        Assert.True(EngineLoop.RunUntil(() => loaded == true && !Cloud.isSyncing, 100));
        Assert.Equal(firstCamp, LocalCamp());
        Assert.Equal(new[] { 777, 12, 50 }, new[] { Currencies.GetWallet().m_premium, Currencies.GetWallet().m_stone, Currencies.GetWallet().m_cap_stone });
        // After the load, the cloud "_wallet" entry is read as a sync object, and its premium
        // value matches the binary wallet's 777.
        Assert.Equal(777, new GGSyncObject(CloudFile("_wallet")).GetInt("premium"));

        StartDevice(dataPath, version);
        Assert.True(EngineLoop.RunUntil(() => !Cloud.isActive, 100));
        // The egg is added while this device is inactive. Cancelling the load dialog, choosing
        // upload and confirming then pushes a camp with two Egg_Fire over the cloud save.
        AddEgg();
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_Dialog2Button") != null, 100));
        Tap("Modal_Dialog2Button", "CancelButton");
        Tap("Modal_CloudSaveUploadChoice", "UploadButton");
        Frames(1);
        Tap("Modal_Dialog2Button", "ConfirmButton");
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_Dialog1ButtonPlain") != null && Cloud.isActive && !Cloud.isSyncing, 200));
        Assert.Equal(2, Camp(CloudFile("Level_Home")).Count(p => p == "Egg_Fire"));

        StartDevice(otherDevice, version);
        // Once the upload is done, the other device starts with its cloud save inactive.
        Assert.True(EngineLoop.RunUntil(() => !Cloud.isActive, 100));
    }

    [Fact]
    public void PendingIds_SurviveARestartWhileTheServerIsDown_AndGoUpOnceTheNextStartSignsIn()
    {
        StartDevice(dataPath, version);
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive && !Cloud.isSyncing && CloudFile("Level_Home") != null, 100));
        // With the backend stopped the egg cannot be sent, so the sync ends marked as failed.
        GameHost.Backend.Stop();
        AddEgg();
        Assert.True(EngineLoop.RunUntil(() => !Cloud.isSyncing, 100));
        Assert.True(Cloud.didLastSyncFail);

        // The offline restart shows which file ids are still pending from the failed sync. They
        // are sorted ordinally so that the expected order is fixed.
        StartDevice(dataPath, version, false);
        Assert.Equal(new[] { "Level_Home", "_ownedMonsters", "_wallet" }, Cloud.GetPending().OrderBy(id => id, StringComparer.Ordinal));
        GameHost.Backend.Start();
        StartDevice(dataPath, version);
        // The wait ends only when all three conditions hold: nothing is pending, the egg is on the
        // server, and the label shows the cloud save as on.
        Assert.True(EngineLoop.RunUntil(() => !Cloud.HasPending() && Camp(CloudFile("Level_Home")).Contains("Egg_Fire") && CloudLabel == "Cloud save: on", 100));
    }

    [Fact]
    public void SaveSync_CampChangesBecomeCommandsThatTheSaveServerHolds_AndTheGameStateLoadsFromIt()
    {
        string user = StartSyncing();
        AddEgg();
        AddEgg();
        Assert.True(EngineLoop.RunUntil(() => ServerCamp(user).Count(p => p == "Egg_Fire") == 2, 100));
        Assert.Equal(LocalCamp(), ServerCamp(user));
        // The owned monsters file on the backend must also hold data, not only the camp.
        Assert.True(SyncData_OwnedMonsters.HasData(new GGSyncObject(GameHost.Backend.GetFile(user, "_ownedMonsters"))));

        StartDevice(dataPath, version);
        // After the restart the sync manager's Level_Home game state, written back to JSON,
        // matches the local camp.
        Assert.Equal(LocalCamp(), Camp(GGSyncManager.Instance.GetGameState("Level_Home").WriteToJson()));
    }

    [Fact]
    public void ProgressLossGuard_RefusesAnEmptyCampOverAFullOne_AndSyncStops()
    {
        string user = StartSyncing();
        AddEgg();
        Assert.True(EngineLoop.RunUntil(() => ServerCamp(user).Contains("Egg_Fire"), 100));
        string error = null;
        GGSyncManager.Instance.OnSyncErrorEvent += (code, message) => error = code;

        // Saving an empty player record over a camp that holds an egg is refused. The sync reports
        // ACTION_FAILED and disconnects, and both the local game state and the server copy keep
        // the egg.
        GGSaveLoad.SavePlayerData(new SaveData_PlayerData());
        Frames(3);
        Assert.Equal("ACTION_FAILED", error);
        Assert.False(GGSyncManager.Instance.IsConnected());
        Assert.True(SyncData_Level.HasData(GGSyncManager.Instance.GetGameState("Level_Home")));
        Assert.Contains("Egg_Fire", ServerCamp(user));
    }

    [Fact]
    public void SaveSync_ASynchronousFlushWhileAnUpdateAwaitsItsReply_LeavesThatUpdateToItsOwnReply()
    {
        string user = StartSyncing();
        GameHost.Backend.Stop();
        AddEgg();
        // The egg's update goes out while the server is down, so it is still waiting on its reply
        // when the server comes back.
        Frames(30);
        GameHost.Backend.Start();
        GGSyncManager.Instance.QueryAllData();
        bool? flushed = null;
        // The synchronous replace of "_wallet" reports success before any frame passes, so flushed
        // is already true on the next line.
        GGSyncManager.Instance.ApplyActionToGameState(new GGSyncAction(SyncType.Synchronous, new SyncAction_ReplaceFile("_wallet", Currencies.GetWallet().Export())), ok => flushed = ok);
        Assert.True(flushed);
        // The frame limit allows 15 seconds at 30 frames each for the earlier egg update to arrive
        // through its own reply.
        Assert.True(EngineLoop.RunUntil(() => ServerCamp(user).Contains("Egg_Fire"), 30 * 15));
    }

    [Fact]
    public void SaveSync_WithTheServerStopped_WarnsThenTimesOut_RecoversWhenItIsBack_AndGivesUpAFlushItCannotSend()
    {
        string user = StartSyncing();
        var events = new List<string>();
        float stopped = Time.time;
        // Each event is logged with the whole seconds since the stop. The cast truncates, so for
        // example 8.9 seconds is logged as 8.
        GGSyncManager.Instance.OnConnectionWarningEvent += show => events.Add("warning " + show + " " + (int)(Time.time - stopped));
        GGSyncManager.Instance.OnConnectionErrorEvent += reason => events.Add(reason + " " + (int)(Time.time - stopped));
        GameHost.Backend.Stop();
        AddEgg();
        Frames(30 * 15);
        // Within 15 seconds the warning appears at 8, is hidden at 11, and the connection times
        // out at 14.
        Assert.Equal(new[] { "warning True 8", "warning False 11", "CNX_TIMEOUT 14" }, events);
        GameHost.Backend.Start();
        Assert.True(EngineLoop.RunUntil(() => ServerCamp(user).Contains("Egg_Fire"), 100));
        Assert.True(GGSyncManager.Instance.IsConnected());

        // The backend is stopped before an offline start, so the synchronous flush below has no
        // server to reach.
        GameHost.Backend.Stop();
        StartDevice(dataPath, version, false);
        events.Clear();
        GGSyncManager.Instance.OnConnectionErrorEvent += reason => events.Add(reason);
        bool? flushed = null;
        GGSyncManager.Instance.ApplyActionToGameState(new GGSyncAction(SyncType.Synchronous, new SyncAction_ReplaceFile("_wallet", Currencies.GetWallet().Export())), ok => flushed = ok);
        Frames(2);
        // Within two frames the flush reports failure and CNX_GIVEUP is the only connection error
        // raised.
        Assert.False(flushed);
        Assert.Equal(new[] { "CNX_GIVEUP" }, events);
    }
}
