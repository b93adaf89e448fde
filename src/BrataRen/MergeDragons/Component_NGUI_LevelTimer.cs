using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// A level's clock on screen.
	/// </summary>
	public class Component_NGUI_LevelTimer : MonoBehaviour
	{
		/// <summary>
		/// "m:ss", or "h:mm:ss" from an hour on.
		/// </summary>
		public static string FormatTimeSpan(TimeSpan time)
		{
			return time.TotalHours >= 1 ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds) : string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
		}
	}
}
