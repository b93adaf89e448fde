using System;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// The world map: its levels in sheet order, each unlocked once the one before it is won, and
/// entering a level for its energy cost.
/// </summary>
public class WorldMapManager : Singleton<WorldMapManager>
{
	/// <summary>
	/// A level's place on the map.
	/// </summary>
	public class MapLocation
	{
		public string m_levelID;
	}

	/// <summary>
	/// Set by the debug map's unlock button: every level counts as unlocked.
	/// </summary>
	public bool m_allLevelsUnlocked;

	/// <summary>
	/// The last map level that is unlocked; null when the map has no levels. Event levels are not on the map.
	/// </summary>
	public MapLocation GetHighestUnlockedLevel()
	{
		LevelData[] levels = LevelDataManager.LevelData.Values.Where(l => !l.IsAHomeArea && !l.IsEventLevel).ToArray();
		if (levels.Length == 0)
		{
			return null;
		}
		int highest = 0;
		while (highest + 1 < levels.Length && (m_allLevelsUnlocked || levels[highest].TimesWon > 0))
		{
			highest++;
		}
		return new MapLocation { m_levelID = levels[highest].LevelID };
	}

	/// <summary>
	/// Enters a level, paying its energy cost first when i_chargeEnergy is set; entering an event's
	/// level starts the event. Returns false, and calls i_onFailed, when the level is unknown or the
	/// energy is short.
	/// </summary>
	public static bool TryEnterLevelAndChargeProperEnergyCost(string i_levelID, bool i_chargeEnergy, Action i_onEntered, Action i_onFailed)
	{
		LevelData data;
		if (!LevelDataManager.LevelData.TryGetValue(i_levelID, out data) || (i_chargeEnergy && !Currencies.CanAfford(CurrencyID.Energy, data.EnergyCost)))
		{
			if (i_onFailed != null)
			{
				i_onFailed();
			}
			return false;
		}
		if (i_chargeEnergy)
		{
			Currencies.Charge(CurrencyID.Energy, data.EnergyCost);
		}
		Game.Instance.CurrentLevel = new Level { ID = i_levelID, Data = data };
		if (data.IsEventLevel)
		{
			BrataRen.MergeDragons.GGEventManager.AddLevelToStartedList(i_levelID);
		}
		Game.GameState = GameStateID.InLevel;
		InLevel_UIEventHandler.Instance.UpdateTimedEventOfferButton(data.IsAHomeArea, data.IsEventLevel);
		GGChallengeLevelController.Instance.Begin();
		if (data.HasWinCondition)
		{
			InLevel_UIEventHandler.Instance.ShowToWinPanel();
		}
		if (i_onEntered != null)
		{
			i_onEntered();
		}
		return true;
	}
}
