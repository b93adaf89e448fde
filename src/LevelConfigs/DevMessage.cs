using System;

namespace LevelConfigs
{
	/// <summary>
	/// A message for the developers' on-screen error list, with the stack trace when asked for.
	/// Two messages with the same text are equal, so the list holds each once.
	/// </summary>
	public class DevMessage
	{
		public readonly string Message;

		public DevMessage(string message, bool showTrace)
		{
			Message = showTrace ? message + "\n" + Environment.StackTrace : message;
		}

		public DevMessage(Exception e) : this(e.ToString(), false)
		{
		}

		public DevMessage(Exception e, string message) : this(message + "\n" + e, false)
		{
		}

		public override bool Equals(object obj)
		{
			return obj is DevMessage other && other.Message == Message;
		}

		public override int GetHashCode()
		{
			return Message.GetHashCode();
		}
	}
}
