using System;
using System.Linq;
using I2.Loc;

/// <summary>
/// A countdown of a set number of seconds, moved on by the caller; and the time display for
/// countdowns.
/// </summary>
public class Timer
{
	private readonly float m_seconds;
	private float m_elapsed;

	public Timer(float seconds)
	{
		m_seconds = seconds;
	}

	public bool Done
	{
		get { return m_elapsed >= m_seconds; }
	}

	public void Update(float deltaTime)
	{
		m_elapsed += deltaTime;
	}

	public void Reset()
	{
		m_elapsed = 0f;
	}

	/// <summary>
	/// With i_short, only the largest unit: "2 h" for 2 h 5 min 9 s.
	/// </summary>
	public static string GetDisplayString(float i_seconds, bool i_short)
	{
		TimeSpan time = TimeSpan.FromSeconds(Math.Max(0f, Math.Floor(i_seconds)));
		if (!i_short)
		{
			return GetDisplayString(i_seconds);
		}
		return time.TotalHours >= 1 ? string.Format(ScriptLocalization.Script.Time_Hour_Unit, (int)time.TotalHours)
			: time.TotalMinutes >= 1 ? string.Format(ScriptLocalization.Script.Time_Minute_Unit, time.Minutes)
			: string.Format(ScriptLocalization.Script.Time_Second_Unit, time.Seconds);
	}

	/// <summary>
	/// At most i_units units, the largest first: "1h 2m" for 1 h 2 min 3 s with 2.
	/// </summary>
	public static string GetDisplayString(float i_seconds, bool i_short, int i_units)
	{
		return string.Join(" ", GetDisplayString(i_seconds, i_short).Split(' ').Take(i_units));
	}

	/// <summary>
	/// The seconds as "1h 2m 3s", "2m 3s" or "3s"; whole hours include the days, and a negative time shows "0s".
	/// </summary>
	public static string GetDisplayString(float i_seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds(Math.Max(0f, Math.Floor(i_seconds)));
		string seconds = string.Format(ScriptLocalization.Script.Time_Second_Unit, time.Seconds);
		if (time.TotalHours >= 1)
		{
			return string.Format("{0} {1} {2}", string.Format(ScriptLocalization.Script.Time_Hour_Unit, (int)time.TotalHours), string.Format(ScriptLocalization.Script.Time_Minute_Unit, time.Minutes), seconds);
		}
		if (time.TotalMinutes >= 1)
		{
			return string.Format("{0} {1}", string.Format(ScriptLocalization.Script.Time_Minute_Unit, time.Minutes), seconds);
		}
		return seconds;
	}
}
