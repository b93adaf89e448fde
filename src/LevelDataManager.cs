/*
 * Reads the levels sheet once, on the first get of LevelData, into a dictionary keyed by level ID.
 * Each reward cell is resolved to an object definition and each level gets the results saved for
 * it. Home stars are counted from completed home goals, while map stars are one stored integer.
 * Because reward cells are looked up in MatchObjectDefinition.Definitions, LoadDefinitions must
 * have run before the first read.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;

/// <summary>
/// The levels from the levels sheet, in map order, with the results saved for each
/// (GGSaveLoad.SaveLevelStats writes them).
/// </summary>
public static class LevelDataManager
{
	private const string FILE_LEVELS = "_Data_Levels";
	internal const string k_dbKeyLevelStars = "md__levelstars";

	private static Dictionary<string, LevelData> levelData;

	public static Dictionary<string, LevelData> LevelData
	{
		get
		{
			if (levelData == null)
			{
				levelData = new Dictionary<string, LevelData>();
				foreach (ExcelRow row in new ExcelTextDatabase(FILE_LEVELS).Rows)
				{
					// An empty cell gives a null scenario; "a, b" splits on commas and trims to
					// ["a", "b"].
					string enemies = (string)row["Enemy Scenario"];
					LevelData data = new LevelData
					{
						LevelID = (string)row["Level ID"],
						IsAHomeArea = (bool)row["Home Area"],
						IsEventLevel = (bool)row["Event Level"],
						EnemyScenario = enemies.Length == 0 ? null : enemies.Split(',').Select(e => e.Trim()).ToList(),
						EnergyCost = (int)row["Energy Cost"],
						FreeRewardEgg = definition(row["Free Reward Egg"]),
						RareRewardEgg = definition(row["Rare Reward Egg"]),
						FreeReward_Chance1 = definition(row["Free Reward Chance 1"]),
						FreeReward_Chance2 = definition(row["Free Reward Chance 2"]),
						FreeReward_CreationLootCount = (RangeI)row["Free Reward Creation Loot"],
						EliteReward_CreationLootCount = (RangeI)row["Elite Reward Creation Loot"],
						ExaltedReward_CreationLootCount = (RangeI)row["Exalted Reward Creation Loot"],
						EliteReward_Nest = definition(row["Elite Reward Nest"]),
						ExaltedReward_Nest = definition(row["Exalted Reward Nest"]),
						MaxFreeLoot = (int)row["Max Free Loot"],
						LevelCompletion_PrefabName = (string)row["Win Object"],
						LevelCompletion_PrefabAmount = (int)row["Win Amount"]
					};
					// Only a level with a challenge reward cell gets ChallengeData; every other
					// level keeps null.
					if (row["Challenge Reward"].HasValue)
					{
						data.ChallengeData = new ChallengeLevelV2Data { Reward = definition(row["Challenge Reward"]), RewardDupeCostGems = (int)row["Challenge Reward Dupe Gems"] };
					}
					// A level with no saved stats keeps zero wins, time, score and stars.
					SaveData_LevelStats stats = GGSaveLoad.LoadLevelStats(data.LevelID);
					if (stats != null)
					{
						data.TimesWon = stats.m_timesWon;
						data.BestTime = stats.m_bestTime;
						data.HighScore = stats.m_highScore;
						data.MaxStarsAchieved = stats.m_maxStarsAchieved;
					}
					// Add throws on a repeated Level ID, so each ID may appear only once in the
					// sheet.
					levelData.Add(data.LevelID, data);
				}
			}
			return levelData;
		}
	}

	private static MatchObjectDefinition definition(ExcelCell i_prefab)
	{
		// An empty cell gives null, but a named prefab missing from Definitions throws.
		return i_prefab.HasValue ? MatchObjectDefinition.Definitions[(string)i_prefab] : null;
	}

	/// <summary>
	/// The stars earned in the home camp: one for each of its quests complete.
	/// </summary>
	public static int TotalHomeStarsEarned
	{
		get { return GoalManager.AllGoals.Count(goal => goal.Complete && goal.LevelID == Level.HOME_LEVEL_ID); }
	}

	/// <summary>
	/// The stars earned on the map's levels.
	/// </summary>
	public static int TotalLevelStarsEarned
	{
		get { return GGServices.GetDB().GetInt(k_dbKeyLevelStars); }
		set { GGServices.GetDB().SetInt(k_dbKeyLevelStars, value, true); }
	}
}
