/// <summary>
/// A level's saved results.
/// </summary>
public class SaveData_LevelStats
{
	public int m_timesWon;
	public float m_bestTime;
	public int m_highScore;
	public int m_maxStarsAchieved;
}

/// <summary>
/// The home camp's score, kept while the player is elsewhere.
/// </summary>
public class SaveData_HomeStats
{
	public int m_runningScore;
}
