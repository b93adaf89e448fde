/*
 * Drives the victory chest room and the confirmation panel for a single chest. The panel reads the
 * chest at chestIndex from VictoryChestManager.chestsInventory and shows widgets for its state:
 * Locked, Unlocking or Ready. Pressing its button in Locked or Unlocking spends premium currency
 * to open the chest at once. Pressing it in Ready collects the chest. Collecting builds save data
 * for the chest, then hands it home as a reward or drops it at screen centre, tells the manager,
 * and closes both panel and room. The room component keeps a static Instance, set on enable, so
 * CloseWindow can reach it. It redraws every chest item whenever the manager raises UpdatedChests.
 */
using UnityEngine;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// Confirmation panel for one chest; every method reads the chest fresh from the inventory by
    /// chestIndex rather than caching it.
    /// </summary>
    public class Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem : MonoBehaviour
    {
        public UILabel labelName;
        public UILabel labelReadyIn;
        public UILabel labelProgress;
        public UILabel labelOpenNow;
        public UILabel labelGemCost;
        public UILabel labelOtherUnlockInProgress;

        public UISprite gem;
        public UIButton buttonBuy;
        public UIButton buttonCollect;
        public UISprite progressBarBGDark;
        public UISprite progressBarBGLight;
        public UISprite progressBarUnlocking;
        public UISprite progressBarReady;

        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;

        /// <summary>
        /// Index into VictoryChestManager.chestsInventory; it must be in range before OnEnable or
        /// Update run, since both index with it.
        /// </summary>
        public int chestIndex;

        public Component_NGUI_UITransition transitioner;
        public Component_NGUI_UITransition transitionerForChestRoom;
        public UISlider slider;

        /// <summary>
        /// Redraws the chest each time the panel is enabled, so the state shown matches the
        /// inventory at that moment.
        /// </summary>
        public void OnEnable()
        {
            SetChest();
            buttonCollect.GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Script.Chest_Room_Collect;
        }

        /// <summary>
        /// Locked look: dark bar background, the note about another unlock in progress, and the buy
        /// button with its gem icon; no ready-in label.
        /// </summary>
        private void SetLockedState()
        {
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(true);
            labelProgress.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(true);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(false);
            labelReadyIn.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unlocking look: light background with the unlocking fill and the ready-in label; buy
        /// stays available so the player can skip the wait.
        /// </summary>
        private void SetUnlockingState()
        {
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(true);
            labelProgress.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(true);
            progressBarUnlocking.gameObject.SetActive(true);
            progressBarReady.gameObject.SetActive(false);
            labelReadyIn.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ready look: gem, open-now label and buy button hidden, collect button shown; both text
        /// labels get the same localized string.
        /// </summary>
        private void SetReadyState()
        {
            gem.gameObject.SetActive(false);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(false);
            labelProgress.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(true);
            labelReadyIn.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(true);
            drawnObjectIcon.gameObject.SetActive(true);

            labelReadyIn.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5;
            labelProgress.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5;
        }

        /// <summary>
        /// Applies the state's widget set, then fills the texts. Locked shows the full unlock time
        /// from the definition, while Unlocking shows the time left. In both cases the gem cost is
        /// the definition's OnTapGemCost. Ready sets no cost text.
        /// </summary>
        public void SetChest()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];
            
            switch (chest.GetState())
            {
                case VictoryChestState.Locked:
                    SetLockedState();
                    labelProgress.text = VictoryChestManager.FormatTimeSpanWithUnits(chest.TimeToUnlockFromDefinition());
                    labelGemCost.text = string.Format("{0}", MatchObjectDefinition.Definitions[chest.m_chestPrefabName].OnTapGemCost);
                    break;
                case VictoryChestState.Unlocking:
                    SetUnlockingState();
                    labelProgress.text = chest.GetFormattedTimeRemaining();
                    labelGemCost.text = string.Format("{0}", MatchObjectDefinition.Definitions[chest.m_chestPrefabName].OnTapGemCost);
                    break;
                case VictoryChestState.Ready:
                    SetReadyState();
                    break;
            }


            // Icon and name are set for every state; a new icon is created on each call and given
            // a punch-scale tween with arguments 1.5 and 0.25.
            MatchObjectDefinition chestDefinition = MatchObjectDefinition.Definitions[chest.m_chestPrefabName];
            DrawnObject drawnChest = DrawnObject.CreateIcon_ForNGUI(chest.m_chestPrefabName, drawnObjectIcon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
            Tween.PunchScale(drawnChest, "Punch Chest", 1.5f, 0.25f);

            labelName.text = chestDefinition.Name;
        }

        /// <summary>
        /// Locked and Unlocking both lead to the paid open. Ready calls the manager's CollectChest
        /// with false here, then again with true inside CollectChest.
        /// </summary>
        public void ButtonPressed()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];

            Debug.Log("[BRATAREN] Victory Chest Purchase Confirmation Button Pressed - State " + chest.GetState());
            switch (chest.GetState())
            {
                case VictoryChestState.Locked:
                    ConfirmPurchase();
                    break;
                case VictoryChestState.Unlocking:
                    ConfirmPurchase();
                    break;
                case VictoryChestState.Ready:
                    VictoryChestManager.CollectChest(chestIndex, false);
                    CollectChest();
                    transitioner.Hide();
                    break;
            }
            // Reads the state again after the action, so the two log lines show the change.
            Debug.Log("[BRATAREN] Victory Chest Purchase Confirmation Button Pressed - State After " + chest.GetState());
        }

        /// <summary>
        /// Gives the player the chest item, clears it from the manager, and closes the panel and
        /// the room in that order.
        /// </summary>
        public void CollectChest()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];
            MatchObjectDefinition chestDefinition = MatchObjectDefinition.Definitions[chest.m_chestPrefabName];


            SaveData_DrawnObject saveDrawnObject = DrawnObject.Create_SaveData(chestDefinition);
            // Marks the new object's tap cost as paid, so the chest spawns already paid for.
            saveDrawnObject.m_onTapCostPaid = true;

            // Away from a home area the item is stored as a bring-home reward. At home it is built
            // as an entity at screen centre and jumped to a free cell or into an orb with the shop
            // impact particle.
            if (!Game.InAHomeArea)
            {
                SaveLoad.AddItemToSavedBringHomeRewards(saveDrawnObject);
            }
            else
            {
                DrawnObject drawnObject = DrawnObject.LoadFromSave_Entity(saveDrawnObject, false);
                drawnObject.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
                Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(drawnObject, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true);
            }

            VictoryChestManager.CollectChest(chestIndex, true);

            Hide();
            Component_NGUI_ModalVictoryChestRoom.CloseWindow();
            Component_NGUI_LevelLootWorldButton.ShowIfHidden();
        }

        /// <summary>
        /// Hides the panel first whatever the outcome. The charge equals the OnTapGemCost shown by
        /// SetChest. If the player can't afford it, only the not-enough-currency dialog appears and
        /// nothing is charged.
        /// </summary>
        private void ConfirmPurchase()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];

            transitioner.Hide();

            int cost = MatchObjectDefinition.Definitions[chest.m_chestPrefabName].OnTapGemCost;

            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                Currencies.ShowNotEnoughPremiumCurrency(false, false);
            }
            else
            {
                Currencies.Charge(CurrencyID.Premium, cost);

                // Analytics
                string levelName = Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.Data.LevelID : "World_Map";
                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.SPEEDUP, levelName, MatchObjectDefinition.Definitions[chest.m_chestPrefabName],
                    -1L, cost, null, null);

                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChest_UnlockNow, 1f);                
                CollectChest();
                AdjustEvents.OnChestOpenedWithGem();
            }
        }

        /// <summary>
        /// Brings the chest room back into view as this panel hides.
        /// </summary>
        public void Hide()
        {
            transitionerForChestRoom.Show();
            transitioner.Hide();
        }

        /// <summary>
        /// Each frame while the chest is unlocking, updates the time text and slider until it
        /// becomes ready, then switches to the Ready look.
        /// </summary>
        private void Update()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];

            if (chest.IsUnlocking())
            {
                if (!chest.IsReady())
                {
                    labelProgress.text = chest.GetFormattedTimeRemaining();

                    // Offsets the slider by 0.01: a remaining fraction of 0.5 gives a value of
                    // 0.51.
                    slider.value = 0.01f + (float)chest.GetRemainingTimePercentage(); 
                }
                else
                {
                    SetReadyState();
                }
            }
        }
    }

    /// <summary>
    /// Chest room window; one item and one loot info button per chest slot.
    /// </summary>
    public class Component_NGUI_ModalVictoryChestRoom : MonoBehaviour
    {
        /// <summary>
        /// Set by OnEnable; CloseWindow goes through it.
        /// </summary>
        private static Component_NGUI_ModalVictoryChestRoom Instance;
        public System.Collections.Generic.List<Component_NGUI_VictoryChestRoom_ChestItem> chestItems;
        public System.Collections.Generic.List<Component_NGUI_LootInfoButton> lootInfoButtons;

        public UILabel title;
        public UILabel description;

        public Component_NGUI_UITransition transitioner;
        public Component_NGUI_UITransition transitionerForPurchaseConfirmation;

        /// <summary>
        /// Subscribes before the first refresh so later inventory changes also redraw the room.
        /// </summary>
        private void OnEnable()
        {
            Instance = this;
            Debug.Log("[BRATAREN] Setting chests in chest room");
            VictoryChestManager.UpdatedChests += RefreshChests;

            RefreshChests();
        }

        /// <summary>
        /// Unsubscribes, pairing with the subscription in OnEnable so a disabled room gets no
        /// redraws.
        /// </summary>
        private void OnDisable()
        {
            VictoryChestManager.UpdatedChests -= RefreshChests;
        }

        /// <summary>
        /// Gives each item its index and redraws it. chestItems and lootInfoButtons need at least
        /// chestCount entries or indexing throws.
        /// </summary>
        public void RefreshChests()
        {
            for (int i = 0; i < VictoryChestManager.chestCount; ++i)
            {
                Component_NGUI_VictoryChestRoom_ChestItem item = chestItems[i];
                item.chestIndex = i;
                item.SetChest();

                VictoryChestVO c = VictoryChestManager.chestsInventory[i];
                // The loot info button shows only for a non-empty chest, and only while the
                // LOOT_BOX_INFO_ENABLED config flag is set.
                lootInfoButtons[i].gameObject.SetActive(c.IsNotEmpty() && MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED);
            }
        }

        public void Hide()
        {
            transitioner.Hide();
        }

        /// <summary>
        /// Does nothing when no room has been enabled yet.
        /// </summary>
        public static void CloseWindow()
        {
            if (Instance != null)
            {
                Instance.Hide();
            }
        }
    }
}
