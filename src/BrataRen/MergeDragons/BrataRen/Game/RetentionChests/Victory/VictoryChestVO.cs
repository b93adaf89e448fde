using System;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
	public enum VictoryChestState
	{
		Locked,
		Unlocking,
		Ready
	}

	/// <summary>
	/// One slot of the victory chests: the chest's prefab (null: empty) and when it began to unlock
	/// (0: not yet), on the server's clock.
	/// </summary>
	public class VictoryChestVO
	{
		public string m_chestPrefabName;
		public long m_unlockStartTicks;

		public bool IsNotEmpty()
		{
			return m_chestPrefabName != null;
		}

		public bool IsUnlocking()
		{
			return m_unlockStartTicks != 0;
		}

		public bool IsReady()
		{
			return IsUnlocking() && elapsed() >= TimeToUnlockFromDefinition();
		}

		public VictoryChestState GetState()
		{
			return IsReady() ? VictoryChestState.Ready : IsUnlocking() ? VictoryChestState.Unlocking : VictoryChestState.Locked;
		}

		/// <summary>
		/// How long the chest's kind takes to unlock.
		/// </summary>
		public TimeSpan TimeToUnlockFromDefinition()
		{
			return TimeSpan.FromSeconds(MatchObjectDefinition.Definitions[m_chestPrefabName].UnlockSeconds);
		}

		/// <summary>
		/// The part of the unlock time gone by: 0 at the start, 1 when ready.
		/// </summary>
		public double GetRemainingTimePercentage()
		{
			return Math.Min(1.0, elapsed().TotalSeconds / TimeToUnlockFromDefinition().TotalSeconds);
		}

		public string GetFormattedTimeRemaining()
		{
			return VictoryChestManager.FormatTimeSpanWithUnits(TimeToUnlockFromDefinition() - elapsed());
		}

		private TimeSpan elapsed()
		{
			return GGServices.GetTimerService().UtcNow() - new DateTime(m_unlockStartTicks, DateTimeKind.Utc);
		}
	}
}
