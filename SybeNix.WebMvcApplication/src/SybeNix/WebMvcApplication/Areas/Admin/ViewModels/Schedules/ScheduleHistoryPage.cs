using System.Collections.Generic;
using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;

/// <summary>
/// One job plus its runs, for the history page.
/// </summary>
internal sealed record ScheduleHistoryPage(
    ScheduledJob Job,
    bool Exists,
    IReadOnlyList<ScheduledJobRun> Runs);
