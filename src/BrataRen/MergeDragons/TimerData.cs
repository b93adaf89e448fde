/*
 * Stores one timer's id, start time, duration, status and sync flag, and derives elapsed time and
 * its share of the duration from the local clock.
 */
using System;

namespace BrataRen.MergeDragons
{
	public class TimerData
	{
		public TimerData(string i_id, DateTime i_activationTime, double i_duration, bool i_remoteSyncFlag=false)
		{
			ID						= i_id;
			ActivationTime			= i_activationTime;
			Duration				= i_duration;
			// Every new timer starts STOPPED, whatever its activation time.
			Status					= EnumTimerStatus.STOPPED;
			RemoteSyncFlag			= i_remoteSyncFlag;
		}

		/// <summary>
		/// Elapsed seconds over Duration: 30 s into a 120 s timer gives 0.25, and it passes 1 once
		/// the duration ends.
		/// </summary>
		public double GetRemainingTimePercentage()	{ return TimeSinceUnlockStarted().TotalSeconds / Duration; }
		public TimeSpan TimeSinceUnlockStarted()	{ return DateTime.Now - ActivationTime; }

		public string ID											{ get; set; }
		public DateTime ActivationTime								{ get; set; }
		public double RemainingTime									{ get; set; }
		public double Duration										{ get; set; }
		public EnumTimerStatus Status								{ get; set; }
		public bool RemoteSyncFlag									{ get; set; }
	}
}
