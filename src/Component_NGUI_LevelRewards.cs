/*
 * Runs the end-of-level reward screen as a singleton. Show resets all state, draws take-home
 * objects from three tier pools into free, elite and exalted offers, then prices them, rates their
 * best rarity and writes their labels onto three buttons. The click handlers keep at most one
 * button checked. TryCompleteRewardChoice charges premium currency for elite or exalted and then
 * asks SaveLoad to save. The static GetSaveDataObject and SwapToReview both read the same lists
 * and selection. Each higher offer includes everything from the offers below it in cost, rarity,
 * item counts, saved items and review rows.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

public enum LevelRewardModeID
{
    PickAndChoose,
    PremadeSets
}

/// <summary>
/// Records which egg ChooseFreeOrRareEgg put into the free loot. The other egg, if the level
/// defines it, goes to the elite tier in the review grid and the save data.
/// </summary>
public enum RewardEggTypeID
{
    Free,
    Rare
}

public class Component_NGUI_LevelRewards : Singleton<Component_NGUI_LevelRewards>
{
    /// <summary>
    /// Highest take-home tier each offer may draw from. GetAndRemoveCreationLootFromPool tries
    /// tiers from this value downward, so the free offer only ever gets tier-1 objects.
    /// </summary>
    private const int k_creationLootLevelMax_Free = 1;
    private const int k_creationLootLevelMax_Elite = 2;
    private const int k_creationLootLevelMax_Exalted = 3;

    /// <summary>
    /// Prefix for every line of the button item lists.
    /// </summary>
    private const string k_check = "✔ ";


    /// <summary>
    /// SelectedButton is compared by reference against these three, so each must be a distinct
    /// object.
    /// </summary>
    public Component_RewardButtonBase RewardFree;
    public Component_RewardButtonBase RewardElite;
    public Component_RewardButtonBase RewardExalted;

    public Component_NGUI_UITransition LevelRewardsTransitioner;
    public GameObject RewardButtonsContainer;

    /// <summary>
    /// Shown by SwapToReview only after RewardButtonsContainer is deactivated.
    /// </summary>
    public Component_NGUI_UITransition RewardsReviewList_UITransitioner;
    public UIGrid RewardsReviewList_Grid;


    /// <summary>
    /// Set to true only after a successful charge in TryCompleteRewardChoice. It makes every click
    /// handler return early until InitializeRewards clears it.
    /// </summary>
    private bool RewardPicked = false;
    private LevelData m_levelData;

    /// <summary>
    /// Candidate objects grouped by TakeHomeTier. Drawing removes an object from its pool, so no
    /// object can land in two offers in the same round.
    /// </summary>
    private readonly List<DrawnObject> CreationLoot_Pool_Tier1 = new List<DrawnObject>();
    private readonly List<DrawnObject> CreationLoot_Pool_Tier2 = new List<DrawnObject>();
    private readonly List<DrawnObject> CreationLoot_Pool_Tier3 = new List<DrawnObject>();

    private readonly List<DrawnObject> CreationLoot_Free = new List<DrawnObject>();
    private readonly List<DrawnObject> CreationLoot_Elite = new List<DrawnObject>();
    private readonly List<DrawnObject> CreationLoot_Exalted = new List<DrawnObject>();

    /// <summary>
    /// Level-defined definitions for the free offer. After ChooseRewards its last entry is the
    /// chosen egg, because the egg is added after the trimming step.
    /// </summary>
    private readonly List<MatchObjectDefinition> NormalLoot_Free = new List<MatchObjectDefinition>();

    private RewardEggTypeID RewardEggType;

    /// <summary>
    /// Running maxima: Rarity_Elite is never below Rarity_Free, and Rarity_Exalted is never below
    /// Rarity_Elite.
    /// </summary>
    private Rarity Rarity_Free;
    private Rarity Rarity_Elite;
    private Rarity Rarity_Exalted;

    /// <summary>
    /// These starting values are overwritten by LockInPrices on every Show.
    /// </summary>
    private int EliteCost = 65;
    private int ExaltedCost = 135;

    /// <summary>
    /// Built by SetRewardListText and combined into the button labels by SetItemLists.
    /// </summary>
    private string List_EggLine;
    private string List_PremiumEggLine;
    private string List_EliteNestLine;
    private string List_ExaltedNestLine;

    /// <summary>
    /// Null means nothing is chosen. TryCompleteRewardChoice refuses to finish in that state, and
    /// choosing the free button charges nothing.
    /// </summary>
    private Component_RewardButtonBase SelectedButton = null;


    #region INITIALIZE

    /// <summary>
    /// Rewards are computed and the labels filled before the transition starts, so the panel never
    /// appears with stale values.
    /// </summary>
    public void Show()
    {
        InitializeRewards();
        LevelRewardsTransitioner.Show();
    }

    public void Hide()
    {
        LevelRewardsTransitioner.Hide();
    }

    #endregion
    
    #region BUTTONS/CHECKMARK
    
    /// <summary>
    /// Switches the checkmark only through NGUI draw depth, never by activating or deactivating
    /// objects. EnableCheckmark keeps the shadow at 15, one step under the check at 16.
    /// </summary>
    private void DisableCheckmark(UIWidget check, UIWidget shadow)
    {
        check.depth = 0;
        shadow.depth = 0;
    }

    private void EnableCheckmark(UIWidget check, UIWidget shadow)
    {
        check.depth = 16;
        shadow.depth = 15;
    }

    /// <summary>
    /// Ignored once a reward is completed. Analytics fire on every accepted click. Clicking the
    /// already selected button clears the selection; any other state selects Free.
    /// </summary>
    public void Event_FreeClicked()
    {
        if (RewardPicked)
        {
            return;
        }
        GGAnalyticsHelper.SendUIEvent("LevelRewards", "Free");

        if (SelectedButton == RewardFree)
        {
            DisableCheckmark(RewardFree.m_check, RewardFree.m_checkShadow);
            SelectedButton = null;
        }
        else
        {
            Select_Free();
        }
    }

    /// <summary>
    /// Acts only when Free is the current selection. It leaves SelectedButton unchanged because the
    /// calling Select_ method overwrites it right after.
    /// </summary>
    private void Deselect_Free()
    {
        if (SelectedButton != RewardFree)
        {
            return;
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ButtonClick1, 1);
        DisableCheckmark(RewardFree.m_check, RewardFree.m_checkShadow);
    }

    /// <summary>
    /// The other two buttons are deselected first, so at most one checkmark is lit.
    /// </summary>
    private void Select_Free()
    {
        Deselect_Elite();
        Deselect_Exalted();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SpendLow, 1);

        SelectedButton = RewardFree;
        EnableCheckmark(RewardFree.m_check, RewardFree.m_checkShadow);
    }


    public void Event_EliteClicked()
    {
        if (RewardPicked)
        {
            return;
        }

        GGAnalyticsHelper.SendUIEvent("LevelRewards", "Elite");

        if (SelectedButton == RewardElite)
        {
            DisableCheckmark(RewardElite.m_check, RewardElite.m_checkShadow);
            SelectedButton = null;
        }
        else
        {
            Select_Elite();
        }
    }

    private void Deselect_Elite()
    {
        if (SelectedButton != RewardElite)
        {
            return;
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ButtonClick1, 1);
        DisableCheckmark(RewardElite.m_check, RewardElite.m_checkShadow);
    }

    private void Select_Elite()
    {
        Deselect_Free();
        Deselect_Exalted();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SpendLow, 1);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SpendHigh, 1);

        EnableCheckmark(RewardElite.m_check, RewardElite.m_checkShadow);
        SelectedButton = RewardElite;
    }


    public void Event_ExaltedClicked()
    {
        if (RewardPicked)
        {
            return;
        }

        GGAnalyticsHelper.SendUIEvent("LevelRewards", "Exalted");

        if (SelectedButton == RewardExalted)
        {
            DisableCheckmark(RewardExalted.m_check, RewardExalted.m_checkShadow);
            SelectedButton = null;
        }
        else
        {
            Select_Exalted();
        }
    }

    private void Deselect_Exalted()
    {
        if (SelectedButton != RewardExalted)
        {
            return;
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ButtonClick1, 1);
        DisableCheckmark(RewardExalted.m_check, RewardExalted.m_checkShadow);
    }

    private void Select_Exalted()
    {
        Deselect_Free();
        Deselect_Elite();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SpendLow, 1);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SpendEpic, 1);

        EnableCheckmark(RewardExalted.m_check, RewardExalted.m_checkShadow);
        SelectedButton = RewardExalted;
    }

    #endregion   

    #region LOGIC

    private void InitializeRewards()
    {
        // Must be read first, because every later step in this method reads m_levelData.
        m_levelData = Game.Instance.CurrentLevel.Data;

        // A later Show starts from empty pools and lists, with no reward chosen.
        RewardPicked = false;
        SelectedButton = null;
        foreach (var list in new[] { CreationLoot_Pool_Tier1, CreationLoot_Pool_Tier2, CreationLoot_Pool_Tier3, CreationLoot_Free, CreationLoot_Elite, CreationLoot_Exalted })
            list.Clear();
        NormalLoot_Free.Clear();

        // Order matters. ChooseRewards fills the lists that LockInPrices and LockInRarities read.
        // SetRewardListText needs RewardEggType from ChooseRewards. UpdateRewardUI needs the
        // costs, rarities and list lines.
        ChooseRewards();
        LockInPrices();
        LockInRarities();
        SetRewardListText();
        UpdateRewardUI();
    }

    private void ChooseRewards()
    {
        // A missing count range gives that offer no creation loot at all.
        var creationLootCount_Free = (m_levelData.FreeReward_CreationLootCount == null) ? 0 : m_levelData.FreeReward_CreationLootCount.Random();
        var creationLootCount_Elite = (m_levelData.EliteReward_CreationLootCount == null) ? 0 : m_levelData.EliteReward_CreationLootCount.Random();
        var creationLootCount_Exalted = (m_levelData.ExaltedReward_CreationLootCount == null) ? 0 : m_levelData.ExaltedReward_CreationLootCount.Random();

        // The pools are filled before any draw. The offers then draw in order free, elite,
        // exalted, each from its highest allowed tier downward. Exalted therefore takes tier 3
        // first, while elite falls back to tier 1 only when tier 2 is empty.
        FillCreationLootPools();

        FillListWithCreationLoot(CreationLoot_Free, creationLootCount_Free, k_creationLootLevelMax_Free);
        FillListWithCreationLoot(CreationLoot_Elite, creationLootCount_Elite, k_creationLootLevelMax_Elite);
        FillListWithCreationLoot(CreationLoot_Exalted, creationLootCount_Exalted, k_creationLootLevelMax_Exalted);

        FillNormalFreeLoot();

        // Runs before the egg is added; the +1 in its loop condition reserves the egg's slot.
        GuaranteeNotOverMaxFreeLoot();
        ChooseFreeOrRareEgg();
    }

    private void ChooseFreeOrRareEgg()
    {    
        // The rare egg is used only when the level defines one and the chance roll succeeds.
        // Otherwise FreeRewardEgg is used.
        if (m_levelData.RareRewardEgg != null && Globals.Chance(Globals.k_rareEggChance))
        {
            RewardEggType = RewardEggTypeID.Rare;
            NormalLoot_Free.Add(m_levelData.RareRewardEgg);
        }
        else
        {
            RewardEggType = RewardEggTypeID.Free;
            NormalLoot_Free.Add(m_levelData.FreeRewardEgg);
        }
    }

    private void GuaranteeNotOverMaxFreeLoot()
    {
        // A MaxFreeLoot below 1 means no cap.
        if (m_levelData.MaxFreeLoot < 1)
        {
            return;
        }

        // With MaxFreeLoot 3, two creation items and two normal items give 2+2+1 = 5 > 3, so two
        // random items are removed. Since MaxFreeLoot is at least 1 here, the condition is false
        // once both lists are empty. The final else therefore only runs while NormalLoot_Free
        // still has an item.
        while (CreationLoot_Free.Count + NormalLoot_Free.Count + 1 > m_levelData.MaxFreeLoot)
        {
            if (CreationLoot_Free.Count > 0 && NormalLoot_Free.Count > 0)
            {
                // When both lists have items, a coin flip picks which one loses an element.
                if (Globals.CoinFlip())
                {
                    Globals.RemoveRandomElement(CreationLoot_Free);
                }
                else
                {
                    Globals.RemoveRandomElement(NormalLoot_Free);
                }
            }
            else if (CreationLoot_Free.Count > 0)
            {
                Globals.RemoveRandomElement(CreationLoot_Free);
            }
            else
            {
                Globals.RemoveRandomElement(NormalLoot_Free);
            }
        }
    }

    /// <summary>
    /// The pools are emptied by InitializeRewards before each fill.
    /// </summary>
    private void FillCreationLootPools()
    {
        // Only tiers 1 to 3 are pooled. Any other tier is reported and skipped.
        List<DrawnObject> canBringHomeList = DrawnObject.GetCanBringHomeList();
        foreach (DrawnObject obj in canBringHomeList)
        {
            if (obj.Definition.TakeHomeTier == 1)
            {
                CreationLoot_Pool_Tier1.Add(obj);
            }
            else if (obj.Definition.TakeHomeTier == 2)
            {
                CreationLoot_Pool_Tier2.Add(obj);
            }
            else if (obj.Definition.TakeHomeTier == 3)
            {
                CreationLoot_Pool_Tier3.Add(obj);
            }
            else
            {
                GuiManager.ErrorMessage("Object is in Take Home Pool, but has invalid tier: " + obj + ", " +
                                        obj.Definition.TakeHomeTier);
            }
        }
    }

    private void FillNormalFreeLoot()
    {
        // An rNum of 0 adds nothing, 1 adds the first chance reward, and 2 adds both. A null
        // reward is skipped.
        int rNum = Globals.RandomInt(0, 2);
        if (rNum > 0 && m_levelData.FreeReward_Chance1 != null)
        {
            NormalLoot_Free.Add(m_levelData.FreeReward_Chance1);
        }
        if (rNum > 1 && m_levelData.FreeReward_Chance2 != null)
        {
            NormalLoot_Free.Add(m_levelData.FreeReward_Chance2);
        }
    }

    /// <summary>
    /// Appends to listToFill, which InitializeRewards has cleared. The loop stops early when every
    /// allowed pool is empty, so the list can end up shorter than targetNumber.
    /// </summary>
    private void FillListWithCreationLoot(List<DrawnObject> listToFill, int targetNumber, int maxLootLevel)
    {
        if (targetNumber < 1)
        {
            return;
        }

        while (listToFill.Count < targetNumber)
        {
            var loot = GetAndRemoveCreationLootFromPool(maxLootLevel);
            if (loot == null)
            {
                break;
            }
            listToFill.Add(loot);
        }
    }

    /// <summary>
    /// Returns a random object from the highest non-empty tier not above maxLootLevel, removed from
    /// its pool, or null when all of those are empty. For example, maxLootLevel 2 with tier 2 empty
    /// gives a tier-1 object and never touches tier 3.
    /// </summary>
    private DrawnObject GetAndRemoveCreationLootFromPool(int maxLootLevel)
    {
        DrawnObject loot = null;

        if (maxLootLevel >= 3 && CreationLoot_Pool_Tier3.Count > 0)
        {
            loot = Globals.RandomElement(CreationLoot_Pool_Tier3);
            CreationLoot_Pool_Tier3.Remove(loot);
            return loot;
        }

        if (maxLootLevel >= 2 && CreationLoot_Pool_Tier2.Count > 0)
        {
            loot = Globals.RandomElement(CreationLoot_Pool_Tier2);
            CreationLoot_Pool_Tier2.Remove(loot);
            return loot;
        }

        if (CreationLoot_Pool_Tier1.Count > 0)
        {
            loot = Globals.RandomElement(CreationLoot_Pool_Tier1);
            CreationLoot_Pool_Tier1.Remove(loot);
            return loot;
        }

        return null;
    }

    private void LockInPrices()
    {
        // tempCost is not reset between the two tiers, so ExaltedCost includes EliteCost. Elite
        // objects costing 10 and 20 plus a nest of 35 give 65. Exalted objects costing 40 plus a
        // nest of 30 then give 65 + 70 = 135.
        var tempCost = 0;

        foreach (var obj in CreationLoot_Elite)
        {
            tempCost += obj.Definition.TakeHomeCost;
        }
        tempCost += m_levelData.EliteReward_Nest.TakeHomeCost;
        EliteCost = tempCost;

        foreach (var obj in CreationLoot_Exalted)
        {
            tempCost += obj.Definition.TakeHomeCost;
        }
        tempCost += m_levelData.ExaltedReward_Nest.TakeHomeCost;
        ExaltedCost = tempCost;
    }

    private void LockInRarities()
    {
        // Starts from Common and keeps a running maximum across all three tiers, so each higher
        // tier reports the best rarity of everything it includes.
        var tempRarity = Rarity.Rarities[RarityID.Common];

        foreach (var obj in CreationLoot_Free)
        {
            if (obj.Definition.Rarity > tempRarity)
            {
                tempRarity = obj.Definition.Rarity;
            }
        }
        foreach (var obj in NormalLoot_Free)
        {
            if (obj.Rarity > tempRarity)
            {
                tempRarity = obj.Rarity;
            }
        }
        Rarity_Free = tempRarity;

        foreach (var obj in CreationLoot_Elite)
        {
            if (obj.Definition.Rarity > tempRarity)
            {
                tempRarity = obj.Definition.Rarity;
            }
        }
        if (m_levelData.EliteReward_Nest.Rarity > tempRarity)
        {
            tempRarity = m_levelData.EliteReward_Nest.Rarity;
        }

        Rarity_Elite = tempRarity;

        foreach (var obj in CreationLoot_Exalted)
        {
            if (obj.Definition.Rarity > tempRarity)
            {
                tempRarity = obj.Definition.Rarity;
            }
        }
        if (m_levelData.ExaltedReward_Nest.Rarity > tempRarity)
        {
            tempRarity = m_levelData.ExaltedReward_Nest.Rarity;
        }

        Rarity_Exalted = tempRarity;
    }
    
    #endregion   

    #region UI
    
    private void SetRewardListText()
    {
        // Names whichever egg ChooseFreeOrRareEgg put into the free loot.
        List_EggLine = RewardEggType == RewardEggTypeID.Free ? k_check + m_levelData.FreeRewardEgg.Name : k_check + m_levelData.RareRewardEgg.Name;

        // When the level has a rare egg, the elite and exalted lists show the two-egg line,
        // because those tiers also receive the egg the free offer did not get. Otherwise they
        // repeat the free egg line.
        List_PremiumEggLine = m_levelData.RareRewardEgg != null ? "✔ 2 Dragon Eggs" : List_EggLine;

        List_EliteNestLine = k_check + m_levelData.EliteReward_Nest.Rarity.Name + " Egg Nest";
        List_ExaltedNestLine = k_check + m_levelData.ExaltedReward_Nest.Rarity.Name + " Mystery Nest";
    }

    private void UpdateRewardUI()
    {
        DrawnObject.CreateIcon_ForNGUI("Reward_Chest_Free", RewardFree.m_treasureIcon, true);
        DrawnObject.CreateIcon_ForNGUI("Reward_Chest_Elite", RewardElite.m_treasureIcon, true);
        DrawnObject.CreateIcon_ForNGUI("Reward_Chest_Exalted", RewardExalted.m_treasureIcon, true);


        DrawnObject.CreateIcon_ForNGUI("Premium_1_Root", RewardElite.m_drawnCurrencyIcon, true);
        DrawnObject.CreateIcon_ForNGUI("Premium_1_Root", RewardExalted.m_drawnCurrencyIcon, true);

        // The n0 format gives group separators and no decimals, per the current culture; 1350
        // becomes "1,350" in en-US.
        RewardElite.m_cost.text = string.Format("{0:n0}", EliteCost);
        RewardExalted.m_cost.text = string.Format("{0:n0}", ExaltedCost);

        Rarity_Free.FormatRarityLabel(RewardFree.m_label_bestItemRarity, Rarity_Free.Name);
        Rarity_Elite.FormatRarityLabel(RewardElite.m_label_bestItemRarity, Rarity_Elite.Name);
        Rarity_Exalted.FormatRarityLabel(RewardExalted.m_label_bestItemRarity, Rarity_Exalted.Name);

        // Labels below Epic lose their tween component. Unity removes it at the end of the frame,
        // and nothing in this class adds it back.
        if (Rarity_Free < Rarity.Rarities[RarityID.Epic])
        {
            Component_GameObjBaseAnimTween anim = RewardFree.m_label_bestItemRarity.gameObject.GetComponent<Component_GameObjBaseAnimTween>();
            if (anim)
            {
                Destroy(anim);
            }
        }
        if (Rarity_Elite < Rarity.Rarities[RarityID.Epic])
        {
            Component_GameObjBaseAnimTween anim = RewardElite.m_label_bestItemRarity.gameObject.GetComponent<Component_GameObjBaseAnimTween>();
            if (anim)
            {
                Destroy(anim);
            }
        }
        if (Rarity_Exalted < Rarity.Rarities[RarityID.Epic])
        {
            Component_GameObjBaseAnimTween anim = RewardExalted.m_label_bestItemRarity.gameObject.GetComponent<Component_GameObjBaseAnimTween>();
            if (anim)
            {
                Destroy(anim);
            }
        }

        SetItemLists();
    }

    private void SetItemLists()
    {
        var strBonusItem = I2.Loc.ScriptLocalization.Script.MenuItem_BonusItem;
        var strBonusItems = I2.Loc.ScriptLocalization.Script.MenuItem_BonusItems;

        RewardFree.m_label_itemList.text = List_EggLine;
        var numFree = NormalLoot_Free.Count - 1; // Subtract 1 because the egg is already counted in the list line.
        numFree += CreationLoot_Free.Count;
        if (numFree > 0)
        {
            RewardFree.m_label_itemList.text += "\n" + k_check + numFree + " ";
            // Chooses the localized singular or plural word for the bonus count.
            RewardFree.m_label_itemList.text += numFree == 1 ? strBonusItem : strBonusItems;
        }

        RewardElite.m_label_itemList.text = List_EliteNestLine + "\n" + List_PremiumEggLine;
        // Counts are cumulative. With the egg plus one chance item and one free creation object,
        // numFree is 2. Two elite objects make numElite 4, and one exalted object makes numExalted
        // 5.
        var numElite = numFree + CreationLoot_Elite.Count;
        if (numElite > 0)
        {
            RewardElite.m_label_itemList.text += "\n" + k_check + numElite + " ";
            RewardElite.m_label_itemList.text += numElite == 1 ? strBonusItem : strBonusItems;
        }

        RewardExalted.m_label_itemList.text = List_ExaltedNestLine + "\n" + List_EliteNestLine + "\n" + List_PremiumEggLine;
        var numExalted = numElite + CreationLoot_Exalted.Count;
        if (numExalted > 0)
        {
            RewardExalted.m_label_itemList.text += "\n" + k_check + numExalted + " ";
            RewardExalted.m_label_itemList.text += numExalted == 1 ? strBonusItem : strBonusItems;
        }
    }
    #endregion   


    #region COMPLETE REWARD CHOICE
    
    /// <summary>
    /// Returns true when the choice is completed now or was already completed. Returns false when
    /// nothing is selected or the charge fails, leaving the screen open for another try.
    /// </summary>
    public bool TryCompleteRewardChoice()
    {
        if (SelectedButton == null)
        {
            GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_SelectAReward_Title, I2.Loc.ScriptLocalization.Script.Dialog_SelectAReward_Body);
            return false;
        }

        // A repeated call reports an error and returns true without charging a second time.
        if (RewardPicked)
        {
            GuiManager.ErrorMessage("Already picked rewards, but we're trying to complete it again?");
            return true;
        }

        // The free button keeps chargeAmount at 0, which TryCharge accepts without touching any
        // currency.
        int chargeAmount = 0;
        if (SelectedButton == RewardElite)
        {
            chargeAmount = EliteCost;
        }
        else if (SelectedButton == RewardExalted)
        {
            chargeAmount = ExaltedCost;
        }

        var chargeSuccessful = TryCharge(chargeAmount);
        if (!chargeSuccessful)
        {
            return false;
        }

        // Set before saving so clicks are locked from here on.
        RewardPicked = true;

        SaveLoad.SaveBringHomeItems();

        return true;
    }

    /// <summary>
    /// A cost of 0 or less succeeds without touching any currency. Otherwise premium currency is
    /// charged, and any paid button other than Elite plays the hero sound.
    /// </summary>
    private bool TryCharge(int cost)
    {
        if (cost <= 0)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_LockInFreeRewards, 1);
            return true;
        }

        if (Currencies.CanAfford(CurrencyID.Premium, cost))
        {
            Currencies.Charge(CurrencyID.Premium, cost);
            if (SelectedButton == RewardElite)
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Appear_HighLevelObject, 1);
            }
            else
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Appear_HeroObject, 1);
            }
            return true;
        }

        // The selection stays as it was, so the player can pick a cheaper offer or retry.
        Currencies.ShowNotEnoughPremiumCurrency();
        return false;
    }
    #endregion 

    #region REWARDS REVIEW

    /// <summary>
    /// Hides the buttons and fills the grid before the review list transitions in.
    /// </summary>
    public void SwapToReview()
    {
        RewardButtonsContainer.SetActive(false);
        AddClaimedRewardsToReviewGrid();
        RewardsReviewList_UITransitioner.Show();
    }

    /// <summary>
    /// Rows follow the same order as GetAllRewardsAsSaveData. Free rows are always claimed; elite
    /// rows are claimed for an elite or exalted choice; exalted rows only for exalted.
    /// </summary>
    private void AddClaimedRewardsToReviewGrid()
    {
        // Free rewards.
        foreach (var matchObj in NormalLoot_Free)
        {
            AddClaimedRewardToGrid(matchObj, RewardTierID.Free, true);
        }
        foreach (var drawnObj in CreationLoot_Free)
        {
            AddClaimedRewardToGrid(drawnObj.Definition, RewardTierID.Free, true);
        }

        // Objects flagged to always go home are listed with the free tier.
        var forceTHList = DrawnObject.GetForceBringHomeList();
        foreach (var drawnObj in forceTHList)
        {
            AddClaimedRewardToGrid(drawnObj.Definition, RewardTierID.Free, true);
        }


        // Elite Rewards
        bool rewardPicked = (SelectedButton == RewardElite || SelectedButton == RewardExalted);

        AddClaimedRewardToGrid(m_levelData.EliteReward_Nest, RewardTierID.Elite, rewardPicked);

        foreach (var drawnObj in CreationLoot_Elite)
        {
            AddClaimedRewardToGrid(drawnObj.Definition, RewardTierID.Elite, rewardPicked);
        }

        // Free or Rare Egg
        if (RewardEggType == RewardEggTypeID.Free)
        {
            if (m_levelData.RareRewardEgg != null)
            {
                AddClaimedRewardToGrid(m_levelData.RareRewardEgg, RewardTierID.Elite, rewardPicked);
            }
        }
        else
        {
            if (m_levelData.FreeRewardEgg != null)
            {
                AddClaimedRewardToGrid(m_levelData.FreeRewardEgg, RewardTierID.Elite, rewardPicked);
            }
        }

        // Exalted Rewards
        rewardPicked = (SelectedButton == RewardExalted);

        AddClaimedRewardToGrid(m_levelData.ExaltedReward_Nest, RewardTierID.Exalted, rewardPicked);

        foreach (var drawnObj in CreationLoot_Exalted)
        {
            AddClaimedRewardToGrid(drawnObj.Definition, RewardTierID.Exalted, rewardPicked);
        }
    }

    private void AddClaimedRewardToGrid(MatchObjectDefinition def, RewardTierID tier, bool claimed)
    {
        // Each call instantiates a new row under the grid. This method never clears the grid.
        var item = NGUITools.AddChild(RewardsReviewList_Grid.gameObject, PrefabDB.GetPrefab("NGUI_RewardMenu_Scroll_Item"));
        var script = item.GetComponent<Component_NGUI_RewardScrollItem>();
        script.SetInfo(def, tier, claimed);
    }

    #endregion

    #region SAVE

    /// <summary>
    /// Static entry point that reads the singleton's current selection. It appends the new entries
    /// to previously saved bring-home data when some exists. Otherwise it wraps them in a new
    /// object.
    /// </summary>
    public static SaveData_BringHome GetSaveDataObject()
    {
        List<SaveData_DrawnObject> data = Singleton<Component_NGUI_LevelRewards>.Instance.GetAllRewardsAsSaveData();
        // An empty list only occurs if ChooseRewards never ran, because it always adds one egg to
        // NormalLoot_Free.
        if (data == null || data.Count == 0)
        {
            GuiManager.ErrorMessage("Tried to save level rewards, but there were none. " +
                                    "We shouldn't have gotten here if the level had no rewards. This is broken. Fix me!");
            return null;
        }

        var btHome = SaveLoad.Load_GetBringHomeItems();
        if (btHome != null)
        {
            // The loaded list is extended in place, so items saved earlier are kept.
            btHome.m_drawnObjectsData.AddRange(data);
            return btHome;
        }
        return new SaveData_BringHome() { m_drawnObjectsData = data };
    }

    /// <summary>
    /// Builds entries for everything the selection earns, cumulatively by tier. Gem spending is
    /// tracked here for elite and exalted, not in TryCharge.
    /// </summary>
    private List<SaveData_DrawnObject> GetAllRewardsAsSaveData()
    {
        var thingsToBringHome = new List<SaveData_DrawnObject>();

        // Add all free rewards that the were claimed officially.
        foreach (var def in NormalLoot_Free)
        {
            // NormalLoot_Free holds definitions, so they are converted directly. Creation loot
            // objects are live objects and go through ProcessRewardObjectForSave first.
            thingsToBringHome.Add(DrawnObject.Create_SaveData(def));
        }

        foreach (var drawnObj in CreationLoot_Free)
        {
            SaveLoad.ProcessRewardObjectForSave(drawnObj);
            thingsToBringHome.Add(drawnObj.GetSaveDataObject());
        }

        var forceTHList = DrawnObject.GetForceBringHomeList();
        foreach (var drawnObj in forceTHList)
        {
            SaveLoad.ProcessRewardObjectForSave(drawnObj);
            thingsToBringHome.Add(drawnObj.GetSaveDataObject());
        }

        // If we didn't pick elite or exalted, we're done so return here.
        if (SelectedButton == null || SelectedButton == RewardFree)
        {
            return thingsToBringHome;
        }


        // Player selected elite or exalted reward, so get those claimed rewards.
        // Add all the ELITE rewards that the were claimed officially.
        thingsToBringHome.Add(DrawnObject.Create_SaveData(m_levelData.EliteReward_Nest));
        foreach (var drawnObj in CreationLoot_Elite)
        {
            SaveLoad.ProcessRewardObjectForSave(drawnObj);
            thingsToBringHome.Add(drawnObj.GetSaveDataObject());
        }

        // Add the free or rare egg.
        if (RewardEggType == RewardEggTypeID.Free)
        {
            if (m_levelData.RareRewardEgg != null)
            {
                thingsToBringHome.Add(DrawnObject.Create_SaveData(m_levelData.RareRewardEgg));
            }
        }
        else
        {
            if (m_levelData.FreeRewardEgg != null)
            {
                thingsToBringHome.Add(DrawnObject.Create_SaveData(m_levelData.FreeRewardEgg));
            }
        }

        // If player selected Elite, we're done, so return.
        if (SelectedButton == RewardElite)
        {
            Track.SpendGems(m_levelData.LevelID, EliteCost, I2.Loc.ScriptLocalization.Script.Rewards_Elite);
            return thingsToBringHome;
        }


        // Player selected Exalted reward, so add those claimed rewards.
        // Add all the EXALTED rewards that the were claimed officially.
        thingsToBringHome.Add(DrawnObject.Create_SaveData(m_levelData.ExaltedReward_Nest));
        foreach (var drawnObj in CreationLoot_Exalted)
        {
            SaveLoad.ProcessRewardObjectForSave(drawnObj);
            thingsToBringHome.Add(drawnObj.GetSaveDataObject());
        }

        Track.SpendGems(m_levelData.LevelID, ExaltedCost, I2.Loc.ScriptLocalization.Script.Rewards_Exalted);
        return thingsToBringHome;
    }
    #endregion
}
