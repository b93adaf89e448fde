/*
 * Boots the game, spawns camp objects with console commands, advances frames, and then asserts on
 * the global object registry DrawnObject.GuidMap. Spawned and Count both query that registry by
 * prefab name. The first test walks one camp through timed spawning, wind drift, clearing of
 * surplus effects, labels that survive a restart, and level goal panels, so each step depends on
 * the state the earlier steps leave behind. The second test fills the board until one cell is left
 * and changes shared spawn definition data only for as long as a try/finally lasts.
 */
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class CampObjectTests : GameTest
{
    /// <summary>
    /// Returns the last match in GuidMap's enumeration order. LINQ Last throws if no object has
    /// that prefab.
    /// </summary>
    static DrawnObject Spawned(string prefab) { return DrawnObject.GuidMap.Values.Last(o => o.Definition.PrefabName == prefab); }

    /// <summary>
    /// Counts the objects whose prefab matches any of the given names. Called with no names, it
    /// returns zero.
    /// </summary>
    static int Count(params string[] prefabs) { return DrawnObject.GuidMap.Values.Count(o => prefabs.Contains(o.Definition.PrefabName)); }

    [Fact]
    public void CampObjects_SpawnOnSchedule_DriftOnTheWind_ClearTooManyEffects_ShowLabels_AndTheLevelShowsItsGoal()
    {
        GameHost.Boot();
        GameHost.Execute("SpawnObjectType Life_Tree_1");
        var tree = Spawned("Life_Tree_1");
        // At 120 frames the first pulse is only part filled, which is why no drop exists yet and
        // the slider sits between 0.4 and 0.8.
        Frames(120);
        Assert.True(tree.HasProgressMeter);
        Assert.Equal(0, Count("Life_Orb_1_Root", "Magic_Coin_1_Root"));
        Assert.InRange(tree.GetProgressBar().ProgressBarSlider.value, 0.4f, 0.8f);
        Frames(180);
        Assert.InRange(Count("Life_Orb_1_Root", "Magic_Coin_1_Root"), 1, 4);
        // The distance is the larger of the X and Y gaps, so every drop must sit one or two cells
        // from the tree. For example, a drop at (tree.X+2, tree.Y-1) gives max(2,1)=2 and passes,
        // while a drop on the tree's own cell gives 0 and fails.
        Assert.All(DrawnObject.GuidMap.Values.Where(o => o.Definition.PrefabName.EndsWith("_1_Root")), o => Assert.InRange(Mathf.Max(Mathf.Abs(o.X - tree.X), Mathf.Abs(o.Y - tree.Y)), 1, 2));

        GameHost.Execute("SpawnObjectType Wind_Cloud");
        var cloud = Spawned("Wind_Cloud");
        float start = cloud.transform.position.x;
        Assert.True(start < 0f);
        Frames(10);
        Assert.True(cloud.transform.position.x > start);
        // TimeScale 100 makes 100 frames cover the cloud crossing the board and the tree using up
        // its charges. It is set back to 1 before the next step so that later frame counts keep
        // their normal meaning.
        GameHost.Execute("TimeScale 100");
        Frames(100);
        Assert.False(cloud.Verify());
        Assert.Equal(0, tree.m_spawnChargesLeft);
        Assert.False(tree.GetComponent<Component_Spawner>().enabled);
        // The tree has no charges left and its spawner is disabled, so the drop count taken here
        // must stay the same over another 100 frames.
        int dropped = Count("Life_Orb_1_Root", "Magic_Coin_1_Root");
        Frames(100);
        Assert.Equal(dropped, Count("Life_Orb_1_Root", "Magic_Coin_1_Root"));
        GameHost.Execute("TimeScale 1");

        var particles = PrefabDB.GetPrefab("ParticleRoot_LevelLootOrb");
        // Fifteen eggs, each carrying the loot orb particle root, each keep their own
        // CriticalMassRemoval.
        var eggs = Enumerable.Range(0, 15).Select(i => DrawnObject.CreateInFreeCell("Egg_Wonder", particles, false, false, false, Vector3.zero)).ToList();
        Frames(1);
        Assert.All(eggs, e => Assert.Single(e.GetComponentsInChildren<CriticalMassRemoval>()));
        // One more egg brings the total to sixteen. The assertion two frames later expects every
        // CriticalMassRemoval in the camp to be gone, not just one.
        DrawnObject.CreateInFreeCell("Egg_Wonder", particles, false, false, false, Vector3.zero);
        Frames(2);
        Assert.Empty(DrawnObject.GuidMap.Values.SelectMany(o => o.GetComponentsInChildren<CriticalMassRemoval>()));

        GameHost.Execute("SpawnObjectType Rock_1");
        GameHost.Execute("SpawnObjectType Coin_Storage_1");
        GameHost.Execute("TimeScale 100");
        Frames(100);
        GameHost.Execute("TimeScale 1");
        Assert.Equal(150, Currencies.CurrencyCaps[CurrencyID.Emblems]);
        Assert.NotNull(Spawned("Rock_1").transform.Find("ParticlesToRemove"));

        var dragon = Monster.Monsters.First();
        dragon.SetLabel("Sparky");
        var label = dragon.GetComponent<Component_ObjectLabel>();
        Assert.Equal("Sparky", label.Text);
        Assert.True(label.GetComponentInChildren<Localization_TextObjectToggler>().transform.position.y > dragon.transform.position.y);
        // Quitting the loop, restarting and booting again reloads the camp from its save. That
        // reload is what lets the label text, the tree's used-up charges and the removal of the
        // rock's particles be checked after reload.
        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Assert.Equal("Sparky", Monster.Monsters.Single(m => m.GUID == dragon.GUID).GetComponent<Component_ObjectLabel>().Text);
        Assert.Equal(0, Spawned("Life_Tree_1").m_spawnChargesLeft);
        Frames(1);
        Assert.Null(Spawned("Rock_1").transform.Find("ParticlesToRemove"));

        GameHost.Execute("SetEnergy 50");
        // The energy is set before entering the next level. The goal panel then reports a count of
        // 1 and the goal's display name.
        PlayNextLevel();
        var goal = Object.FindObjectOfType<Component_ToWinPanel>();
        Assert.Equal("1", goal.m_label_count.text);
        Assert.Equal("Wonder Dragon", goal.m_label_objectName.text);
        GameHost.Execute("WinNextLevel");
        PlayNextLevel();
        // The frame lets the new level's goal panel show its name before the text is read.
        Frames(1);
        Assert.Equal("Wonder Elder", Object.FindObjectOfType<Component_ToWinPanel>().m_label_objectName.text);
    }

    [Fact]
    public void Spawner_APulseThatFindsRoomForOnlyItsFirstObject_StillUsesACharge()
    {
        GameHost.Boot();
        GameHost.Execute("SpawnObjectType Life_Tree_1");
        var tree = Spawned("Life_Tree_1");
        // spawnDef is the definition object that the spawner component holds. The change to
        // SpawnCountPerPulse below therefore applies to that shared object, which is why it is
        // restored in finally.
        var spawnDef = tree.GetComponent<Component_Spawner>().m_spawnDef;
        // Every cell but the one nearest the tree is taken, and each pulse asks for two objects.
        Vector2 room;
        Assert.True(Board.Instance.TryFindFreeCell(tree.X, tree.Y, out room));
        // Each remaining free cell except room is marked as occupied by the tree, so a pulse can
        // place at most one object.
        for (int x = 0; x < Board.WIDTH; x++)
            for (int y = 0; y < Board.HEIGHT; y++)
                if (Board.Instance.IsFree(x, y) && (x != room.x || y != room.y)) Board.Instance.Occupy(x, y, tree);
        var perPulse = spawnDef.SpawnCountPerPulse;
        spawnDef.SpawnCountPerPulse = new RangeI(2, 2);
        try { Frames(400); }
        finally { spawnDef.SpawnCountPerPulse = perPulse; }

        // Only one of the two requested objects found a cell. The charge count still ends at 2, so
        // the pulse used a charge even though it placed fewer objects than it asked for.
        Assert.Equal(1, Count("Life_Orb_1_Root", "Magic_Coin_1_Root"));
        Assert.Equal(2, tree.m_spawnChargesLeft);
    }
}
