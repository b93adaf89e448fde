/*
 * Keeps a dragon book screen in step with the live game objects. The constructor loads the saved
 * book, or builds and saves a first one, then fills the tabs and subscribes to the static
 * DrawnObject spawn, alive, merge-start and destroy events. Those handlers add objects to the book
 * or remove them from it, and a newly discovered breed refreshes every tab. Show and the tab
 * switch rebuild the item list of the focused tab, and the item views call back into info, rename
 * and merge handlers. Destroy must be called to unsubscribe, because the static events keep this
 * controller reachable until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;


namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookController
    {
        DragonBook book;
        /// <summary>
        /// Edge sprite shown across the item area for the focused breed, chosen by rarity in
        /// OnSwitchTab. Only these four rarities are mapped, so any other rarity makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<RarityID, string> stripSpriteRarity = new Dictionary<RarityID, string>
        {
            {RarityID.Common, "DragonBookTabBronzeEdge"},
            {RarityID.Premium, "DragonBookTabGoldEdge"},
            {RarityID.Event, "DragonBookTabGoldEdge"},
            {RarityID.Rare, "DragonBookTabSilverEdge"}
        };
        readonly Dictionary<RarityID, string> tabSpriteRarity = new Dictionary<RarityID, string>
        {
            {RarityID.Common, "DragonBookTabBronze"},
            {RarityID.Premium, "DragonBookTabGold"},
            {RarityID.Event, "DragonBookTabGold"},
            {RarityID.Rare, "DragonBookTabSilver"}
        };
        /// <summary>
        /// Breed name colour on a tab: white on the bronze Common tab, dark grey on the gold and
        /// silver ones.
        /// </summary>
        readonly Dictionary<RarityID, Color> breedNameColorRarity = new Dictionary<RarityID, Color>
        {
            {RarityID.Common, Color.white},
            {RarityID.Premium, new Color(0.2f, 0.2f, 0.2f)},
            {RarityID.Event, new Color(0.2f, 0.2f, 0.2f)},
            {RarityID.Rare, new Color(0.2f, 0.2f, 0.2f)}
        };

        DragonBookView view;

        public DragonBookController(DragonBookView view)
        {
            var saveObj = GGSaveLoad.LoadDragonBook();

            if( saveObj == null )
                saveObj = PersistDragonBookFirstTime();

            this.book = DragonBookBuilder.BuildBook(saveObj);
            this.view = view;

            var breeds = book.GetBreeds();
            // Tabs are paired with breeds by index in UpdateTabViews, so the view must return no
            // more tabs than GetBreeds returns breeds, in the same order.
            var tabs = this.view.InitTabs(book.breedCount);

            UpdateTabViews(tabs, breeds);

            // Each handler added here is removed in Destroy. Spawn and become-alive share one
            // path, while merge start and destroy both take the object out of the book.
            DrawnObject.OnBecomeAlive += OnObjBecomeAlive;
            DrawnObject.OnObjectDestroy += OnObjDestroy;
            DrawnObject.OnObjectSpawn += OnObjSpawn;
            DrawnObject.OnMergeStart += OnMergeStart;
        }

        public void Destroy()
        {
            DrawnObject.OnBecomeAlive -= OnObjBecomeAlive;
            DrawnObject.OnObjectDestroy -= OnObjDestroy;
            DrawnObject.OnObjectSpawn -= OnObjSpawn;
            DrawnObject.OnMergeStart -= OnMergeStart;
        }

        public void Show()
        {
            view.SetStats(DrawnObject.TotalDragonPower, Monster.GetTotalDragonsDiscovered());

            // With no focused tab, the first Unfocused tab is focused. Undiscovered tabs are
            // skipped, so if no breed is discovered yet, no tab is focused and no items are drawn.
            if (view.GetActiveTab() == null)
            {
                var inactiveTab = view.GetTabs().FirstOrDefault(tv => tv.state == DragonBookTabView.State.Unfocused);
                if(inactiveTab != null)
                    OnSwitchTab(inactiveTab);
            }

            var currentTab = view.GetActiveTab();
            
            if (currentTab != null)
            {
                var items = book.GetItems(currentTab.id);
                var itemViews = view.RefreshItems(items.Count);
                UpdateItemViews(items, itemViews);
            }

            //update tabs
            UpdateTabViews(view.GetTabs(), book.GetBreeds());

            // The analytics key is the part of the breed id after its last "/". For "x/y/Fire"
            // LastIndexOf gives 3, and Substring(4) gives "Fire". Without a "/", -1 + 1 = 0 keeps
            // the whole id. Keys must stay unique after trimming, because ToDictionary throws on a
            // duplicate.
            GGAnalyticsHelper.SendDragonBookEvent( book.GetBreeds().ToDictionary( e => e.breedId.Substring( e.breedId.LastIndexOf( "/" ) + 1 ), e => book.GetCountPerLevel( e.breedId ) ) );
        }

        /// <summary>
        /// views comes from RefreshItems(items.Count), so both arrays have the same length, and
        /// item i drives view i.
        /// </summary>
        void UpdateItemViews(List<DragonBookItem> items, DragonBookItemView[] views)
        {
            // Cleared first so each GetMergeInfo below is computed from the book's current
            // contents rather than a stale result.
            book.ClearMergeInfoCache();
            for (var i = 0; i < views.Length; i++)
            {
                var view = views[i];
                var item = items[i];

                item.merge = book.GetMergeInfo( item.prefab );
                view.breedRarity = book.GetBreed(item.breedId).rarity;

                view.SetRarityFrame( view.breedRarity );

                view.Init(item.guid, OnInfo, OnMerge, OnRename);
                view.SetIcon(item.prefab, item.type);
                // The button label shows 3 only for Merge3. None and Merge5 both show 5, but for
                // None the button is hidden below.
                view.SetTexts(item.name, item.level, item.dragonPower, item.merge == DragonBookItem.MergeInfo.Merge3 ? 3 : 5);
                view.SetLevelVisibility(item.type == DragonBookItem.Type.Dragon);
                // SetMergeButtonVisibility also toggles the dragon power container.
                // SetDragonPowerVisibility must come after it, because the later call decides:
                // power shows only for dragons that have no merge available.
                view.SetMergeButtonVisibility(item.merge != DragonBookItem.MergeInfo.None);
                view.SetRenameVisibility(item.type == DragonBookItem.Type.Dragon);
                view.SetDragonPowerVisibility(item.type == DragonBookItem.Type.Dragon && item.merge == DragonBookItem.MergeInfo.None);

                
                // Only the first item view gets gyro textures, and only on devices that report a
                // gyroscope.
                if (i == 0 && SystemInfo.supportsGyroscope)
                {
                    this.view.UpdateGyroTextures(views[i]);
                }
            }
        }

        void UpdateTabViews(DragonBookTabView[] tabs, DragonBookTab[] breeds)
        {
            // Read before the loop so the focused tab stays Focused. Every other tab gets
            // Undiscovered or Unfocused from its breed.
            var currentActiveTab = view.GetActiveTab();
            book.ClearMergeInfoCache();
            for (var i = 0; i < tabs.Length; i++)
            {
                var breed = breeds[i];
                var tab = tabs[i];
                
                //Set the value of each tab with the breeds from the game data
                var items = book.GetItems(breed.breedId);
                tab.Init(breed.breedId, OnSwitchTab);
                tab.SetIcon(breed.prefab);
                tab.SetBorder(GetBorderSpriteName(breed.rarity));
                tab.SetEventBadge( breed.rarity == RarityID.Event );
                // The "new" badge shows for a breed that is discovered but not yet opened.
                // OnSwitchTab clears it by marking the breed seen.
                tab.SetNewBadge(!breed.isSeen && breed.isDiscovered);
                tab.SetBreed(breed.breedName, breedNameColorRarity[breed.rarity]);
                tab.SetItemCount(items.Count);
                tab.SetDragonPower(items.Sum(e => e.dragonPower));
                tab.SetIsMergeable(items.Any(CanMerge));
                tab.SetState(tab != currentActiveTab ? GetTabState(breed) : DragonBookTabView.State.Focused);
            }
        }

        /// <summary>
        /// With PreferDragonMerge5 set, only a five-piece merge counts, so a breed with only Merge3
        /// items shows no merge indicator. Otherwise any merge counts.
        /// </summary>
        bool CanMerge( DragonBookItem value ) {
            var mergeInfo = book.GetMergeInfo( value.prefab );
            return Game.PreferDragonMerge5 ? mergeInfo == DragonBookItem.MergeInfo.Merge5 : mergeInfo != DragonBookItem.MergeInfo.None;
        }

        string GetStripSpriteName(RarityID rarity)
        {
            return stripSpriteRarity[rarity];
        }

        string GetBorderSpriteName(RarityID rarity)
        {
            return tabSpriteRarity[rarity];
        }

        DragonBookTabView.State GetTabState(DragonBookTab breed)
        {
            if(!breed.isDiscovered)
                return DragonBookTabView.State.Undiscovered;
            return DragonBookTabView.State.Unfocused;
        }

        /// <summary>
        /// Tapping the focused tab does nothing. view.SwitchTab may refuse the switch, so the items
        /// are rebuilt only when the returned tab is the tapped one.
        /// </summary>
        void OnSwitchTab(DragonBookTabView tab)
        {
            if (tab == view.GetActiveTab())
                return;

            var focusedTab = view.SwitchTab(tab);

            if (focusedTab == tab)
            {
                //Set the value of each item view with the item data
                var items = book.GetItems(tab.id);
                var itemViews = view.RefreshItems(items.Count);

                //Update full texture area for the tab
                var breed = book.GetBreed(focusedTab.id);
                view.SetStrip(GetStripSpriteName(breed.rarity));

                // The first visit to a breed marks it seen and saves the book right away, so the
                // badge stays cleared after a reload.
                if (!breed.isSeen)
                {
                    book.SetSeen(breed.breedId);
                    focusedTab.SetNewBadge(false);
                    PersistDragonBook();
                }

                UpdateItemViews(items, itemViews);
            }
        }

        void OnRename(DragonBookItemView obj)
        {
            // AsMonster is null for non-monster objects such as eggs, so the rename is ignored for
            // them, just as it is for objects that fail Verify.
            var monster = DrawnObject.GuidMap[obj.id].AsMonster;
            if (monster == null || !monster.Verify())
                return;

            PopupManager.Show(new SetDragonNamePopupDefinition(false, monster, name =>
            {
                // An empty or null name from the popup leaves both the book item and the label
                // unchanged.
                if (!string.IsNullOrEmpty(name))
                {
                    var item = book.GetItem(obj.id);
                    item.name = name;

                    obj.SetName(name);
                }
            }));
        }

        void OnMerge(DragonBookItemView obj)
        {
            GGAnalyticsHelper.SendUIEvent("InGame", "Merge");
            var data = book.GetItem(obj.id);
            // Merge5 gives 5 and any other merge info gives 3. The number fills {N} in both the
            // title and the body.
            var numToMerge = data.merge == DragonBookItem.MergeInfo.Merge5 ? 5 : 3;
            var title = ScriptLocalization.Script.MergeN.Replace("{N}", numToMerge.ToString());
            var body = ScriptLocalization.Script.Dialog_ConfirmMerge_Body.Replace( "{N}", numToMerge.ToString() );
            body = body.Replace("{PLURAL}", MatchObjectDefinition.Definitions[data.prefab].NamePlural);
            var doMergeStr = ScriptLocalization.Script.Button_Merge;
                            
            // The confirm action captures the book item from the time of the tap. MergeConfirmed
            // then works from that item's guid and merge info.
            PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(title, body, doMergeStr, ScriptLocalization.Script.Button_Cancel, () => MergeConfirmed(data), null, null, true, true, MatchObjectDefinition.Definitions[data.prefab]));
        }

        /// <summary>
        /// Gathers the core object and enough mergeable partners of the same definition, takes them
        /// out of the book, refreshes the open list, then starts the match on the core.
        /// </summary>
        void MergeConfirmed( DragonBookItem data )
        {
            // The queued dragon book popup is removed so it does not come back while the merge
            // plays out.
            PopupManager.RemoveFromQueue( "ModalDragonBook_v2" );

            var core = DrawnObject.GuidMap[data.guid];
            var mergeCount = data.merge == DragonBookItem.MergeInfo.Merge5 ? 5 : 3;

            // The core counts as one piece. For Merge5 the loop adds partners until there are 5
            // pieces, so 4 partners, and for Merge3 it stops after 2.
            var pieces = new List<DrawnObject> { core };
            var def = MatchObjectDefinition.Definitions[data.prefab];

            foreach (var obj in DrawnObject.DrawnObjectLists[def])
            {
                if (obj == core || !obj.IsMergeableFromDragonBookUI( ))
                    continue;

                pieces.Add(obj);

                if (core.MatchPartners == null)
                    core.MatchPartners = new List<DrawnObject>();

                core.MatchPartners.Add(obj);

                if (pieces.Count == mergeCount)
                    break;
            }

            // If not enough mergeable partners are found, an error message is shown and nothing is
            // removed from the book.
            if (pieces.Count != mergeCount)
            {
                GuiManager.ErrorMessage("List of dragons to match is not the right size: " + pieces.Count + " of expected " + mergeCount);
                return;
            }

            // Pieces leave the book before the list is rebuilt, so the refreshed views no longer
            // show them.
            foreach (var obj in pieces)
            {
                book.RemoveObj(obj);
            }

            var lastViewActive = view.gameObject.activeSelf;
            if (lastViewActive) {

                var tab = view.GetActiveTab();
                if (tab != null) {

                    var items = book.GetItems(tab.id);
                    var itemViews = view.RefreshItems(items.Count);
                    UpdateItemViews(items, itemViews);
                }
            }

            // Monsters among the pieces are ejected from their homes before TryActivateMatch runs
            // on the core.
            foreach (var awakeObj in pieces.OfType<Monster>())
            {
                awakeObj.TryEjectFromHome();
            }

            core.TryActivateMatch();
        }

        void OnInfo(DragonBookItemView obj)
        {
            var drawnObject = DrawnObject.GuidMap[obj.id];
            var def = drawnObject.Definition;
            if (!drawnObject.Verify())
                return;

            var bodyText = string.Empty;

            // The [rrggbb]...[-] pairs are NGUI colour tags. {0} in the level template is replaced
            // with the visible level, and power and camp actions are added on their own lines.
            if (def.IsAMonsterDef) {
                bodyText += "[5959b5]" + ScriptLocalization.Script.ObjectLevelLabel_WithNumber + "[-] (" + def.ChainName + ")\n";
                bodyText = bodyText.Replace("{0}", drawnObject.Definition.VisibleLevel.ToString());
                bodyText += ScriptLocalization.Script.DragonPower + ": [008040]" + def.AsMonsterDef.DragonPower + "[-]\n";
                bodyText += ScriptLocalization.Script.CampActionsLabel + ": [b02e36]" + def.AsMonsterDef.WorkCapacity + "[-]";

            } else {
                // Objects that are not monsters show only their short description.
                bodyText = def.DescriptionShort_Base;
            }

            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(drawnObject.IsAMonster ? 
                drawnObject.AsMonster.FirstName : drawnObject.Definition.Name, bodyText, ScriptLocalization.Script.Button_Okay, 
                true, def ));
        }

        /// <summary>
        /// Builds the first save. Discovered breeds are the distinct chain ids of all objects
        /// present now. Breeds that DiscoveryChain already counts as discovered start as seen, so
        /// they show no "new" badge.
        /// </summary>
        SaveData_DragonBook PersistDragonBookFirstTime()
        {
            var allDiscoveredChains = DragonBookBuilder.GetAllObjs().Select(obj => obj.Definition.ChainLocID).Distinct();
            
            var saveObj = new SaveData_DragonBook
            {
                seenBreeds = GameData.breeds.Where(b => DiscoveryChain.IsDiscoveredBreed(b.id)).Select(b => b.id).ToList(),
                discoveredBreeds = allDiscoveredChains.ToList()
            };
            GGSaveLoad.SaveDragonBook(saveObj);
            return saveObj;
        }

        void PersistDragonBook()
        {
            var saveObj = book.GetSaveObj();
            GGSaveLoad.SaveDragonBook(saveObj);
        }

        #region Listeners

        void OnObjBecomeAlive(DrawnObject obj)
        {
            OnObjSpawn(obj);
        }

        void OnMergeStart(DrawnObject obj)
        {
			// Only objects the book accepts are removed when a merge starts. OnObjDestroy removes
			// without this check.
			if (book.IsValidObj (obj)) {
				book.RemoveObj (obj);
			}
        }

        void OnObjSpawn(DrawnObject obj)
        {
            var breedId = DragonBook.GetBreedId(obj);
            var prevBreed = book.GetBreed(breedId);

            // Objects whose breed id matches no breed in the book are ignored.
            if (prevBreed == null)
                return;
            var prevDiscovered = prevBreed.isDiscovered;

            var newObj = book.AddObj(obj);

            if (newObj == null)
                return;

            // Read again from the same breed object after AddObj, so a change made by AddObj shows
            // up as a false-to-true transition here.
            var newDiscovered = prevBreed.isDiscovered;

            if (!prevDiscovered && newDiscovered)
            {
                // The tab of a newly discovered breed gets the badge and leaves the Undiscovered
                // state, then all tabs are refreshed and the book is saved.
                var tab = view.GetTab(prevBreed.breedId);
                tab.SetNewBadge(true);
                tab.SetState(DragonBookTabView.State.Unfocused);

                UpdateTabViews(view.GetTabs(), book.GetBreeds());
                PersistDragonBook();
            }
        }

        void OnObjDestroy(DrawnObject obj)
        {
            book.RemoveObj(obj);
        }

        #endregion

    }
}
