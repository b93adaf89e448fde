using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
	/// <summary>
	/// One row of the competition's leaderboard: a player's name and score, on the background that
	/// marks the player's own row or on the plain one.
	/// </summary>
	public class GGCompetitionLeaderboardItem_View : MonoBehaviour
	{
		public UILabel labelName;
		public UILabel labelScore;
		public GameObject bgPlayer;
		public GameObject bgNormal;
	}
}
