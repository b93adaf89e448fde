using System;

namespace BrataRen.Framework.Core
{
    public static class TimeUtils
    {
        /// <summary>
        /// Seconds since the Unix epoch, now.
        /// </summary>
        public static long GetEpochTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Milliseconds since the Unix epoch at that time.
        /// </summary>
        public static long ToUnixTime(this DateTime i_date)
        {
            return new DateTimeOffset(i_date).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The UTC time that many seconds after the Unix epoch.
        /// </summary>
        public static DateTime FromEpochSeconds(long i_seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(i_seconds).UtcDateTime;
        }
    }
}
