using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Dates as the backend sends them.
    /// </summary>
    public static class GGDate
    {
        /// <summary>
        /// Unix seconds to a UTC date.
        /// </summary>
        public static DateTime FromUnixTime(long i_seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(i_seconds);
        }

        /// <summary>
        /// The server's time now, from the device clock corrected by the timer service.
        /// </summary>
        public static DateTime UtcNow()
        {
            return BrataRen.MergeDragons.GGServices.GetTimerService().UtcNow();
        }
    }
}
