using System;

namespace ObleNex.CrossCuttingConcerns.Utilities
{
    internal static class TimeUtilities
    {
        /// <summary>
        /// Now, in Unix milliseconds.
        /// </summary>
        internal static long GetTimeStamp() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
