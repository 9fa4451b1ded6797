/*
 * Checks and normalizes schedule definitions, then hands them to ScheduledJobStore. It also stamps
 * queue, stop and cancel requests with the current time from the shared settings clock. The three
 * save paths share one Validate step and differ only in which store method persists the result.
 * QueueNow and Cancel look up the stored job first: QueueNow returns 0 for a missing or
 * project-managed job, and Cancel returns false for a missing run or job or for a status-report
 * job, so those requests never reach the store's queue or cancel calls.
 */
using Cronos;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;

namespace SybeNix.WebMvcApplication.Code.Scheduling;
internal sealed class ScheduledJobService
{
    private readonly ScheduledJobStore store;
    private readonly IEnumerable<IScheduledJobType> jobTypes;
    private readonly ScheduledJobStorageSettings settings;

    public ScheduledJobService(ScheduledJobStore store,
        IEnumerable<IScheduledJobType> jobTypes,
        ScheduledJobStorageSettings settings)
    {
        this.store = store;
        this.jobTypes = jobTypes;
        this.settings = settings;
    }

    public ScheduledJob Save(ScheduledJob job, string actor) =>
        store.Save(Validate(job, actor), actor);

    public ScheduledJob SaveStatusReport(ScheduledJob job, string actor) =>
        store.SaveStatusReport(Validate(job, actor), actor);

    public ScheduledJob SaveRequirementSync(ScheduledJob job, string actor) =>
        store.SaveRequirementSync(Validate(job, actor), actor);

    /// <summary>
    /// Rules checked here: the trimmed name must be 1 to 120 characters, and the actor must be
    /// non-blank and at most 256 characters. The project id must be a non-empty GUID. The kind must
    /// match a registered IScheduledJobType unless the job is project-managed. An LDAP
    /// configuration id is required for "ad-sync" and forbidden for every other kind. The cron must
    /// be a standard five-field Cronos expression, and the time zone must resolve on this system.
    /// </summary>
    private ScheduledJob Validate(ScheduledJob job, string actor)
    {
        var name = job.Name.Trim();
        if (name.Length is < 1 or > 120 || string.IsNullOrWhiteSpace(actor) || actor.Length > 256)
            throw new ArgumentException("A schedule requires a valid name and actor.");
        if (!Guid.TryParse(job.ProjectUniqueId, out var projectUniqueId)
            || projectUniqueId == Guid.Empty)
            throw new ArgumentException("A schedule requires a project identity.");
        if (!job.IsProjectManaged && !jobTypes.Any(x => x.Kind == job.Kind))
            throw new ArgumentException("Unknown scheduled job kind.");
        if (job.Kind == "ad-sync" ? job.LdapConfigurationId.GetValueOrDefault() == Guid.Empty
            : job.LdapConfigurationId.HasValue) throw new ArgumentException("Invalid scheduled job parameters.");
        if (job.Cron.Length > 120 || !CronExpression.TryParse(job.Cron,
                CronFormat.Standard, out _))
            throw new ArgumentException("Invalid five-field cron expression.");
        if (job.TimeZoneId.Length is < 1 or > 128 || !TimeZoneInfo
                .TryFindSystemTimeZoneById(job.TimeZoneId, out _))
            throw new ArgumentException("Unknown schedule time zone.");
        // The cron is split on spaces and tabs and rejoined with single spaces, so "0  3\t* * *"
        // is stored as "0 3 * * *". The 120-character length check above applies to the raw text.
        var cron = string.Join(' ', job.Cron.Split(new[] { ' ', '\t' },
            StringSplitOptions.RemoveEmptyEntries));
        // The daily-only rule is tested against the normalized cron, after the parse check has
        // already passed.
        if (job.Kind == ScheduledNotificationDigestJob.JobKind
            && !NotificationDigestSchedule.IsDaily(cron))
            throw new ArgumentException("The notification digest schedule must run once daily.");
        // Returns a copy of the record with the trimmed name, the project id in canonical "D" form
        // and the normalized cron; every other field is kept as given.
        return job with
        {
            Name = name,
            ProjectUniqueId = projectUniqueId.ToString("D"),
            Cron = cron,
        };
    }

    public bool Delete(long id, long revision) => store.Delete(id, revision);

    /// <summary>
    /// A missing job also yields 0, because the property pattern fails on null. The run is queued
    /// with the trigger label "Manual".
    /// </summary>
    public long QueueNow(long id, long revision) =>
        store.Get(id) is { IsProjectManaged: false }
            ? store.Queue(id, revision, "Manual", null,
                settings.Clock.GetUtcNow())
            : 0;

    public long QueueStatusReport(Guid projectId, long id, long revision) =>
        store.QueueStatusReport(projectId, id, revision, settings.Clock.GetUtcNow());

    public bool StopStatusReport(Guid projectId, long id, long revision) =>
        store.StopStatusReport(projectId, id, revision,
            settings.Clock.GetUtcNow(), "ReportStopped");

    /// <summary>
    /// The checks short-circuit in order: missing run, missing job, then status-report job each
    /// return false before store.Cancel is called.
    /// </summary>
    public bool Cancel(long runId)
    {
        var run = store.GetRun(runId);
        return run is not null && store.GetForHistory(run.JobId) is { IsStatusReport: false }
            && store.Cancel(runId, settings.Clock.GetUtcNow());
    }
}

/// <summary>
/// Clock is the single time source for every timestamp this service and the jobs pass on.
/// </summary>
internal sealed record ScheduledJobStorageSettings(string Directory,
    TimeSpan PollInterval, TimeSpan RetryDelay, TimeProvider Clock);
