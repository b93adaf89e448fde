using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A level from the levels sheet, with the player's results on it.
/// </summary>
public class LevelData
{
	public string LevelID;
	public bool IsAHomeArea;
	public bool IsEventLevel;
	/// <summary>
	/// The enemies the level sends, in order; null when it has no enemy scenario.
	/// </summary>
	public List<string> EnemyScenario;
	public int EnergyCost;

	/// <summary>
	/// The level-end rewards: the free egg (or, by chance, the rare one) and up to two more free
	/// objects; how many objects made in the level each package takes home; the nests of the paid
	/// packages; how many free rewards at most (below 1: no limit).
	/// </summary>
	public MatchObjectDefinition FreeRewardEgg;
	public MatchObjectDefinition RareRewardEgg;
	public MatchObjectDefinition FreeReward_Chance1;
	public MatchObjectDefinition FreeReward_Chance2;
	public RangeI FreeReward_CreationLootCount;
	public RangeI EliteReward_CreationLootCount;
	public RangeI ExaltedReward_CreationLootCount;
	public MatchObjectDefinition EliteReward_Nest;
	public MatchObjectDefinition ExaltedReward_Nest;
	public int MaxFreeLoot;

	/// <summary>
	/// What the level is won by making, and how many; none for a free-play level.
	/// </summary>
	public string LevelCompletion_PrefabName;
	public int LevelCompletion_PrefabAmount;

	public bool HasWinCondition
	{
		get { return !string.IsNullOrEmpty(LevelCompletion_PrefabName); }
	}

	/// <summary>
	/// A challenge level's reward and the gems that double it; null for a level that is no
	/// challenge.
	/// </summary>
	public ChallengeLevelV2Data ChallengeData;

	public ChallengeLevelV2Data GetChallengeV2Data()
	{
		return ChallengeData;
	}

	public int TimesWon;
	public float BestTime;
	public int HighScore;
	public int MaxStarsAchieved;
	public int TimesWonSinceLastReward;

	/// <summary>
	/// The home camp's running score while the player is away from it; null until one is kept.
	/// </summary>
	public SaveData_HomeStats HomeStats;

	/// <summary>
	/// The first unfinished quest of each chain (A, B, C), null where a chain is done.
	/// </summary>
	public List<Goal> ActiveStarGoals
	{
		get
		{
			return new[] { GoalChainID.A, GoalChainID.B, GoalChainID.C }
				.Select(chain => GoalManager.AllGoals.FirstOrDefault(g => g.LevelID == LevelID && g.ChainID == chain && !g.Complete))
				.ToList();
		}
	}

	/// <summary>
	/// The results as they are saved.
	/// </summary>
	public SaveData_LevelStats GetSaveDataObject()
	{
		return new SaveData_LevelStats
		{
			m_timesWon = TimesWon,
			m_bestTime = BestTime,
			m_highScore = HighScore,
			m_maxStarsAchieved = MaxStarsAchieved
		};
	}
}

/// <summary>
/// What winning a challenge level gives.
/// </summary>
public class ChallengeLevelV2Data
{
	public MatchObjectDefinition Reward;
	public int RewardDupeCostGems;
}
