/*
 * Pairs a timer ID with a callback that receives a string, two doubles and a timer status.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class TimerListener
	{
		public TimerListener()	{}
		public TimerListener(string i_timerID, System.Action<string, double, double, EnumTimerStatus> i_callback)
		{
			TimerID			= i_timerID;
			Callback		= i_callback;
		}

		public string TimerID;
		public System.Action<string, double, double, EnumTimerStatus> Callback;
	}
}
