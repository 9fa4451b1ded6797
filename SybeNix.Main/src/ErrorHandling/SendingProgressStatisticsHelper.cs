/*
 * Estimates the transfer rate and remaining time from a start time, a percentage done and a file
 * size, and can test or format the result.
 */
namespace SybeNix.Main.ErrorHandling
{
    using System;

    public static class SendingProgressStatisticsHelper
    {
        public static SendingProgressStatistics CalculateProgressStatistics(DateTime start, int progressPercentage, long fileSizeBytes)
        {
            var stats = new SendingProgressStatistics();

            // For example, 50 percent of 104857600 bytes after 10 seconds gives 52428800 bytes, a
            // rate of 5242880 per second and MBPerSecond of 5.
            double percentage = progressPercentage / 100d;

            double totalBytes = fileSizeBytes * percentage;

            var totalSeconds = (DateTime.Now - start).TotalSeconds;

            double kbPerSec = totalSeconds <= 0 ? 0 : totalBytes / totalSeconds;

            stats.MBPerSecond = (kbPerSec / 1024) / 1024;

            double remainingPercentage = 1 - percentage;

            // The remaining share of the byte size is divided by the rate, which gives 10 seconds
            // for the example above; at 100 percent the result is zero.
            double remainingSeconds = fileSizeBytes * remainingPercentage;

            // A rate of zero, as when no time has passed, gives TimeSpan.Zero instead of dividing
            // by zero.
            stats.Remaining = stats.MBPerSecond <= 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(remainingSeconds / kbPerSec);

            return stats;
        }

        public static bool IsEmpty(this SendingProgressStatistics stats)
        {
            // True when either value is not positive, which includes a finished transfer.
            return stats.MBPerSecond <= 0 || stats.Remaining <= TimeSpan.Zero;
        }

        public static string RemainingFormatted(this SendingProgressStatistics stats)
        {
            var rem = stats.Remaining;

            // An hour or more is shown as hours:minutes, for example 90 minutes as "01:30
            // Stunden"; anything shorter is shown as minutes:seconds.
            if (rem.TotalHours >= 1d)
            {
                return string.Format("{0}:{1} Stunden", Math.Floor(rem.TotalHours).ToString("00"), rem.Minutes.ToString("00"));
            }
            else
            {
                return string.Format("{0}:{1} Minuten", Math.Floor(rem.TotalMinutes).ToString("00"), rem.Seconds.ToString("00"));
            }
        }
    }
}
