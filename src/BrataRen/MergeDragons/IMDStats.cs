using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Stats that last one session: the objects discovered in it.
	/// </summary>
	public interface IMDStats
	{
		List<ulong> DiscoveredMatchObjectsInThisSession { get; }
		void Reset();
	}
}
