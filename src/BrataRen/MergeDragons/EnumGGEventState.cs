namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The event's states under the names that the event entry screen gives them.
	/// </summary>
	public static class EnumGGEventState
	{
		public const GGEventDefinition.EventState NOT_STARTED = GGEventDefinition.EventState.Countdown;
	}
}
