/*
 * Offers a premium purchase of a copy of the item inside a glass case while that case's timer
 * runs. Show stores the case, looks up its timer id, draws the item and fills the price and
 * labels. Update polls the timer each frame to refresh the countdown and slider, and hides the
 * modal once the timer expires. OnPurchase charges the dupe cost, records it and replaces the case
 * with a bought case that holds the item as loot, then stops and removes the timer.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_ProgressionDupeOffer : MonoBehaviour
    {
        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;
        public UILabel itemName;
        public UILabel description;
        public UILabel timer;
        public Component_NGUI_UITransition transitioner;
        public UILabel purchaseButtonLabel;
        public UISlider slider;

        private string timerId;
        private MatchObjectDefinition matchObjectDefinition;
        private DrawnObject glassCase;

        public void Hide()
        {
            transitioner.Hide();
        }

        public void Show(DrawnObject glassCase, string itemInCase)
        {
            this.glassCase = glassCase;
            timerId = Singleton<GGProgressionDupeController>.Instance.GetDupeId(glassCase);

            DrawnObject.CreateIcon_ForNGUI(itemInCase, drawnObjectIcon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
            matchObjectDefinition = MatchObjectDefinition.Definitions[itemInCase];
            // The price depends on Game.InAnEventArea, and OnPurchase computes it the same way
            // when charging.
            purchaseButtonLabel.text = "" + matchObjectDefinition.GetDupeCostGems(Game.InAnEventArea);

            itemName.text = matchObjectDefinition.Name;

            if (matchObjectDefinition.HasVisibleLevel)
                itemName.text += " " + matchObjectDefinition.GetVisibleLevelTextShortParenthetical();
            
            description.text = string.Format(I2.Loc.ScriptLocalization.Script.ProgressionDupe_TimerLabel, itemName.text, "\n\n");

            transitioner.Show();
        }

        public void OnPurchase()
        {
            // The modal closes before the affordability check, so it is gone even when the player
            // cannot pay.
            Hide();
            int itemCost = matchObjectDefinition.GetDupeCostGems(Game.InAnEventArea);

            if (!Currencies.CanAfford(CurrencyID.Premium, itemCost))
            {
                Currencies.ShowNotEnoughPremiumCurrency();
                return;
            }

            // The timer is read before it is stopped, so analytics gets the remaining time, or -1
            // when there is no timer.
            var timerData = GGServices.GetTimerService().GetTimer(timerId);

            Currencies.Charge(CurrencyID.Premium, itemCost);
            GGAnalyticsHelper.SendProgressionDupeEvent("purchase", matchObjectDefinition, 0, timerData != null ? timerData.RemainingTime : -1, itemCost);
            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.DUPLICATE, Game.Instance.CurrentLevel.ID, matchObjectDefinition, -1, itemCost);
            ShopSaveManager.PurchasedProgressionDupe(timerId);

            glassCase.Deselect();
            // The case is replaced by a bought case sized for the item, which then holds the item as
            // loot.
            var newDrawnObject = glassCase.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[Singleton<GGProgressionDupeController>.Instance.GetPrefabForWidthAndHeight(matchObjectDefinition, true)]);
            // The replacement case is re-layered, then given the item as loot. The timer is then
            // stopped and removed, so Update finds no timer and leaves the labels alone.
            newDrawnObject.UpdateZ();
            newDrawnObject.CustomLootBundle.AddLoot(matchObjectDefinition.PrefabName);
            GGServices.GetTimerService().StopTimer(timerId);
            GGServices.GetTimerService().RemoveTimer(timerId);
        }

        void Update()
        {
            var timer = GGServices.GetTimerService().GetTimer(timerId);

            if (timer != null)
            {
                if(timer.Status == EnumTimerStatus.EXPIRED)
                    Hide();
                else
                {
                    this.timer.text = FormatTimeSpanWithUnits(TimeSpan.FromSeconds(timer.RemainingTime));
                    // The slider fills as time runs out. With 25% of the time remaining, the value
                    // is 0.75.
                    this.slider.value = 1 - (float)timer.GetRemainingTimePercentage();
                }
            }
        }

        /// <summary>
        /// Negative spans show zero seconds. Spans of an hour or more show hours, minutes and
        /// seconds, with days folded into hours: 93784 seconds gives 26, 3 and 4. Any other
        /// positive span shows minutes and seconds, so 30 seconds shows 0 minutes and 30 seconds.
        /// Zero shows seconds only.
        /// </summary>
        private string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
                return string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, 0);

            return timeSpan.TotalHours >= 1 ?
                string.Format("{0} {1} {2}", string.Format(I2.Loc.ScriptLocalization.Script.Time_Hour_Unit, (timeSpan.Hours + (timeSpan.Days * 24)).ToString()), string.Format(I2.Loc.ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes.ToString()), string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds.ToString())) :
                (timeSpan.TotalMinutes > 0 ? string.Format("{0} {1}", string.Format(I2.Loc.ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes.ToString()), string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds.ToString())) : string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds.ToString()));
        }
    }
}
