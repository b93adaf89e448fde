/*
 * Runs the challenge victory panel. Init draws the reward twice, with the second copy hidden, and
 * shows the gem cost to double it, the reward name, the dragon power for monster rewards, and the
 * elapsed time. OK saves one copy of the reward. Double charges premium currency, saves two copies
 * and plays an effect. Both paths return to the map after a delay. The uiLocked flag is set only
 * once a reward is saved and makes any later click do nothing, so the reward cannot be saved
 * again.
 */
using BrataRen.MergeDragons;
using System;
using System.Collections;
using UnityEngine;

public class Component_NGUI_ChallengeVictory : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon DrawnObjectIcon;
    public Component_NGUI_DrawnObjectIcon DoubledDrawnObjectIcon;
    public UILabel RewardDescription;
    public UILabel RewardSubdescription;
    public UILabel TimeElapsedLabel;
    public UILabel GemCost;
    public UIWidget DoubleParticleLocator;
    /// <summary>
    /// Set once a reward has been granted; both button handlers check it first.
    /// </summary>
    bool uiLocked;

    public void Init(MatchObjectDefinition objectDefinition)
    {
        DrawnObject.CreateIcon_ForNGUI(objectDefinition.PrefabName, DrawnObjectIcon, false, false, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        DrawnObject.CreateIcon_ForNGUI(objectDefinition.PrefabName, DoubledDrawnObjectIcon, false, false, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        DoubledDrawnObjectIcon.gameObject.SetActive(false);

        GemCost.text = Game.Instance.CurrentLevel.Data.GetChallengeV2Data().RewardDupeCostGems.ToString();

        RewardDescription.text = objectDefinition.Name;

        if (objectDefinition.IsAMonsterDef)
        {
            RewardSubdescription.text = objectDefinition.DragonPower.ToString() + " Dragon Power";
            RewardSubdescription.gameObject.SetActive(true);
        }
        else
        {
            RewardSubdescription.gameObject.SetActive(false);
        }
        

        // A negative total is clamped to zero before formatting.
        TimeElapsedLabel.text = Component_NGUI_LevelTimer.FormatTimeSpan(TimeSpan.FromSeconds(Mathf.Max(Singleton<GGChallengeLevelController>.Instance.TotalTimeTaken, 0)));
    }

    public void OnOKClicked()
    {
        if (uiLocked)
            return;

        SaveLoad.AddItemToSavedBringHomeRewards(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().Reward.PrefabName);
        uiLocked = true;
        StartCoroutine(ReturnToMapAfterDelay(.5f));
    }

    /// <summary>
    /// Shared by both paths: 0.5s after OK, and 2.5s after the doubling effect so the animation can
    /// play first.
    /// </summary>
    IEnumerator ReturnToMapAfterDelay(float delayInSeconds)
    {
        yield return new WaitForSeconds(delayInSeconds);
        Game.Instance.CurrentLevel.BringHomeMenuDone();
    }

    void ShowDoubleDragonEffect()
    {
        DoubledDrawnObjectIcon.gameObject.SetActive(true);

        // Each icon moves 170 units from where it stands, one right and one left, so the pair ends
        // 340 units further apart after 0.2s.
        float dragonSpacing = 170f;

        LeanTween.moveLocal(DoubledDrawnObjectIcon.gameObject, DoubledDrawnObjectIcon.transform.localPosition + dragonSpacing * Vector3.right, .2f).setEase((LeanTweenType.easeInOutQuad));
        LeanTween.moveLocal(DrawnObjectIcon.gameObject, DrawnObjectIcon.transform.localPosition - dragonSpacing * Vector3.right, .2f).setEase((LeanTweenType.easeInOutQuad));

        StartCoroutine(ReturnToMapAfterDelay(2.5f));
    }

    public void OnDoubleRewardsClicked()
    {
        if (uiLocked)
            return;


        int priceInPremium = Game.Instance.CurrentLevel.Data.GetChallengeV2Data().RewardDupeCostGems;

        // When the player can't afford it, the UI stays unlocked, so OK or another attempt remains
        // possible.
        if (Currencies.CanAfford(CurrencyID.Premium, priceInPremium) == false)
        {
             Currencies.ShowNotEnoughPremiumCurrency();
        }
        else
        {
            Currencies.Charge(CurrencyID.Premium, priceInPremium);
            
            // Two copies are saved here, and the OK path, which saves one, is then blocked by
            // uiLocked.
            SaveLoad.AddItemToSavedBringHomeRewards(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().Reward.PrefabName);
            SaveLoad.AddItemToSavedBringHomeRewards(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().Reward.PrefabName);
            uiLocked = true;

            ShowDoubleDragonEffect();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Challenge_DoubleReward, 1f);

            Tween.ShakeCamera(2f);

            Globals.CreateParticlesOverUI("ParticleRoot_StarSlam", DoubleParticleLocator, DoubleParticleLocator.gameObject);

            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.DOUBLE_REWARD, Game.Instance.CurrentLevel.ID, null, -1, priceInPremium, null, null);
        }
    }
}
