using System;

namespace SqliteStorage.Hangfire.Internal
{
    /// <summary>Timestamps are stored as milliseconds since the Unix epoch (UTC).</summary>
    internal static class Epoch
    {
        public static long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // Unspecified kinds are taken as UTC, as Hangfire hands over UTC values.
        public static long ToMs(DateTime value)
        {
            var utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
            return new DateTimeOffset(utc).ToUnixTimeMilliseconds();
        }

        public static DateTime ToUtcDateTime(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime;
    }
}
