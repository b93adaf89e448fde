using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
	/// <summary>
	/// The reward of one of the leaderboard's tiers: its object and how many. It stays hidden until
	/// the competition gives a reward for its tier.
	/// </summary>
	public class GGCompetitionLeaderboardRewardItem_View : MonoBehaviour
	{
		public int tier;
		public Component_NGUI_DrawnObjectIcon icon;
		public UILabel multiplier;

		public void Init()
		{
			gameObject.SetActive(true);
		}
	}
}
