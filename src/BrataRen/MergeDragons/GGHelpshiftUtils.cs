using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Opens the player-support screen. The support desk SDK is not part of this build, so the
	/// request is logged.
	/// </summary>
	public static class GGHelpshiftUtils
	{
		public static void ShowHelpshift()
		{
			Debug.Log("Player support requested");
		}
	}
}
