/*
 * Asset bundle tests that boot the game and check four things: spawning a bundled object loads its
 * bundle, bundles load with their dependencies, hand out assets and unload, the asset map comes
 * from a newer remote folder and then from the cache or the built-in map, and a bundle requested
 * during another batch reaches both callers. Boot restarts the game and waits for the asset map,
 * and Load waits for one batch's completion callback. The log list subscribes to Debug.Logged in
 * the constructor and unsubscribes in Dispose, so it holds only this test's lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class AssetBundleTests : GameTest
{
    /// <summary>
    /// The second test searches these lines for the per-bundle results, such as "source=remote".
    /// </summary>
    readonly List<string> log = new List<string>();

    public AssetBundleTests() { Debug.Logged += log.Add; }

    /// <summary>
    /// RunUntil must see AssetMap.IsLoaded within its limit of 100, or the test fails here. The
    /// cast to the concrete service gives the tests IsAssetBundleLoaded and UnloadAssetBundle.
    /// </summary>
    static AssetBundleService Boot()
    {
        Restart();
        GameHost.Boot();
        Assert.True(EngineLoop.RunUntil(AssetMap.IsLoaded, 100));
        return (AssetBundleService)GGServices.GetAssetBundleService();
    }

    /// <summary>
    /// loaded stays null until the completion callback assigns the result, so "not null" marks the
    /// batch as done. The returned dictionary is keyed by bundle name and includes any dependencies
    /// loaded with the bundle.
    /// </summary>
    static Dictionary<string, AssetBundle> Load(AssetBundleService bundles, string bundle)
    {
        Dictionary<string, AssetBundle> loaded = null;
        bundles.LoadAssetBundlesAsync(new List<string> { bundle }, null, (b, error) => loaded = b);
        Assert.True(EngineLoop.RunUntil(() => loaded != null, 100));
        return loaded;
    }

    [Fact]
    public void SpawnObjectType_LoadsABundledObjectThroughItsBundle_AndBundlesLoadWithTheirDependenciesHandOutAssetsAndUnload()
    {
        var bundles = Boot();
        // With no remote folder set, the built-in asset map is used, and its version is 1.
        Assert.Equal(1, AssetMap.GetVersion());
        Assert.Equal("ok: SpawnObjectType", GameHost.Execute("SpawnObjectType Dragon_Event_1"));
        Assert.True(EngineLoop.RunUntil(() => Count("Dragon_Event_1") == 1, 100));
        // Spawning the object loaded event_shared, the bundle the map gives for Dragon_Event_1.
        Assert.True(bundles.IsAssetBundleLoaded("event_shared"));

        // Level_Event is not in PrefabDB until its bundle loads, and loading level_event also
        // brings in event_shared, its dependency.
        Assert.Null(PrefabDB.GetPrefab("Level_Event"));
        Assert.Equal(new[] { "event_shared", "level_event" }, Load(bundles, "level_event").Keys.OrderBy(k => k));
        Assert.Equal("Level_Event", PrefabDB.GetPrefab("Level_Event").name);
        // Unloading level_event removes only that bundle's asset; event_shared stays loaded, so
        // Dragon_Event_1 can still be fetched.
        bundles.UnloadAssetBundle("level_event");
        Assert.Null(bundles.GetAsset<GameObject>("Level_Event"));
        Assert.NotNull(bundles.GetAsset<GameObject>("Dragon_Event_1"));
    }

    [Fact]
    public void AssetMap_IsTheRemoteOneWhenNewer_ThenTheCachedOne_ThenTheBuiltInOne_AndOnlyBakedBundlesWithTheSameCrcLoadFromFile()
    {
        // The remote folder's version/<app version> file gives map version 5. Map 5 lists
        // event_shared with crc 7 and level_event with crc 0, which depends on event_shared, and
        // only event_shared's file is placed on the server.
        var folder = Path.Combine(dataPath, "cdn", "Android");
        Directory.CreateDirectory(Path.Combine(folder, "version"));
        Directory.CreateDirectory(Path.Combine(folder, "5"));
        File.WriteAllText(Path.Combine(folder, "version", Application.version), "5");
        File.WriteAllText(Path.Combine(folder, "5", "assetmap_a.json"), "{'version':5,'bundles':[" +
            "{'name':'event_shared','crc':7,'bytes':10,'assets':['Dragon_Event_1'],'deps':[]}," +
            "{'name':'level_event','crc':0,'bytes':10,'assets':['Level_Event'],'deps':['event_shared']}]}");
        File.WriteAllText(Path.Combine(folder, "5", "event_shared"), "Dragon_Event_1");
        // Points the host's asset server at the cdn folder before the game boots.
        GameHost.Assets.Folder = Path.Combine(dataPath, "cdn");
        GameHost.Assets.Start();
        // The game gives the map's version one second; the process's first request, slow to set up, goes first.
        using (var http = new System.Net.Http.HttpClient()) http.GetAsync(GameHost.Assets.Url).Wait();
        // The finally block clears Folder even when an assertion fails, so later boots have no
        // remote source.
        try
        {
            var bundles = Boot();
            Assert.Equal(5, AssetMap.GetVersion());
            // Event_Token is missing from map 5, so the map has no bundle info for it.
            Assert.Null(bundles.GetBundleInfoForAsset("Event_Token"));
            Load(bundles, "level_event");
            // event_shared, which changed crc, comes from the server; level_event is read from the
            // game's own files, as the log lines show.
            Assert.Contains(log, l => l.Contains("{bundle=event_shared, source=remote, success=True}"));
            Assert.Contains(log, l => l.Contains("{bundle=level_event, source=file, success=True}"));

            // The remote folder now offers map 4, which is older than the cached map 5, so map 5
            // stays.
            File.WriteAllText(Path.Combine(folder, "version", Application.version), "4");
            Boot();
            Assert.Equal(5, AssetMap.GetVersion());
        }
        finally { GameHost.Assets.Folder = null; }
        // With no remote folder, the cached map 5 is still used; ClearCache removes it, and the
        // next boot falls back to built-in version 1.
        Boot();
        Assert.Equal(5, AssetMap.GetVersion());
        AssetBundleUtility.ClearCache();
        Boot();
        Assert.Equal(1, AssetMap.GetVersion());
    }

    [Fact]
    public void ABundleAskedForAgain_WhileTheBatchThatLoadedItWaitsOnAnother_IsHandedToTheSecondRequestToo()
    {
        var bundles = Boot();
        AssetBundle shared = null;
        bool asked = false;
        // When the first batch starts on level_event, its dependency event_shared is loaded and the batch still waits.
        bundles.LoadAssetBundlesAsync(new List<string> { "level_event" }, (progress, bytes, name) =>
        {
            // The asked flag lets the progress callback issue the second request only once, on its
            // first report for level_event.
            if (name != "level_event" || asked) return;
            asked = true;
            // This second request asks for event_shared by itself; its callback's second argument
            // is the loaded bundle.
            bundles.LoadAssetBundleAsync("event_shared", null, (bundle, loaded) => shared = loaded);
        }, null);
        Assert.True(EngineLoop.RunUntil(() => bundles.IsAssetBundleLoaded("level_event"), 100));
        // If the second callback never runs, shared stays null and ?. turns this into a failed
        // assertion instead of an exception.
        Assert.Equal("event_shared", shared?.name);
    }

    public override void Dispose()
    {
        // Unsubscribing here stops later tests' log lines from being added to this instance's
        // list.
        Debug.Logged -= log.Add;
        base.Dispose();
    }
}
