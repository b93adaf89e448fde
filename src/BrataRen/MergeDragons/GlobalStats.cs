/*
 * Holds a session list of ulong values for discovered match objects, which Reset empties in place.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GlobalStats : IMDStats
    {
        List<ulong> discoveredMatchObjectsInThisSession = new List<ulong>();
        /// <summary>
        /// Exposes the live list rather than a copy, so callers' additions stay until Reset clears
        /// them.
        /// </summary>
        public List<ulong> DiscoveredMatchObjectsInThisSession { get { return discoveredMatchObjectsInThisSession; } }
        public void Reset()
        {
            discoveredMatchObjectsInThisSession.Clear();
        }
    }
}
