using System;

namespace IT.Evvorix.GarbeVik.PlatOne.Helpers
{
    /// <summary>
    /// Converts between UTC times and milliseconds since the Unix epoch.
    /// </summary>
    public static class EpocHelper
    {
        public static DateTime FromUnixEpocMillis(long millis)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime;
        }

        public static long ToUnixEpocMillis(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }
}
