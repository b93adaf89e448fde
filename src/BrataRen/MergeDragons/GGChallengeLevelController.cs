using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Runs a challenge level: the time taken since it was entered, while it is being played.
	/// </summary>
	public class GGChallengeLevelController : Singleton<GGChallengeLevelController>
	{
		public float TotalTimeTaken;

		public void Begin()
		{
			TotalTimeTaken = 0f;
		}

		void Update()
		{
			if (Game.InLevelOrHome && !Game.InAHomeArea && !Game.IsSimulationPaused())
			{
				TotalTimeTaken += Time.deltaTime;
			}
		}
	}
}
