using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;

/// <summary>
/// The values shown on the schedule list page.
/// </summary>
internal sealed record ScheduleListPage(
    ScheduleRow[] Rows,
    ScheduledJobHealth Counts,
    string Heartbeat,
    bool WorkerRunning,
    bool MailAvailable,
    bool Overdue);

/// <summary>
/// One schedule list line: the job, its project, timing and next run as display text, and its last
/// run.
/// </summary>
internal sealed record ScheduleRow(
    ScheduledJob Job,
    string Project,
    string Timing,
    string Next,
    ScheduledJobRun Last);
