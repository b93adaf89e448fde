/*
 * Opens the dragon book from the HUD in a freshly booted camp and checks its chain tabs, power
 * label, item rows, info and rename dialogs, and its merge of three dragons. It also checks
 * closing by button and by the console's back-button command. A second test shows a new breed's
 * badge clearing and being saved once its tab is pressed. It also shows a merge being refused when
 * one of its three dragons is destroyed between asking and confirming.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

public class DragonBookTests : GameTest
{
    static DragonBookView OpenBook()
    {
        Press(InLevel_UIEventHandler.Instance, "DragonBookButton");
        // The book is looked up by object name one frame after the HUD press.
        Frames(1);
        return GameObject.Find("ModalDragonBook_v2").GetComponent<DragonBookView>();
    }

    static Component_NGUI_ModalDialog2Button Question()
    {
        return GameObject.Find("Modal_Dialog2Button").GetComponent<Component_NGUI_ModalDialog2Button>();
    }


    [Fact]
    public void DragonBook_ShowsTheCamp_GivesInfo_MergesThreeFromTheBook_AndTheConsoleBackButtonClosesIt()
    {
        GameHost.Boot();
        Frames(2);
        var book = OpenBook();
        // The fresh camp shows four chain tabs in this order, with Wonder focused and Gold
        // undiscovered. Its three Dragon_Wonder_1 give the power of 21 and a single Merge 3! row.
        Assert.Equal(new[] { "Chain/Wonder", "Chain/Nature", "Chain/Gold", "Chain/Fire" }, book.GetTabs().Select(t => t.id));
        Assert.Equal(DragonBookTabView.State.Focused, book.GetTab("Chain/Wonder").state);
        Assert.Equal(DragonBookTabView.State.Undiscovered, book.GetTab("Chain/Gold").state);
        Assert.Equal("Total Dragon Power: 21", Label(book, "dragonPowerLabel"));
        var items = book.GetItems();
        Assert.Equal(3, items.Length);
        Assert.Equal("Merge 3!", Label(items[0], "mergeButtonLabel"));

        Press(items[0]);
        var info = GameObject.Find("Modal_Dialog1ButtonPlain").GetComponent<Component_NGUI_ModalDialog1ButtonPlain>();
        Assert.Contains("Dragon Power", info.Body.text);
        Press(info, "Button");

        // Renaming through the second item's rename container shows the new name in quotes on that
        // row.
        Press(items[1], "renameContainer");
        var rename = GameObject.Find("ModalSetDragonName").GetComponent<Modal_SetDragonName>();
        rename.Input.value = "Sparky";
        Press(rename, "okayButton");
        Assert.Equal("\"Sparky\"", Label(items[1], "nameLabel"));

        // Confirming the merge turns the three Dragon_Wonder_1 into one Dragon_Wonder_2, empties
        // the item list and closes the book a frame later.
        Press(items[0], "mergeButton");
        Press(Question(), "ConfirmButton");
        Assert.Equal(0, Count("Dragon_Wonder_1"));
        Assert.Equal(1, Count("Dragon_Wonder_2"));
        Assert.Empty(book.GetItems());
        Frames(1);
        Assert.Null(GameObject.Find("ModalDragonBook_v2"));

        OpenBook();
        // The command answers ok: plus its name, and the flag it sets is cleared again once the
        // back press closes the book.
        Assert.Equal("ok: SimulateAndroidBackButtonPress", GameHost.Execute("SimulateAndroidBackButtonPress"));
        Frames(2);
        Assert.Null(GameObject.Find("ModalDragonBook_v2"));
        Assert.False(ConsoleCommands.TEST_SimulateAndroidBackButtonPress);
    }

    [Fact]
    public void DragonBook_ANewBreedGetsABadge_ItsTabSavesItSeen_AndAMergeThatLostAPiecesIsRefused()
    {
        GameHost.Boot();
        Frames(2);
        var book = OpenBook();
        // An Egg_Fire created while the book is open makes the Fire tab Unfocused with a new
        // badge, and the saved seenBreeds does not hold it yet.
        DrawnObject.Create(MatchObjectDefinition.Definitions["Egg_Fire"], 5, 5);
        var fire = book.GetTab("Chain/Fire");
        Assert.Equal(DragonBookTabView.State.Unfocused, fire.state);
        Assert.True(fire.transform.Find("newBadge").gameObject.activeSelf);
        Assert.DoesNotContain("Chain/Fire", GGSaveLoad.LoadDragonBook().seenBreeds);

        // Pressing the tab makes it active, hides its badge and saves the breed as seen.
        Press(fire);
        Assert.Same(fire, book.GetActiveTab());
        Assert.False(fire.transform.Find("newBadge").gameObject.activeSelf);
        Assert.Contains("Chain/Fire", GGSaveLoad.LoadDragonBook().seenBreeds);

        Press(book.GetTab("Chain/Wonder"));
        var errors = new List<string>();
        // Log lines are collected only around the merge attempt, and the finally unhooks the
        // handler even if a press throws.
        Debug.Logged += errors.Add;
        try
        {
            Press(book.GetItems()[0], "mergeButton");
            // One of the three dragons is destroyed after the merge question opens, so confirming
            // finds 2 of 3, logs that error and changes nothing.
            DrawnObject.GuidMap.Values.Last(o => o.Definition.PrefabName == "Dragon_Wonder_1").DestroyDrawnObject();
            Press(Question(), "ConfirmButton");
        }
        finally { Debug.Logged -= errors.Add; }
        Assert.Contains(errors, e => e.Contains("List of dragons to match is not the right size: 2 of expected 3"));
        Assert.Equal(2, Count("Dragon_Wonder_1"));
        Assert.Equal(0, Count("Dragon_Wonder_2"));

        Press(book, "closeButton");
        Frames(1);
        Assert.Null(GameObject.Find("ModalDragonBook_v2"));
    }
}
