/*
 * Names the three states of a timer: stopped, started or expired.
 */
namespace BrataRen.MergeDragons
{
	public enum EnumTimerStatus
	{
		/// <summary>
		/// Value 0, so a field of this type that was never set reads STOPPED.
		/// </summary>
		STOPPED,
		STARTED,
		EXPIRED
	}
}
