/*
 * Runs the egg bank modal. Show builds the mystery egg icon, its particle effect and an animated
 * Kala icon once, then fills the egg and progress lists from GGEggBankManager and keeps them
 * current through its Updated event while the modal is open. Opening the bank hides the modal and
 * stacks a premium purchase confirmation; cancelling reopens the modal, and confirming runs the
 * purchase. A purchase charges the cost, opens the bank and drops an "EggBank" item whose loot
 * holds the bank's eggs and, when earned, a mystery egg with its own loot. Show subscribes and
 * Hide unsubscribes, so the two calls should alternate to avoid duplicate refreshes.
 */
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_EggBank : MonoBehaviour
    {
        public UILabel mysteryEggLabel;

        public UILabel openBankCostLabel;

        public UIButton openBankButton;

        public UIWidget mysteryEggContainer;

        public UI_HorisontalList EggList;

        public UI_HorisontalList ProgressBarList;

        public Component_NGUI_UITransition Transition;

        public Component_NGUI_DrawnObjectIcon MysteryEggIcon;

        public Component_NGUI_DrawnObjectIcon KalaAnimatedIcon;

        /// <summary>
        /// Created on the first Show and toggled by OnEggBankUpdated, which dereferences it, so
        /// Show must create it before its first refresh.
        /// </summary>
        private GameObject MysteryEggFx;
        private DrawnObject Kala;

        public void Show()
        {
            // The icon checks make reopening the modal reuse the drawn objects instead of building
            // them again.
            if (!MysteryEggIcon.HasDrawnObject)
            {
                const string prefabName = "EggBankMystery";
                DrawnObject.CreateIcon_ForNGUI(prefabName, MysteryEggIcon, true, true, RenderQueueModifierID.FRONT,
                    true, SortOrderTransferTypeID.CollapseToZ);
            }

            if (MysteryEggFx == null)
            {
                MysteryEggFx = Globals.CreateParticlesOverUI("EggBankMysteryActive_InBankFX", this.mysteryEggContainer, mysteryEggContainer.gameObject);
            }

            if (Kala == null)
            {
                const string prefabName = "Kala_Idle";
                Kala = DrawnObject.CreateIcon_ForNGUI(prefabName, KalaAnimatedIcon, true, true, RenderQueueModifierID.FRONT,
                    true, SortOrderTransferTypeID.RemapTo1AsMinimum);
            }

            Transition.Show();

            GGEggBankManager.Updated += OnEggBankUpdated;

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.OpenedEggBank);

            // Refreshes once now, so the lists are current without waiting for an Updated event.
            OnEggBankUpdated();
        }

        /// <summary>
        /// Builds two parallel lists with MaxEggs entries each: the egg in each slot, and whether
        /// that slot is filled. With MaxEggs 5 and 3 collected, the flags are true, true, true,
        /// false, false.
        /// </summary>
        private void OnEggBankUpdated()
        {
            // create the labels here
            var collectedEggs = GGEggBankManager.GetCollectedEggsCount();

            List<object> ListLootNames = new List<object>();
            List<object> ListLootFilled = new List<object>();
            for (var i = 0; i < GGEggBankManager.MaxEggs; i++)
            {
                ListLootNames.Add(GGEggBankManager.GetEggAt(i));
                ListLootFilled.Add(collectedEggs > i);
            }

            EggList.SetData(ListLootNames);
            ProgressBarList.SetData(ListLootFilled);

            // The effect and the label both follow CanGetMysteryEgg; when it is false, the label
            // shows how many more eggs are needed.
            MysteryEggFx.SetActive(GGEggBankManager.CanGetMysteryEgg());
            if (GGEggBankManager.CanGetMysteryEgg())
            {
                mysteryEggLabel.text = I2.Loc.ScriptLocalization.Script.EggBank_Modal_MysteryBody_B;
            }
            else
            {
                mysteryEggLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.EggBank_Modal_MysteryBody_A, GGEggBankManager.GetRemainingEggCountForMysteryEgg());
            }

            openBankCostLabel.text = GGEggBankManager.GetCost().ToString();

            // Buying stays disabled while the bank holds decision eggs or unopened eggs.
            openBankButton.isEnabled = !GGEggBankManager.HasDecisionEggs() && !GGEggBankManager.HasUnopenedEggs();
        }

        /// <summary>
        /// Hide runs before the confirmation is stacked, which also drops the Updated handler.
        /// CancelPurchase calls Show again, which restores the handler.
        /// </summary>
        public void OnOpenBank()
        {
            var definition = MatchObjectDefinition.Definitions["EggBank"];

            var cost = GGEggBankManager.GetCost();
            var title = I2.Loc.ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
            var body = I2.Loc.ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
            body = body.Replace("{NAME}", definition.Name);

            Hide();

            PopupManager.Show(
                ModalDialogDefinition.Presets.PurchaseConfirmation(title, body, CurrencyID.Premium, cost, true, definition,
                    true, CompletePurchase, CancelPurchase), PopupAdditionMode.STACK);
        }

        public void Hide()
        {
            GGEggBankManager.Updated -= OnEggBankUpdated;

            Transition.Hide();
        }

        private void CancelPurchase()
        {
            Show();
        }

        private void CompletePurchase()
        {
            // The cost is read again here rather than reusing the price the dialog showed.
            var cost = GGEggBankManager.GetCost();

            // dialogs don't get instantly closed because of box-collider swapping schenanigans
            // so when you've got lots of money and go through this sequence
            // currencies don't check in time and let you buy the things because
            // we don't check if we should close the dialog when any currency changes
            // but only if we have one dialog open.
            // pros outweigh the cons for now.
            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                // On the failure path, the modal is closed before the not-enough-currency prompt
                // opens, and nothing is charged.
                Hide();
                Currencies.ShowNotEnoughPremiumCurrency(true);
                return;
            }

            // The charge happens before OpenBank, so the bank is only opened after payment.
            Currencies.Charge(CurrencyID.Premium, cost);


            var bank = GGEggBankManager.OpenBank();

            var bankItem = DrawnObject.Create("EggBank");
            // The new item's loot bundle is cleared, so it holds only the bank's eggs added below.
            bankItem.CustomLootBundle.Clear();

            for (var i = 0; i < bank.prefabs.Length; i++)
            {
                // Each prefab name from the opened bank is looked up in Definitions and added as
                // saved object data.
                bankItem.CustomLootBundle.AddLoot(DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[bank.prefabs[i]]));
            }

            // The mystery egg carries its own loot bundle, which lists prefabId count times. A
            // count of 3 adds the same prefab name three times.
            if (bank.rewardMysteryEgg)
            {
                var mysteryEggSave = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions["EggBankMystery"]);

                var mysteryEggLoot = GGEggBankItemDropManager.GetRandomMysteryEggLoot();

                mysteryEggSave.m_exists_customLootBundle = true;
                mysteryEggSave.m_customLootData = new SaveData_LootBundle()
                {
                    m_instanceLoot = new List<SaveData_DrawnObject>(),
                    m_lootPrefabNames = new List<string>()
                };

                for (var j = 0; j < mysteryEggLoot.count; j++)
                    mysteryEggSave.m_customLootData.m_lootPrefabNames.Add(mysteryEggLoot.prefabId);

                bankItem.CustomLootBundle.AddLoot(mysteryEggSave);
            }

            // The item goes to a free cell or into an orb, and the camera follows whichever object
            // comes back.
            var orbOrEggBank = Globals.SwoopDropToFreeMetaCell_OrShoveIntoOrb(bankItem, true);
            CameraManager.Instance.SetFollowTarget(orbOrEggBank, true);

            Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.TryStartCinematic(Camera.main.transform.position);
            Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.EndCinematic();

            // One second later, the celebration only plays if the dropped object still exists and
            // passes Verify.
            Singleton<Globals>.Instance.WaitThenDo(1f, () =>
            {
                if (orbOrEggBank != null && orbOrEggBank.Verify())
                {
                    FloatingText.CreateCelebrationText(orbOrEggBank.DrawnCenter);
                    Singleton<Globals>.Instance.PlayFireworks(2);
                }
            });

            Tween.ShakeCamera_VerticalImpact();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.BuyingEggBankContents);

            GGAnalyticsHelper.SendEggBankEvent("get_eggs", Game.Instance.CurrentLevel.ID);
            GGAnalyticsHelper.SendEggBankEconSpendEvent(cost, CurrencyID.Premium);

            // The final Hide removes the Updated handler after a successful purchase.
            Hide();
        }
    }
}
