/*
 * Converts Unix-epoch milliseconds to a local DateTime and back. The reverse turns the time to UTC
 * first, and a timestamp of 1500 means 1.5 seconds past the epoch.
 */
using System;

namespace NorroTor
{
    internal class TimeUnixConverter
    {
        private static readonly DateTime s_baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public DateTime Convert(ulong timestamp)
        {
            var time = s_baseTime;

            time = time.AddMilliseconds(timestamp);

            return time.ToLocalTime();
        }

        public long Convert(DateTime time) => (long)(time.ToUniversalTime() - s_baseTime).TotalMilliseconds;
    }
}
