/*
 * Holds a transfer rate in megabytes per second and an estimated remaining time.
 */
namespace SybeNix.Main.ErrorHandling
{
    using System;

    public sealed class SendingProgressStatistics
    {
        public double MBPerSecond { get; set; }

        public TimeSpan Remaining { get; set; }
    }
}
