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
    readonly string facebookId = "fb-" + Guid.NewGuid().ToString("N");
    readonly string otherDevice = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    readonly string version = Application.version;

    static GGCloudSaveManager Cloud { get { return Game.Instance.CloudSaveManager; } }

    /// <summary>Starts the game on the device whose save folder is i_path, logged in to Facebook.</summary>
    void StartDevice(string i_path, string i_version)
    {
        EngineLoop.Quit();
        Restart();
        Application.persistentDataPath = i_path;
        Application.version = i_version;
        FacebookSdk.LogIn(facebookId, "token-" + Path.GetFileName(i_path));
        GameHost.Boot();
        Assert.True(EngineLoop.RunUntil(() => Cloud.isReady, 100));
    }

    static void TapCloudButton() { Singleton<HUD_Button_CloudSettings>.Instance.cloudButton.OnClick(); }

    static void Tap(string i_popup, string i_button) { GameObject.Find(i_popup).transform.Find(i_button).GetComponent<UIButton>().OnClick(); }

    static List<string> LocalCamp() { return DrawnObject.GuidMap.Values.Where(o => !o.Dead).Select(o => o.Definition.PrefabName).OrderBy(p => p).ToList(); }

    static List<string> Camp(string i_json) { return JsonConvert.DeserializeObject<SaveData_PlayerData>(i_json).campObjects.Select(o => o.prefab).OrderBy(p => p).ToList(); }

    string CloudFile(string i_fileId)
    {
        var save = GameHost.Backend.GetCloudSave(facebookId);
        return save != null && save.Data.TryGetValue(i_fileId, out var data) ? GGSaveLoad.Decompress(Convert.FromBase64String(data)) : null;
    }

    static void AddEgg() { DrawnObject.CreateInFreeCell("Egg_Fire", null, false, false, true, Vector3.zero); }

    public override void Dispose()
    {
        Application.version = version;
        GameHost.Backend.Start();
        base.Dispose();
        try { Directory.Delete(otherDevice, true); } catch (IOException) { }
    }

    [Fact]
    public void CloudSave_LinksAndUploadsTheCamp_ASecondDeviceChoosesBetweenTheSaves_AndTheButtonTurnsItOff()
    {
        StartDevice(dataPath, "2.0.0");
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive && !Cloud.isSyncing && CloudFile("Level_Home") != null, 100));
        Assert.Equal(LocalCamp(), Camp(CloudFile("Level_Home")));
        AddEgg();
        Assert.True(EngineLoop.RunUntil(() => Camp(CloudFile("Level_Home")).Contains("Egg_Fire") && !Cloud.HasPending(), 100));
        var firstCamp = LocalCamp();

        StartDevice(otherDevice, "1.0.0");
        var ownCamp = LocalCamp();
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_CloudSaveVersionIncompatible") != null, 100));
        var found = GameObject.Find("Modal_CloudSaveVersionIncompatible").GetComponent<Modal_CloudSaveVersionIncompatible>();
        Assert.Equal(new[] { "2.0.0", "1.0.0" }, new[] { found.m_label_remoteAppVersion.text, found.m_label_localAppVersion.text });
        Assert.StartsWith("Saved on ", found.m_label_dateTime.text);
        Tap("Modal_CloudSaveVersionIncompatible", "KeepLocalSaveButton");
        Frames(1);
        Assert.Null(GameObject.Find("Modal_CloudSaveVersionIncompatible"));
        Tap("Modal_CloudSaveUploadChoice", "KeepLocalButton");
        Frames(2);
        Assert.False(Cloud.isActive);
        Assert.Equal(ownCamp, LocalCamp());
        Assert.Equal(firstCamp, Camp(CloudFile("Level_Home")));

        StartDevice(otherDevice, "2.0.0");
        TapCloudButton();
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Modal_Dialog2Button") != null, 100));
        Tap("Modal_Dialog2Button", "ConfirmButton");
        Assert.True(EngineLoop.RunUntil(() => Cloud.isActive, 100));
        Assert.Equal(firstCamp, LocalCamp());
        Assert.Equal(firstCamp, Camp(File.ReadAllText(Path.Combine(otherDevice, "playerdata.json"))));

        TapCloudButton();
        Assert.False(Cloud.isActive);
        Assert.Equal("Cloud save: off", Singleton<HUD_Button_CloudSettings>.Instance.cloudLabel.text);
    }
}
