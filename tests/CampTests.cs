/*
 * Tests merging, how a camp persists across a restart, the dragon book's ordering and counts, and
 * the two naming dialogs. Def looks up a definition by prefab name. Spawn creates objects straight
 * from a definition. Merge makes the first piece the anchor and the rest its partners, then
 * returns whether the match fired. Each test boots the game first. The restart test quits the
 * engine loop, restarts and boots again so that the camp is read back from its save. The dialog
 * tests drive buttons through the shared Press helper and look popups up by object name.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

public class CampTests : GameTest
{
    static MatchObjectDefinition Def(string prefab) { return MatchObjectDefinition.Definitions[prefab]; }

    static List<DrawnObject> Spawn(string prefab, int count)
    {
        // Every piece is created on cell 6,6 instead of in a free cell, so these objects do not
        // take room from the rest of the camp.
        return Enumerable.Range(0, count).Select(i => DrawnObject.Create(Def(prefab), 6, 6)).ToList();
    }

    static bool Merge(List<DrawnObject> pieces)
    {
        // The first piece starts the match and the rest are its partners, so three pieces give one
        // anchor plus two partners.
        pieces[0].MatchPartners = pieces.Skip(1).ToList();
        return pieces[0].TryActivateMatch();
    }

    [Fact]
    public void Merges_ThreeGiveOneOfTheNextLevel_FiveGiveTwo_AndAnythingElseIsRefused()
    {
        GameHost.Boot();
        // This count, taken before the merge, is checked again at the end. That check shows the
        // merge used up only the three spawned Wonder dragons and no others.
        int before = DrawnObject.DrawnObjectLists[Def("Dragon_Wonder_1")].Count;
        var three = Spawn("Dragon_Wonder_1", 3);
        var five = Spawn("Egg_Gold", 5);
        var spawned = new List<DrawnObject>();
        // OnObjectSpawn is a static event, so the handler is removed in finally to keep it from
        // collecting objects in later tests.
        DrawnObject.OnObjectSpawn += spawned.Add;
        try
        {
            Assert.True(Merge(three));
            // Objects in the ProgressionDupeCase category are filtered out. What remains must be
            // exactly one Dragon_Wonder_2.
            Assert.Equal("Dragon_Wonder_2", Assert.Single(spawned, o => !o.HasCategory(CategoryID.ProgressionDupeCase)).Definition.PrefabName);
            Assert.True(Merge(five));
            // Five Egg_Gold yield two Dragon_Gold_1.
            Assert.Equal(2, spawned.Count(o => o.Definition.PrefabName == "Dragon_Gold_1"));
        }
        finally { DrawnObject.OnObjectSpawn -= spawned.Add; }
        // After the merges none of the eight consumed pieces still verifies.
        Assert.False(three.Concat(five).Any(o => o.Verify()));
        Assert.Equal(before, DrawnObject.DrawnObjectLists[Def("Dragon_Wonder_1")].Count);

        // Two pieces, three Dragon_Gold_1, and a mix of Egg_Fire with Egg_Wonder are each refused.
        // For the mixed group the pieces are checked afterwards and all still exist.
        Assert.False(Merge(Spawn("Dragon_Nature_1", 2)));
        Assert.False(Merge(Spawn("Dragon_Gold_1", 3)));
        var mixed = Spawn("Egg_Fire", 2);
        mixed.AddRange(Spawn("Egg_Wonder", 1));
        Assert.False(Merge(mixed));
        Assert.True(mixed.All(o => o.Verify()));
    }

    [Fact]
    public void Camp_ComesBackAfterARestart_WithNamesAndDiscoveries()
    {
        GameHost.Boot();
        var dragon = Monster.Monsters.First();
        // The name is set directly on the dragon, with quotes, instead of through the rename
        // dialog.
        dragon.FirstName = "\"Sparky\"";
        Merge(DrawnObject.DrawnObjectLists[Def("Dragon_Wonder_1")].ToList());
        // Each object is reduced to "prefab@x,y" and sorted, so the comparison after the restart
        // ignores GUIDs and enumeration order.
        var camp = DrawnObject.GuidMap.Values.Select(o => o.Definition.PrefabName + "@" + o.X + "," + o.Y).OrderBy(s => s).ToList();
        EngineLoop.Quit();

        Restart();
        GameHost.Boot();
        Assert.Equal(camp, DrawnObject.GuidMap.Values.Select(o => o.Definition.PrefabName + "@" + o.X + "," + o.Y).OrderBy(s => s).ToList());
        // After the reload no monster carries the name that was set before quitting.
        Assert.DoesNotContain(Monster.Monsters, m => m.FirstName == "\"Sparky\"");
        Assert.Contains("Dragon_Wonder_1", DiscoveryChain.Discovered);
        Assert.True(DiscoveryChain.IsDiscoveredBreed("Chain/Wonder"));
        Assert.Equal(3, Monster.GetTotalDragonsDiscovered());
    }

    [Fact]
    public void DragonBook_SortsDiscoveredBreedsFirst_CountsLevels_AndKnowsWhatCanMerge()
    {
        GameHost.Boot();
        // The save data marks only Nature as seen, but marks both Wonder and Nature as discovered.
        var book = DragonBookBuilder.BuildBook(new SaveData_DragonBook { seenBreeds = { "Chain/Nature" }, discoveredBreeds = { "Chain/Wonder", "Chain/Nature" } });
        // Wonder and Nature come first and the undiscovered breeds follow.
        Assert.Equal(new[] { "Chain/Wonder", "Chain/Nature", "Chain/Gold", "Chain/Fire" }, book.GetBreeds().Select(b => b.breedId));
        // GetCountPerLevel gives one count per level of the breed, and Take(3) checks the first
        // three levels only.
        Assert.Equal(new[] { 0, 3, 0 }, book.GetCountPerLevel("Chain/Wonder").Take(3));
        Assert.Equal(new[] { 1, 1, 0 }, book.GetCountPerLevel("Chain/Nature").Take(3));
        Assert.Equal(DragonBookItem.MergeInfo.Merge3, book.GetMergeInfo("Dragon_Wonder_1"));
        Assert.Equal(DragonBookItem.MergeInfo.None, book.GetMergeInfo("Dragon_Nature_1"));

        book.AddObj(DrawnObject.Create(Def("Egg_Fire"), 5, 5));
        // Adding a Fire egg to the book moves Chain/Fire ahead of Chain/Gold in the breed order.
        Assert.Equal(new[] { "Chain/Wonder", "Chain/Nature", "Chain/Fire", "Chain/Gold" }, book.GetBreeds().Select(b => b.breedId));
        book.SetSeen("Chain/Fire");
        // The seen set is sorted before it is compared, so its stored order does not matter.
        Assert.Equal(new[] { "Chain/Fire", "Chain/Nature" }, book.GetSaveObj().seenBreeds.OrderBy(s => s));
    }

    [Fact]
    public void RenameDialog_QuotesTheName_RefusesProfanity_AndClosingChangesNothing()
    {
        GameHost.Boot();
        var dragon = Monster.Monsters.First();
        var names = new List<string>();
        // The callback is names.Add, so every time the dialog closes it appends what it reported:
        // the new name, or null.
        PopupManager.Show(new SetDragonNamePopupDefinition(false, dragon, names.Add));
        var dialog = GameObject.Find("ModalSetDragonName").GetComponent<Modal_SetDragonName>();
        Assert.Equal("Rename your dragon", dialog.Header.text);
        Assert.Equal(dragon.FirstName, dialog.NameInputText.text);

        dialog.Input.value = "Sparky";
        Press(dialog, "okayButton");
        // The typed name is stored wrapped in quote marks and reported the same way.
        Assert.Equal("\"Sparky\"", dragon.FirstName);
        Assert.Equal(new[] { "\"Sparky\"" }, names);
        Assert.Null(GameObject.Find("ModalSetDragonName"));

        PopupManager.Show(new SetDragonNamePopupDefinition(false, dragon, names.Add));
        dialog = GameObject.Find("ModalSetDragonName").GetComponent<Modal_SetDragonName>();
        // This name is refused. The dragon keeps its earlier name and a one-button notice explains
        // the refusal.
        dialog.Input.value = "Stupid Head";
        Press(dialog, "okayButton");
        Assert.Equal("\"Sparky\"", dragon.FirstName);
        var notice = GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>();
        Assert.Contains("is not allowed", notice.Body.text);
        Press(notice, "closeButton");
        // The frame is needed before the closed notice disappears from the scene.
        Frames(1);
        Assert.Null(GameObject.Find("Modal_Dialog1ButtonPlain"));

        PopupManager.Show(new SetDragonNamePopupDefinition(false, dragon, names.Add));
        Press(GameObject.Find("ModalSetDragonName").transform, "closeButton");
        Assert.Equal("\"Sparky\"", dragon.FirstName);
        // The two nulls come from the refused attempt and from closing the dialog without a name.
        Assert.Equal(new[] { "\"Sparky\"", null, null }, names);
    }

    [Fact]
    public void FirstDragonDialog_NamesTheDragon_AndARefusedNameBringsTheDialogBack()
    {
        GameHost.Boot();
        var dragon = Monster.Monsters.First();
        // This dialog is created straight from Resources instead of through PopupManager, and
        // ShowFor ties it to the dragon.
        var dialog = Object.Instantiate(Resources.Load<GameObject>("Modal_SetFirstDragonName")).GetComponent<Modal_SetFirstDragonName>();
        dialog.ShowFor(dragon);
        dialog.m_input.value = "Damn";
        // A refused name hides the dialog and leaves FirstName at the definition's name. Pressing
        // the notice's button brings the dialog back.
        Press(dialog, "okayButton");
        Assert.False(dialog.gameObject.activeSelf);
        Assert.Equal(dragon.Definition.Name, dragon.FirstName);
        Press(GameObject.Find("Modal_Dialog1ButtonPlain").transform, "Button");
        Assert.True(dialog.gameObject.activeSelf);

        dialog.m_input.value = "Ember";
        Press(dialog, "okayButton");
        Assert.Equal("\"Ember\"", dragon.FirstName);
        // Accepting the name plays the fireworks once.
        Assert.Equal(1, Globals.Instance.FireworksPlayed);
    }
}
