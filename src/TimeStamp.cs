using System;

/// <summary>
/// A point in time, kept as whole seconds since the Unix epoch (UTC).
/// </summary>
public class TimeStamp
{
	public long m_unixSeconds;

	/// <summary>
	/// The time the given number of seconds from now.
	/// </summary>
	public TimeStamp(int secondsFromNow)
	{
		m_unixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + secondsFromNow;
	}

	public static TimeStamp Current
	{
		get { return new TimeStamp(0); }
	}
}
