/*
 * Gives every test class a common base: each instance points the persisted-data path at a new temp
 * folder, then returns the process to a just-started state before the test runs. Restart shuts
 * down the service locator and resets the engine loop. It then clears or nulls the statics that
 * would otherwise carry from one test into the next, mostly by reflection on private fields. The
 * helpers drive the game as a player would: they press buttons by child name, find screens, read
 * labels and the saved currency balance, and tick frames. Dispose stops the loop, shuts the
 * services down and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own save folder and a fresh engine and service locator.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A GUID in "N" form makes the folder name unique to each test instance, so one test never
    /// reads another's saves.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Set before Restart, so that anything the restart or the later boot writes lands in this
        // test's folder.
        Application.persistentDataPath = dataPath;
        Restart();
    }

    /// <summary>
    /// What a new start of the program clears: the services and the statics that live as long as
    /// the process (the error codes the services register, the popup queue, the camp's objects).
    /// </summary>
    protected static void Restart()
    {
        // Services go first, then the loop is reset, then the statics are cleared. Subclasses also
        // call Restart mid-test to simulate a relaunch, so it leaves the files in dataPath
        // untouched.
        ServiceLocator.Shutdown();
        EngineLoop.Reset();
        // Registered error codes sit in a private static dictionary; clearing it and resetting the
        // started flag lets the services register them again on the next boot.
        var repository = typeof(GGErrorRepository);
        ((System.Collections.IDictionary)repository.GetField("errorRepo", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        repository.GetField("flagStarted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        ((System.Collections.IList)typeof(BrataRen.MergeDragons.UI.PopupManager).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        DrawnObject.GuidMap.Clear();
        DrawnObject.DrawnObjectLists.Clear();
        DrawnObject.CategoryObjects.Clear();
        Monster.Monsters.Clear();
        BrataRen.MergeDragons.Saving.DiscoveryChain.Discovered.Clear();
        Stubs.Sdk.FacebookSdk.LogOut();
        // Each named field goes back to its type's default, so these managers start as if they had
        // never been initialised.
        ResetStatics(typeof(GGEventManager), "eventFetchStatus", "eventDefinition", "eventApi", "retry", "_lastWaitAndFetchTime");
        ResetStatics(typeof(BrataRen.MergeDragons.Goals.GameActionHandler), "OnAction");
        ResetStatics(typeof(GGTimedEventOfferManager), "_timedEventOffer");
        ResetStatics(typeof(AssetMap), "_loadState", "_assetMap", "_assetDictionary");
        ResetStatics(typeof(LevelDataManager), "levelData");
        ResetStatics(typeof(DrawnObject), "s_cheatDragonPower");
        ((System.Collections.IDictionary)typeof(BrataRen.MergeDragons.DragonBook.DragonBook).GetField("MERGE_INFO_CACHE", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        ResetStatics(typeof(AssetBundleUtility), "_endpointUrl", "_bakedAssetMap", "_bakedAssetBundleNames");
        AssetBundle.UnloadAllAssetBundles(false);
        ResetStatics(typeof(BrataRen.MergeDragons.BrataRen.Framework.Wellezo.WellezoCRMServiceForOffer), "_instance");
        ResetStatics(typeof(Component_NGUI_CRMOfferMenu), "s_menu", "s_menuTransitionScript", "s_grid");
        Component_NGUI_CRMOfferMenu.SceneChangeCleanup();
        // Child mode is read back from the saved preference, as a launch would do, instead of
        // being kept from the previous test.
        MergeDragonsAppConfig.CHILD_MODE_ON = PlayerPrefs.GetInt("child_mode_on", 0) == 1;
        // Off by default, so store purchases end incomplete until a test turns this on.
        UnityEngine.Purchasing.UnityPurchasing.TestCompletesPurchases = false;
        GGEggBankManager.CollectedEggs.Clear();
        GGEggBankItemDropManager.MysteryEggLoots.Clear();
        foreach (var table in new[] { "DropChances", "EggContent" })
            ((System.Collections.IDictionary)typeof(GGEggBankItemDropManager).GetField(table, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        ((System.Collections.IDictionary)typeof(GGDecisionEggManager).GetField("_eggContentCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        GGDecisionEggManager.SelectedSlot = EggContentSlot.None;
        // The Updated delegates get an empty action instead of null, which drops any handlers that
        // earlier tests' objects subscribed.
        foreach (var type in new[] { typeof(GGEggBankManager), typeof(GGDecisionEggManager) })
            type.GetField("Updated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (Action)(() => { }));
    }

    /// <summary>
    /// Looks up each field as static, public or not, and writes its default: a new zeroed instance
    /// for value types, null otherwise. A misspelled name yields a null field, and the SetValue
    /// call then throws.
    /// </summary>
    static void ResetStatics(Type type, params string[] fields)
    {
        foreach (var name in fields)
        {
            var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
    }

    /// <summary>A tap on a screen's button: its child by that name, or the screen itself.</summary>
    protected static void Press(Component view, string button = null)
    {
        (button == null ? view.transform : view.transform.Find(button)).GetComponent<UIButton>().OnClick();
    }

    /// <summary>A screen open by that name, or null.</summary>
    protected static T Screen<T>(string name) where T : Component
    {
        // Returns null when no object of that name is found, so tests can assert that a screen has
        // closed.
        var go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    /// <summary>
    /// Reads the text of the UILabel on the named child; that child must exist.
    /// </summary>
    protected static string Label(Component view, string name)
    {
        return view.transform.Find(name).GetComponent<UILabel>().text;
    }

    /// <summary>The saved balance of the currency.</summary>
    protected static int Balance(CurrencyID i_id)
    {
        // Reads the game database under "md__currency_" plus the enum name, so it reflects what
        // was stored, not an in-memory figure.
        return GGServices.GetDB().GetInt("md__currency_" + i_id);
    }

    protected static int Count(string prefab)
    {
        // Counts every object in the GUID map with that prefab, including dead ones.
        return DrawnObject.GuidMap.Values.Count(o => o.Definition.PrefabName == prefab);
    }

    protected static void Frames(int count)
    {
        // Each tick advances the loop by GameHost.FrameSeconds, so Frames(40) moves game time
        // forward by forty of those steps.
        for (int i = 0; i < count; i++) EngineLoop.Tick(GameHost.FrameSeconds);
    }

    /// <summary>The HUD's world map button, then the map's play button: the highest unlocked level, for its energy.</summary>
    protected static void PlayNextLevel()
    {
        // Needs the HUD handler instance to exist, which means a booted game.
        Press(InLevel_UIEventHandler.Instance, "WorldMapButton");
        Press(WorldMap_UIEventHandler.Instance.LevelInfoPanelScript, "PlayButton");
    }

    public virtual void Dispose()
    {
        // The loop is quit before the services shut down. The folder is deleted last; an
        // IOException there is ignored, so a file still held open does not fail the test.
        EngineLoop.Quit();
        ServiceLocator.Shutdown();
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
