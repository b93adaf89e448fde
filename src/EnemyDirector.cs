using UnityEngine;

/// <summary>
/// Sends the current level's enemies in the order of its enemy scenario; once the list is used
/// up, an onslaught sends the whole list again.
/// </summary>
public class EnemyDirector : Singleton<EnemyDirector>
{
	public int m_nextEnemyIndex;
	public int m_onslaughtsStarted;

	/// <summary>
	/// Sends the next enemy unless enemies are switched off.
	/// </summary>
	public void Cheat_SpawnNextEnemy()
	{
		if (!DEBUG.EnemiesOff)
		{
			ForceAnEnemy();
		}
	}

	/// <summary>
	/// Sends the next enemy even when enemies are switched off.
	/// </summary>
	public void ForceAnEnemy()
	{
		var scenario = Game.Instance.CurrentLevel.Data.EnemyScenario;
		if (m_nextEnemyIndex >= scenario.Count)
		{
			ForceNextOnslaught();
			return;
		}
		spawn(scenario[m_nextEnemyIndex++]);
	}

	/// <summary>
	/// Skips to the end of the scenario and sends all its enemies at once.
	/// </summary>
	public void ForceNextOnslaught()
	{
		var scenario = Game.Instance.CurrentLevel.Data.EnemyScenario;
		m_nextEnemyIndex = scenario.Count;
		m_onslaughtsStarted++;
		foreach (string enemyID in scenario)
		{
			spawn(enemyID);
		}
	}

	private void spawn(string i_enemyID)
	{
		new GameObject(i_enemyID).AddComponent<Enemy>();
	}
}
