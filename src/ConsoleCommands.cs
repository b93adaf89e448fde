using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GGSaveLoad = BrataRen.MergeDragons.GGSaveLoad;


/**
 * @class ConsoleCommands
 * 
 * @brief Command list that can be typed into the debug console in real time.
 * Used for debugging and testing.
 */
public class ConsoleCommands : Singleton<ConsoleCommands>
{
	/// <summary>
	/// Unused within this class.
	/// </summary>
	private bool								m_keyPauseDownLastFrame;

	/// <summary>
	/// Static test switches, flipped by the toggle commands further down.
	/// </summary>
	public static bool TEST_CHALLENGES_MODE_ENABLED;
	public static bool TEST_ALWAYS_PROGRESSION_DUPE;

	
	/// Map of names (object IDs) to matching object data definitions that have been removed at runtime	
	/// so that I can easily execute a command to remove them and put them back.		
	System.Collections.Generic.Dictionary<string, MatchObjectDefinition> dataCache = new System.Collections.Generic.Dictionary<string, MatchObjectDefinition>();

	/// <summary>
	/// The else-if chain runs at most one of these actions per frame, and ToggleUI wins when
	/// several buttons are pressed together.
	/// </summary>
	private void Update()
	{
		if (Input.GetButtonDown("ToggleUI"))
		{
			ToggleUI();
		}
		else if (Input.GetButtonDown("CaptureScreenshots"))
		{
			// Screenshot capture only runs in debug builds; the button does nothing elsewhere.
			if (Debug.isDebugBuild)
			{
				Globals.CreateFromPrefab("ScreenshotSetCapture");
			}
		}
		else if (Input.GetButton("Delete") && MasterObjectMover.Instance.m_activeObject != null)
		{
			// GetButton rather than GetButtonDown, so this repeats every frame while Delete is
			// held and an object is still active.
			MasterObjectMover.Instance.m_activeObject.TrySell(true, true);
		}
	}

	/// <summary>
	///  Removes matching object data so that it is no longer accepted by the board, but not deleted from the DB.
	/// </summary>
	/// <param name="name"></param>
	public void RemoveMatchObjectData(string name)
	{		
		MatchObjectDefinition mDef = null;		
		// Names that are not current definitions are ignored.
		if (MatchObjectDefinition.Definitions.TryGetValue(name, out mDef))	
		{
			// add to cache if it was removed		
			if (!dataCache.ContainsKey(name))	
			{	
				// Only the first removed definition is cached, so removing the same name again
				// after a re-add keeps the cached instance.
				dataCache.Add(name, mDef);	
			}
			// remove it
			MatchObjectDefinition.Definitions.Remove(name);
		}
	}
	/// <summary>
	/// Adds back removed data.
	/// </summary>
	/// <param name="name"></param>
	public void ReAddMatchObjectData(string name)
	{			
		MatchObjectDefinition mDef = null;		
		// Does nothing for a name that was never removed through RemoveMatchObjectData.
		if (!dataCache.TryGetValue(name, out mDef))	
		{	
			return;	
		}
		// re-add to definitions		
		if (!MatchObjectDefinition.Definitions.ContainsKey(name))	
		{	
			// The cache entry is kept, so later remove/re-add cycles reuse the same definition
			// object. A name already present is left alone.
			MatchObjectDefinition.Definitions.Add(name, mDef);	
		}
	}

	/// <summary>
	/// Console Command -- removes Dreamflowers from decks.
	/// </summary>
	public void RemoveDreamflowerData()
	{
		RemoveMatchObjectData("Dreamflower_1");
	}

	/// <summary>
	/// Console Command -- adds back Dreamflowers.
	/// </summary>
	public void ReAddDreamflowerData()
	{
		ReAddMatchObjectData("Dreamflower_1");
	}

