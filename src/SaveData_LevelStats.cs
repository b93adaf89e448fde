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
