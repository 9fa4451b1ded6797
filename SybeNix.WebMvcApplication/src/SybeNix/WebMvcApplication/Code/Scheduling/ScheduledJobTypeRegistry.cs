/*
 * String constants for scheduled job statuses and triggers. Values are compared as text, so exact
 * spelling matters.
 */
namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal static class ScheduledJobStatus
{
    public const string Queued = "Queued";
    public const string Running = "Running";
    public const string Succeeded = "Succeeded";
    public const string Failed = "Failed";
    public const string Cancelled = "Cancelled";
    public const string Interrupted = "Interrupted";
    public const string Skipped = "Skipped";
}

/// <summary>
/// Triggers say how a run started: by schedule, by hand or as a retry.
/// </summary>
internal static class ScheduledJobTrigger
{
    public const string Scheduled = "Scheduled";
    public const string Manual = "Manual";
    public const string Retry = "Retry";
}
