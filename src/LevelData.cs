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