    // Console command: asks for confirmation, then spawns every directly spawnable object.
    public void SpawnAllObjects()
	{
		if (!Game.InLevelOrHome)
		{
			return;
		}
		// The spawn happens only when the confirm button's callback runs; closing the popup spawns
		// nothing.
		BrataRen.MergeDragons.UI.PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button("Spawn All?", "Do you really want to spawn ALL OBJECTS?", "Do it!", true, SpawnAllObjects_Confirmed));
    }

    // Spawns every directly spawnable object.
    private void SpawnAllObjects_Confirmed()
	{
		// Every spawn starts at the board centre and moves to a free cell; objects that cannot
		// spawn directly are skipped.
		foreach (string matchObjPrefab in MatchObjectDefinition.Definitions.Keys)
		{	
			MatchObjectDefinition matchObjDef = MatchObjectDefinition.Definitions[matchObjPrefab];
			if (!matchObjDef.CanSpawnDirectly)	
			{	
				continue;
			}
			DrawnObject.CreateAtPointAndSwoopToFreeCell(matchObjPrefab, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
		}
	}

    // Console command: asks for confirmation, then spawns every dragon and egg.
    public void SpawnAllDragons()
	{
		if (!Game.InLevelOrHome)
		{
			return;
		}
		BrataRen.MergeDragons.UI.PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button("Spawn All Dragons?", "Do you really want to spawn ALL DRAGONS?", "Do it!", true, SpawnAllDragons_Confirmed));
    }

    // Spawns every directly spawnable dragon and egg.
    private void SpawnAllDragons_Confirmed()
	{
		foreach (string matchObjPrefab in MatchObjectDefinition.Definitions.Keys)
		{	
			MatchObjectDefinition matchObjDef = MatchObjectDefinition.Definitions[matchObjPrefab];
			if (!matchObjDef.CanSpawnDirectly)	
			{	
				continue;
			}
			// Only monsters and eggs pass, and both must also be directly spawnable.
			if (matchObjDef.Type == MatchObjectDefinitionTypeID.Monster || matchObjDef.IsEgg)
            {
				DrawnObject.CreateAtPointAndSwoopToFreeCell(matchObjPrefab, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
			}
		}
	}

    /// <summary> Spawn onto the cell nearest the ghost center. This one will check asset bundles too. It requires Prefab string ID. </summary>
    public void SpawnObjectType(string prefabSubstring) {
        // Spawns one copy.
        SpawnObjectType(prefabSubstring, 1);
    }

    /// <summary> Spawn onto the cell nearest the ghost center. This one will check asset bundles too. It requires Prefab string ID. </summary>
    public void SpawnObjectType(string prefabID, int numToSpawn) {
		if (!Game.InLevelOrHome)
		{
			return;
		}
        MatchObjectDefinition mDef;
        // An exact ID match spawns only that object. Any other text falls through to SpawnMass as
        // a substring, so one call can spawn many types.
        if (MatchObjectDefinition.Definitions.ContainsKey(prefabID)) {
            mDef = MatchObjectDefinition.Definitions[prefabID];
            // A definition that cannot be spawned directly is skipped without a message.
            if (!mDef.CanSpawnDirectly) {
                return;
            }
            // Bundled prefabs must load before spawning, so these spawns happen later in the
            // callback and never happen if the load yields null.
            if (BrataRen.MergeDragons.GGServices.GetAssetBundleService().IsAssetBundled(prefabID)) {
                // use async load
                PrefabDB.GetPrefabAsync<GameObject>(prefabID, (GameObject prefab) => {
                    if (prefab != null) {
                        for (int i = 0; i < numToSpawn; i++) {
                            DrawnObject.CreateAtPointAndSwoopToFreeCell(prefabID, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
                        }
                    }
                });
			}
			else
			{
				for (int i = 0; i < numToSpawn; i++)
				{
					DrawnObject.CreateAtPointAndSwoopToFreeCell(prefabID, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
				}
			}
		}
		else
		{
			// Example: a substring matching three spawnable IDs with numToSpawn 2 spawns six
			// objects.
			SpawnMass(prefabID, numToSpawn);
		}
	}

	/// <summary> Spawn onto the cell nearest the ghost center. This one will check asset bundles too. It requires full or partial prefab string ID. </summary>
	public void SpawnMass(string prefabSubstring)
	{
		SpawnMass(prefabSubstring, 1);
	}
	/// <summary> Spawn onto the cell nearest the ghost center. This one will check asset bundles too. It requires full or partial prefab string ID. </summary>
	public void SpawnMass(string prefabSubstring, int numToSpawn)
	{
		if (!Game.InLevelOrHome)
		{
			return;
		}		
		// Every directly spawnable key that contains the substring matches. The match is
		// case-sensitive, and an empty substring matches all of them.
		foreach (string matchObjPrefab in MatchObjectDefinition.Definitions.Keys)
		{	
			MatchObjectDefinition matchObjDef = MatchObjectDefinition.Definitions[matchObjPrefab];
			if (!matchObjDef.CanSpawnDirectly)	
			{	
				continue;
			}
			
			if (matchObjPrefab.Contains(prefabSubstring))	
			{	
				for  (int i = 0; i < numToSpawn; i++)	
				{	
					DrawnObject.CreateAtPointAndSwoopToFreeCell(matchObjPrefab, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
				}
			}
		}
	}

    /// <summary> Spawn From List of IDs (csv). </summary>
    public void SpawnFromList(string ids, string counts) {
        // Example: ids "A,B" with counts "2,1" spawns two A and one B. Both lists must have the
        // same number of entries.
        var strArray = ids.Split(',');
        var strCounts = counts.Split(',');
        int[] numCounts = null;
        if (strCounts.Length > 0) {
            numCounts = new int[strCounts.Length];
            for (var i = 0; i < numCounts.Length; i++) {
                // A count that is not a number throws here, before anything spawns.
                numCounts[i] = Convert.ToInt32(strCounts[i]);
            }
        }
        SpawnFromList_Ex(strArray, numCounts);
    }

    /// <summary> Spawn From List of IDs. </summary>
    void SpawnFromList_Ex(string[] ids, int[] counts) {
        if (ids == null || counts == null) {
            GuiManager.ErrorMessage("Either the IDs string array or Counts int array were null.");
            return;
        }
        if (ids.Length != counts.Length) {
            GuiManager.ErrorMessage("Expected 2 arrays: string array of IDs, and int array of counts. They need to match in length. Lengths were not matching.");
            return;
        }
        for (var i = 0; i < ids.Length; i++) {
            var id = ids[i];
            var count = counts[i];
            for (var j = 0; j < count; j++) {
                // These spawn from the origin, not from the board centre used by the other spawn
                // commands.
                DrawnObject.CreateAtPointAndSwoopToFreeCell(id, Vector2.zero);
            }
        }
    }

    /// <summary> Spawns three each of a set of flowers and trees. </summary>
	public void SpawnFlowers()
	{
		 // Each call goes through SpawnObjectType, so an ID that is not an exact key is used as a
		 // substring.
		 SpawnObjectType("Dreamflower_5", 3);
		 SpawnObjectType("LifeTree_7", 3);
         SpawnObjectType("Elder_Tree_9", 3);
		 SpawnObjectType("Elder_Tree_10", 3);
         SpawnObjectType("Sp_Elder_Tree_7", 3);
         SpawnObjectType("Green_Treen_9", 3);
         SpawnObjectType("Green_Treen_4", 3);
         SpawnObjectType("Green_Treen_5", 3);
    }

	/// <summary> Kills all objects that are not icons. </summary>
	public void DestroyAllObjects()	
	{		
		List<DrawnObject> drawnObjects = DrawnObject.GetAllDrawnObjects();
		foreach (DrawnObject dObj in drawnObjects)		
		{			
			// Icons are left alive; everything else is marked dying with the cheat reason.
			if (dObj.IsIcon)			
			{				
				continue;			
			}
			dObj.TrySetToDying(DeathReasonID.CheatUsed);		
		}	
	}

	/// <summary> Set Premium Crystals. </summary>
	public void SetPremium(int amount) {
        // The cap is raised first so the amount set on the next line fits under it.
        Currencies.MakeSureCapIsAtLeast(CurrencyID.Premium, amount);
        Currencies.SetCurrencyAmount(CurrencyID.Premium, amount, true);
    }

    /// <summary> Set Amethysts. </summary>
    public void SetStone(int amount) {
        Currencies.MakeSureCapIsAtLeast(CurrencyID.Stone, amount);
        Currencies.SetCurrencyAmount(CurrencyID.Stone, amount, true);
    }

    /// <summary> Set Emblems. </summary>
    public void SetCoins(int amount) {
        Currencies.MakeSureCapIsAtLeast(CurrencyID.Emblems, amount);
        Currencies.SetCurrencyAmount(CurrencyID.Emblems, amount, true);
    }
    /// <summary> Set Energy Currency. </summary>
    public void SetEnergy(int amount) {
        Currencies.MakeSureCapIsAtLeast(CurrencyID.Energy, amount);
        Currencies.SetCurrencyAmount(CurrencyID.Energy, amount, true);
    }
    /// <summary> Set Emblem Cap. </summary>
    public void SetCapCoins(int amount) {
		Currencies.DEBUG_CheatCapTo(CurrencyID.Emblems, amount);
	}
    /// <summary> Set Amethyst Cap. </summary>
    public void SetCapStone(int amount) {
		Currencies.DEBUG_CheatCapTo(CurrencyID.Stone, amount);
	}
    /// <summary> Set DragonPower. </summary>
    public void SetDragonPower(int power) {
        DrawnObject.CheatDragonPowerTo(power);
    }

    /// <summary> Shake The Camera. </summary>
    public void ShakeCamera(float amount, float seconds) {        
        Tween.ShakeCamera(amount, seconds);
    }

    /// <summary> Tries to Heal All Land. </summary>
    public void HealAllLand()
    {
        // Only runs inside a level.
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        foreach (Cell c in Board.Instance.DeadCells)
        {
            c.DeathComponent.InstantHeal(1f);
        }
    }

    /// <summary> Tries to Heal X Cells. </summary> 	
	public void HealTiles(int numToHeal)	
	{		
		for (int i = 0; i < numToHeal; i++)		
		{			
			// Stops early when fewer dead cells exist than requested.
			if (Board.Instance.DeadCells.Count <= i)			
			{				
				return;			
			}			
			Cell c = Board.Instance.DeadCells[i];
			c.DeathComponent.InstantHeal(1f);		
		}	
	}

	/// <summary> Tries to Kill X Cells. </summary> 	
	public void KillTiles(int numToKill)	
	{		
		for (int i = 0; i < numToKill; i++)		
		{			
			// Always takes the first living cell; each pass reaches a different cell only if
			// MakeDead removes it from LivingCells.
			if (Board.Instance.LivingCells.Count == 0)			
			{				
				return;			
			}			
			Cell c = Board.Instance.LivingCells[0];
			c.MakeDead(1);		
		}	
	}

	/// <summary> Heals your land, and wins. </summary>
	public void Win()
	{
        // Home areas cannot be won.
        if (Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.Data.IsAHomeArea)
        {
            return;
        }
        // Land is healed before the level completes, so completion sees a fully healed board.
        HealAllLand();
        Game.Instance.LevelCompleted();
    }

    /// <summary> Spawns the next enemy in the Enemy Scenario. </summary>
    public void SpawnNextEnemy()
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        // The enemy commands below all need a level with an enemy scenario and log instead of
        // acting when it is missing.
        if (Game.Instance.CurrentLevel.Data.EnemyScenario == null)
        {
            Globals.LogUnityMessage("This level has no Enemy Scenario Director!");
            return;
        }
        EnemyDirector.Instance.Cheat_SpawnNextEnemy();
    }

    /// <summary> Forces the next Onslaught to begin at the end of the Enemy Scenario list. </summary>
    public void NextOnslaught()
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        if (Game.Instance.CurrentLevel.Data.EnemyScenario == null)
        {
            Globals.LogUnityMessage("This level has no Enemy Scenario Director!");
            return;
        }
        EnemyDirector.Instance.ForceNextOnslaught();
    }
    /// <summary> Spawns The Next Enemy, And Forced. </summary>
    public void ForceAnEnemy()
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        if (Game.Instance.CurrentLevel.Data.EnemyScenario == null)
        {
            Globals.LogUnityMessage("This level has no Enemy Scenario Director!");
            return;
        }
        EnemyDirector.Instance.ForceAnEnemy();
    }

    /// <summary> Kills All Enemies, And Turns Them Off. </summary>
    public void EnemiesOff()
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        if (Game.Instance.CurrentLevel.Data.EnemyScenario == null)
        {
            Globals.LogUnityMessage("This level has no Enemy Scenario Director!");
            return;
        }
        // The flag is set before killing, so the enemies removed here are killed with the flag
        // already on.
        DEBUG.EnemiesOff = true;
        Globals.LogUnityMessage("Enemies are OFF.");
        foreach (Enemy enemy in Enemy.Enemies)
        {
            enemy.TrySetToDying(DeathReasonID.CheatUsed);
        }
    }

    /// <summary> Turns On Enemies. </summary>
    public void EnemiesOn()
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        if (Game.Instance.CurrentLevel.Data.EnemyScenario == null)
        {
            Globals.LogUnityMessage("This level has no Enemy Scenario Director!");
            return;
        }
        // Only clears the flag; enemies killed by EnemiesOff do not come back.
        DEBUG.EnemiesOff = false;
        Globals.LogUnityMessage("Enemies are back ON again.");
    }



    /// <summary> Simulate a purchase - use Unity IAP ID "tiny" to guarantee success. </summary>
    public void TestPurchase()
    {
        // Needs billing to be ready and at least one premium pack defined.
        if (!Billing.Ready)
        {
            return;
        }
        if (PremiumCurrencyPackDefinition.Definitions.Count == 0)
        {
            return;
        }
        TestPurchase(k_testUnityIAPPurchaseID);
    }
    /// <summary> Will make a test purchase with particular ID. </summary>
    public void TestPurchase(string itemID)
    {
        // The ID must be a key of DefinitionMap; unknown IDs show an error instead of starting a
        // purchase.
        if (!PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(itemID))
        {
            GuiManager.ErrorMessage("Could not find purchasable item definition with Unity IAP ID: " + itemID);
            return;
        }
        Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.DefinitionMap[itemID]);
    }

    /// <summary> Make the Rating prompt appear. </summary>
    public void ShowRatingDialog()
    {
        UniRate.Instance.PromptIfNetworkAvailable();
    }

    /// <summary> Make the Rating prompt appear if user meets the requirements. </summary>
    public void TryShowRatingDialog()
    {
        bool didShow = Game.Instance.TryShowRatingDialog();
        if (!didShow)
        {
            GuiManager.ErrorMessage("The requirements for showing the Rating prompt have not been met yet.");
        }
    }

    /// <summary> Reset Rating Prompt Requirments - so that it will show again in the future. </summary>
    public void ResetRatingDialog()
    {
        UniRate.Instance.Reset();
    }

    /// <summary> Set the time-stamp on the countdown till the next energy. </summary>
    public void SetEnergySecsLeft(int secondsLeft)
    {
        // Sets the stored next-energy time. The visible countdown is refreshed only if an energy
        // appointment component exists in the scene.
        Currencies.s_nextEnergyTime = new TimeStamp(secondsLeft);
        Component_EnergyAppointment apptComponent = FindObjectOfType<Component_EnergyAppointment>();
        if (apptComponent == null)
        {
            return;
        }
        apptComponent.Cheat_ApptChanged();
    }

    /// <summary> Toggle All Monsters Relaxing. </summary>
    public void RelaxAll(bool relax)    {
        DEBUG.ForceAllMonstersToRelax = relax;
    }
    /// <summary> Toggle All Monsters Sleeping. </summary>
    public void SleepAll(bool sleep)
    {
        DEBUG.ForceAllMonstersToSleep = sleep;
    }
    /// <summary> Wake Up All Monsters. </summary>
    public void WakeAll()
    {
        // Both force flags are cleared first so woken monsters are not put back to sleep or rest.
        DEBUG.ForceAllMonstersToSleep = false;
        DEBUG.ForceAllMonstersToRelax = false;
        // With no monster houses the flags are still cleared.
        if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.MonsterHouse))
        {
            return;
        }
        List<DrawnObject> monsterHouses = DrawnObject.CategoryObjects[CategoryID.MonsterHouse];
        foreach (DrawnObject dObj in monsterHouses)
        {
            dObj.Home.SpedUp_WakeAllDragons();
            dObj.Home.EjectAllMonstersWithoutRest();
        }
    }

    /// <summary> Set Times Won Since Last Level - only works in a level. </summary> 
    public void SetTimesWonSinceLastReward(int timesWon)
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        Game.Instance.CurrentLevel.Data.TimesWonSinceLastReward = timesWon;
    }



    /// <summary> Force-Set all Discovery items to discovered. </summary>
    public void DiscoverAll()
    {
        foreach (MatchObjectDefinition mDef in MatchObjectDefinition.Definitions.Values)
        {
            mDef.m_discoveryState = DiscoveryItemStateID.Discovered;
        }
    }

    /// <summary> Unfogs all FogAreas on the map instantly. </summary>
    public void UnfogAll()
    {
        foreach (Component_FogArea fogArea in Board.Instance.m_fogMap.FogAreas.Values)
        {
            fogArea.DEBUG_UnfogInstantly();
        }
    }

    /// <summary> Toggle Camera Debugger on and off. </summary>
    public void ToggleCameraDebug()
    {
        // Both camera labels follow one toggle. Outside a level, home or the world map only the
        // flags change.
        DEBUG.CameraDebugCoordsEnabled = !DEBUG.CameraDebugCoordsEnabled;
        DEBUG.CameraDebugStateEnabled = DEBUG.CameraDebugCoordsEnabled;
        if (Game.InLevelOrHome)
        {
            InLevel_UIEventHandler.Instance.Label_Debug_CameraText.gameObject.SetActive(DEBUG.CameraDebugCoordsEnabled);
            InLevel_UIEventHandler.Instance.Label_Debug_CameraState.gameObject.SetActive(DEBUG.CameraDebugStateEnabled);

        }
        else if (Game.InWorld)
        {
            WorldMap_UIEventHandler.Instance.Label_Debug_CameraText.gameObject.SetActive(DEBUG.CameraDebugCoordsEnabled);
            WorldMap_UIEventHandler.Instance.Label_Debug_CameraState.gameObject.SetActive(DEBUG.CameraDebugStateEnabled);
        }
    }

    /// <summary> Unlock Levels Via Debug Map UI. </summary>
    public void ToggleLevelUnlocks() {
        if (!Game.InWorld) {
            return;
        }
        WorldMap_UIEventHandler.Instance.UnlockAllLevelsButtonClicked();
    }

    /// <summary> Show PreRate Dialog. </summary>
    public void ShowPreRateDialog() {
        Game.Instance.ShowPreRateDialog();
    }

    public void Shop_ResetOneTimePurchases()
    {
        ShopSaveManager.Debug_ResetOneTimePurchases();
    }
    public void Shop_ResetUnlocks()
    {
        ShopSaveManager.Debug_ResetShopUnlocks();
    }
    public void Shop_ResetTimedShop()
    {
        ShopSaveManager.Debug_ResetTimedShopEntries();
        // Saved at once so the reset survives a restart.
        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        Debug.LogWarning("[BrataRen] DEBUG -- reset timed shop entries");
    }
    public void DailyPass_Clear() {
        DailyPass.Debug_ClearDailyPass();
    }

    public void DailyPass_ClearToday() {
		DailyPass.Debug_SetTodayAsNotCollected();
    }
    public void DailyPass_SetDaysLeft(int numDaysLeft) {
        DailyPass.Debug_SetDaysLeft(numDaysLeft);
    }

    public void DeleteAllSaves()
    {
        SaveLoad.DELETE_ALL_SAVES();
    }

    /// <summary> Set Level Stars. </summary>
    public void SetStars(int numStars) {
        LevelDataManager.TotalLevelStarsEarned = numStars;
        // Shop pips are refreshed so they show the new star total.
        Currencies.UpdateShopPips();
    }

    /// <summary> Add Camp Stars. </summary>
    public void AddCampStars(int numStars) {
        if (!Game.InAHomeArea) {
            Debug.Log("NOTICE: Add Camp Stars must be called while in Camp.");
            return;
        }

        foreach (Goal goal in GoalManager.AllGoals) {
            // Only incomplete, non-fog goals of "Level_Home" count.
            if (goal.Complete || goal.LevelID != Level.HOME_LEVEL_ID || goal.IsFogGoal) {
                continue;
            }
            goal.ForceComplete();
            goal.Debug_TryCompleteGoalInUI();
            numStars--;
            // The check follows the decrement, so a count of zero or less still completes one
            // goal.
            if (numStars <= 0) {
                break;
            }
        }
        // The star tally is refreshed once, after all goals are completed.
        InLevel_UIEventHandler.Instance.ForceUpdateHomeStarTally(true);
    }

    /// <summary> Add Camp Stars From Chain. </summary>
    public void AddCampStars_ForChain(string chainID, int numStars) {
        if (!Game.InAHomeArea) {
            Debug.Log("NOTICE: Cheating camp quest stars must be called while in Camp.");
            return;
        }

        GoalChainID chain = GoalChainID.NONE;
        try {
            // Unknown chain names throw and are reported as an error.
            chain = Globals.GetEnumValue<GoalChainID>(chainID);
        } catch {
            GuiManager.ErrorMessage("The first argument should be A or B or C to specify a chain, the second argument is the number of quests to complete.");
            return;
        }

        foreach (Goal goal in GoalManager.AllGoals) {
            if (goal.Complete || goal.LevelID != Level.HOME_LEVEL_ID || goal.IsFogGoal) {
                continue;
            }
            if (goal.ChainID != chain) {
                continue;
            }
            goal.ForceComplete();
            goal.Debug_TryCompleteGoalInUI();
            numStars--;
            if (numStars <= 0) {
                break;
            }
        }

        InLevel_UIEventHandler.Instance.ForceUpdateHomeStarTally(true);
    }

    /// <summary> skip a quest (in camp) </summary>
    /// <param name="chainId">either 0, 1 or 2</param>
    public void SkipQuestFromChain(int chainId) {
        if (Game.Instance.CurrentLevel == null) {
            Debug.Log("CurrentLevel is null");
            return;
        }

        // chainId is used directly as an index, so it must be a valid index into ActiveStarGoals.
        Goal goal = Game.Instance.CurrentLevel.Data.ActiveStarGoals[chainId];
        if (goal == null) {
            Debug.Log("goal is null for chain ID: "+chainId);
            return;
        }

        goal.Skip();
    }

    /// <summary> World Map Free Pan. </summary>
    public void WorldMapFreePan() {
        DEBUG.CameraBoundsUnlocked = !DEBUG.CameraBoundsUnlocked;
    }

    /// <summary> Time Scale. </summary>
    public void TimeScale(float timeScale)
    {
        // A value of zero pauses anything driven by scaled time.
        Time.timeScale = timeScale;
    }
    /// <summary> Disable All Quest Progress. </summary>
    public void DisableGoalProgress()
    {
        GoalManager.DisableGoalProgression();
    }
    /// <summary> Enable Quest Progress. </summary>
    public void EnableGoalProgress()
    {
        GoalManager.EnableGoalProgression();
    }

    /// <summary> Toggle all UI On or Off. </summary>
    public void ToggleUI()
    {
        GuiManager.UIRoot.SetActive(!GuiManager.UIRoot.activeSelf);
    }
    /// <summary> Toggles autonomy for all monsters. </summary>
    public void ToggleAutonomy()
    {
        Monster.Cheat_AllAutonomyOn = !Monster.Cheat_AllAutonomyOn;
    }
    /// <summary> Toggles Matches On or Off. </summary>
    public void ToggleMatching()
    {
        DEBUG.DisableMatching = !DEBUG.DisableMatching;
    }

    public static bool TEST_SimulateAndroidBackButtonPress = false;

    /// <summary> Simulates pressing by android built-in back button. </summary>
    public void SimulateAndroidBackButtonPress()
    {
        TEST_SimulateAndroidBackButtonPress = true;
    }

    /// <summary> Clears buy/trade chests data from the player save. </summary>
    public void DeleteSavedVictoryChests()
    {
        BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.DeleteChestsInventory();
        // Saved at once so the cleared chests persist.
        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject()); // save to disk
    }

    /// <summary> Resets (Repeats) Tutorial. </summary>
    public void ResetTutorial()
    {
        // Tip progress, saved tutorial data and the tracking state are all reset, so the tutorial
        // can run again from the start.
        TomeTip.ResetAllProgress();
        GGSaveLoad.ClearTutorialData();
        Track.ResetTutorial();
    }

    private const string k_testUnityIAPPurchaseID = "tiny";

    /// <summary> Toggle Challenges Mode On or Off For Campaign/Ascent Diff Rewards. </summary>
    public void ToggleChallengesTestMode()
    {
        TEST_CHALLENGES_MODE_ENABLED = !TEST_CHALLENGES_MODE_ENABLED;
    }

    /// <summary> Toggle On or Off That Progression Collections Always Try To Dupe (Easier Testing?) </summary>
    public void ToggleAlwaysProgressionDupe()
    {
        TEST_ALWAYS_PROGRESSION_DUPE = !TEST_ALWAYS_PROGRESSION_DUPE;
    }

    /// <summary> Dumps all Timer Data to the Debug Console </summary>
    public void DumpTimerData()
    {
        // A missing or empty entry is reported as NULL.
        string timerString = BrataRen.MergeDragons.GGServices.GetDB().GetString("md__timermanager", string.Empty);
        if (!string.IsNullOrEmpty(timerString))    {
            Debug.Log("DumpTimerData:\n" + timerString);

        }
        else
        {
            Debug.Log("DumpTimerData: NULL");
        }
    }

    /// <summary> Removes the timers that are stored in the timer service </summary>
    public void RemoveTimersFromDisk()
    {
        List<string> timers = BrataRen.MergeDragons.GGServices.GetTimerService().GetTimerIDList();
        // A null or empty ID list removes nothing.
        if (timers != null && timers.Count > 0)
        {
            for (int i = 0; i < timers.Count; i++)
            {
                BrataRen.MergeDragons.GGServices.GetTimerService().RemoveTimer(timers[i]); // remove all the timers
            }
        }
    }

    /// <summary> Shows a tutorial/tip dialog by ID. </summary>
    public void ShowTutorial(string id)
    {
        // Repeats are allowed only for this one dialog; the previous setting is restored
        // afterwards.
        bool prevTipsAllowRepeats = DEBUG.Tips_AllowRepeats;
        DEBUG.Tips_AllowRepeats = true;
        TomeTip.ShowDialog(id);
        DEBUG.Tips_AllowRepeats = prevTipsAllowRepeats;
    }

    /// <summary> Fast forward to the next daily chest. </summary>
    public void SpawnNextDailyChest() {
        BrataRen.MergeDragons.GGDailyChestsManager.FastForwardToNextChest();
    }

    /// <summary> Just wins the next level. </summary>
    public void WinNextLevel()
    {
        if (!WorldMapManager.Exists || !WorldMap_UIEventHandler.Exists)
        {
            Debug.LogWarning(" ==> DEBUG ==> Failed to auto-win level: world map does not exist.");
            return;
        }

        // The level shown in the info panel is used first; with none, the highest unlocked level
        // is used.
        string nextPlayableLevel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.GetCurrentLevelID();
        if (string.IsNullOrEmpty(nextPlayableLevel))
        {
            var mLoc = WorldMapManager.Instance.GetHighestUnlockedLevel();
            if (mLoc == null)
            {
                Debug.LogWarning(" ==> DEBUG ==> Failed to auto-win level: couldn't choose a level!");
                return;
            }
            nextPlayableLevel = mLoc.m_levelID;
        }

        LevelData levelData;
        if (!LevelDataManager.LevelData.TryGetValue(nextPlayableLevel, out levelData))
        {
            Debug.LogWarningFormat(" ==> DEBUG ==> Failed to auto-win level {0}: level data not found!", nextPlayableLevel);
            return;
        }
        // Levels that have already been won are refused, so only a first win is faked.
        if (levelData.TimesWon > 0)
        {
            Debug.LogWarningFormat(" ==> DEBUG ==> Failed to auto-win level {0}: level was already completed!", nextPlayableLevel);
            return;
        }

        Debug.Log(" ==> DEBUG ==> auto-win selected level: " + nextPlayableLevel);

        // 0) mark as completed for first time now as-if the player just completed it.
        if (levelData.TimesWon == 0)
        {
            Game.Instance.m_levelIDJustCompletedForFirstTime = nextPlayableLevel;
        }

        // 1) override with completed level data: set wins and also stars and scores and times just in case of future checks on those data.
        levelData.TimesWon = 1;
        levelData.BestTime = 1f;
        levelData.HighScore = 100;
        levelData.MaxStarsAchieved = 1;
        // The changed data goes back into the map so the rest of the game reads the completed
        // level.
        LevelDataManager.LevelData[nextPlayableLevel] = levelData;

        // 2) save to local database for persistence
        var saveDataObject = levelData.GetSaveDataObject();
        saveDataObject.m_timesWon = levelData.TimesWon;
        saveDataObject.m_bestTime = levelData.BestTime;
        saveDataObject.m_highScore = levelData.HighScore;
        saveDataObject.m_maxStarsAchieved = levelData.MaxStarsAchieved;

        // The level stats are written to the save so the win lasts beyond this session.
        GGSaveLoad.SaveLevelStats(saveDataObject, levelData.LevelID);

        // 3) reload world map UI to make the updates take effect
        Game.Instance.Request_LoadWorldMap(true);
    }

    /// <summary> Set Life Secs Left. </summary>
	[Obsolete("'Life' currency is deprecated!")]
    public void SetLifeSecsLeft(int secondsLeft)
    {
        // Only logs an error; no value is changed.
        Debug.LogError("'Life' currency is deprecated!");
    }
}
