/*
 * Serves the admin pages for scheduled jobs: a list with status, an editor with live next-run
 * preview, per-job history, and POST actions that save, pause or resume, queue, delete and cancel
 * runs. Reads go through ScheduledJobStore and writes through ScheduledJobService. Each write
 * action checks a revision the form sent, and a mismatch or concurrency failure becomes a "Stale"
 * error. Outcomes go into TempData under a notice or an error key before redirecting to Index or
 * History. Project and LDAP options come from server project discovery; they fill the editor and
 * also validate posted input.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Linq;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

/// <summary>
/// Every action needs the admin policy. POSTs must carry a valid antiforgery token, and responses
/// are never cached.
/// </summary>
[Area("Admin")]
[Route("admin/schedules")]
[Authorize(Policy = "admin")]
[AutoValidateAntiforgeryToken]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class SchedulesController(
    IServiceProvider services,
    AdminAppManager manager,
    DemoAiBudgetOptions demo,
    ILogger<SchedulesController> logger) : Controller
{
    private IServiceProvider services { get; } = services;
    private AdminAppManager manager { get; } = manager;
    private DemoAiBudgetOptions demo { get; } = demo;
    private ILogger<SchedulesController> logger { get; } = logger;
    /// <summary>
    /// TempData keys that carry a short outcome code, such as Saved or Stale, across the redirect
    /// to the next page.
    /// </summary>
    private const string NoticeKey = "ScheduleNotice";
    private const string ErrorKey = "ScheduleError";

    /// <summary>
    /// These are resolved from the provider on every access rather than injected, and
    /// GetRequiredService throws if a type is not registered.
    /// </summary>
    private ScheduledJobStore Store => services.GetRequiredService<ScheduledJobStore>();
    private ScheduledJobService Service => services.GetRequiredService<ScheduledJobService>();
    private bool MailAvailable => services.GetRequiredService<ScheduledJobFailureNotifications>().IsAvailable;

    /// <summary>
    /// Setting context.Result here short-circuits every action in the controller, so each route
    /// answers 404 while the demo budget is enabled.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Held-back feature; hide it only while the test-demo budget is serving.
        if (demo.Enabled) context.Result = NotFound();
        base.OnActionExecuting(context);
    }

    [HttpGet("")]
    public IActionResult Index()
    {
        // Captured once so every row's next-run computation and the heartbeat age use the same
        // instant.
        var now = DateTimeOffset.UtcNow;
        DateTimeOffset? heartbeat = services.GetRequiredService<ScheduledJobHostedService>().Heartbeat;
        var jobs = Store.List();
        var latest = Store.LatestRuns();
        // Ids are normalized to "D" format by ToOptions, and the lookup ignores case so a job id
        // stored in another case still finds its name. Unknown ids fall back to the localized
        // MissingProject text.
        var projects = Projects().ToDictionary(p => p.Id, p => p.Name, StringComparer.OrdinalIgnoreCase);
        var rows = jobs.Select(job =>
        {
            // Disabled jobs get no next run, so their row shows null instead of a date.
            var next = job.Enabled ? ScheduleDisplay.Next(job.Cron, job.TimeZoneId, now, 1) : [];
            return new ScheduleRow(job, projects.GetValueOrDefault(job.ProjectUniqueId) ??
                                        Localization.ScheduleRes.Text("MissingProject"),
                ScheduleDisplay.Describe(job),
                next.Length is 0 ? null : ScheduleDisplay.FormatDate(next[0], job.TimeZoneId), latest.GetValueOrDefault(job.Id));
        }).ToArray();
        // Local midnight converted to UTC, so the run count covers the server's local calendar
        // day.
        var today = new DateTimeOffset(DateTime.Today).ToUniversalTime();
        // Normal scheduler latency is below a minute; two minutes of overdue work means no slot is free.
        var overdueBy = now.AddMinutes(-2);
        // A job counts as overdue when its next slot after its cursor is more than two minutes in
        // the past. Example: cursor 10:00, every five minutes, now 10:08; next slot 10:05 < 10:06,
        // so it is true. Jobs with no future slot fall back to MaxValue and never count.
        var atConcurrencyLimit = jobs.Any(job => job.Enabled &&
            ScheduleDisplay.Next(job.Cron, job.TimeZoneId, job.CursorUtc, 1).FirstOrDefault(
                DateTimeOffset.MaxValue) < overdueBy);
        // The heartbeat is shown without a time zone and reported as live only if it is under
        // twenty seconds old. A null heartbeat is shown as neither a date nor live.
        return View(new ScheduleListPage(rows, Store.CountRuns(today),
            heartbeat.HasValue
                ? ScheduleDisplay.FormatDate(heartbeat.Value, null)
                : null,
            heartbeat.HasValue && now - heartbeat.Value < TimeSpan.FromSeconds(20),
            MailAvailable, atConcurrencyLimit));
    }

    [HttpGet("new")]
    public IActionResult Create() => Editor(new ScheduleEditorInput());

    [HttpGet("{id:long}/edit")]
    public IActionResult Edit(long id)
    {
        var job = Store.Get(id);
        // Jobs managed by a project are not editable here and look the same as a missing id.
        return job is null || job.IsProjectManaged ? NotFound() : Editor(ScheduleEditorInput.From(job));
    }

    [HttpGet("{id:long}/history")]
    public IActionResult History(long id)
    {
        // GetForHistory may return a job that Store.Get no longer returns. The boolean tells the
        // page whether the job still exists, and the history is capped at 100 runs.
        var job = Store.GetForHistory(id);
        return job is null
            ? NotFound()
            : View(new ScheduleHistoryPage(job, Store.Get(id) is not null, Store.History(id, 100)));
    }

    [HttpGet("preview")]
    public IActionResult Preview([FromQuery] ScheduleEditorInput form)
    {
        // Digest is always daily underneath, so the hour schedule must not predict runs there.
        // Suppress until the user picks Daily.
        var next = form.Kind == "notification-digest" &&
                   form.Mode != "daily"
            ? []
            : ScheduleDisplay.Next(form.BuildCron(), form.TimeZoneId, DateTimeOffset.UtcNow, 3);
        // Returns JSON shaped as { dates: [...] }, with at most three formatted dates, or none for
        // a digest outside Daily mode.
        return Json(new { dates = next.Select(date => ScheduleDisplay.FormatDate(date, form.TimeZoneId)).ToArray() });
    }

    [HttpGet("ldap-configurations")]
    public IActionResult LdapConfigurations(Guid projectUniqueId)
    {
        // Any failure while reading the project is logged and turned into a bare 400, so the
        // client receives no exception details.
        try { return Json(ReadLdapOptions(projectUniqueId)); }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Cannot read LDAP schedule options for project {ProjectId}",
                projectUniqueId);
            return BadRequest();
        }
    }

    [HttpPost("save")]
    public IActionResult Save([FromForm] ScheduleEditorInput form)
    {
        // An Id above zero means an update; the job must still exist and not be project-managed.
        ScheduledJob? existing = null;
        if (form.Id > 0)
        {
            existing = Store.Get(form.Id);
            if (existing is null || existing.IsProjectManaged) return NotFound();
        }
        // Checked before general validation so the user sees the specific digest message rather
        // than InvalidInput.
        if (form.Kind == "notification-digest" && form.Mode != "daily")
            return Editor(form, "DigestDaily");
        var cron = form.BuildCron();
        // Input is rejected when the name is blank or over 120 characters after trimming, or the
        // project is missing or empty. It is also rejected when the kind is outside the six
        // allowed values, or the built cron yields no future run in the chosen zone.
        if (!ModelState.IsValid || string.IsNullOrWhiteSpace(form.Name) || form.Name.Trim().Length > 120 ||
            form.ProjectUniqueId is not { } project || project == Guid.Empty ||
            form.Kind is not (
                "recalculate" or
                "bugtracker-sync" or
                "ad-sync" or
                "notification-digest" or
                "notification-cleanup" or
                "trash-cleanup") ||
            ScheduleDisplay.Next(cron, form.TimeZoneId, DateTimeOffset.UtcNow, 1).Length is 0)
            return Editor(form, "InvalidInput");
        // The project must be one the server currently discovers, compared in "D" format without
        // regard to case.
        if (!Projects().Any(option =>
                string.Equals(option.Id, project.ToString("D"), StringComparison.OrdinalIgnoreCase)))
            return Editor(form, "MissingProject");
        try
        {
            // An ad-sync job needs an LDAP configuration id that exists in that project. If the
            // project cannot be read, this is treated the same as a missing configuration.
            if (form.Kind == "ad-sync" &&
                (form.LdapConfigurationId is not { } ldap ||
                 ReadLdapOptions(project).All(option => option.Id != ldap.ToString("D"))))
                return Editor(form, "MissingLdap");
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Cannot validate LDAP schedule configuration for project {ProjectId}",
                project);
            return Editor(form, "MissingLdap");
        }
        // Only ad-sync keeps the LDAP id. The form's revision is passed on so the service can
        // detect a concurrent edit.
        var job = new ScheduledJob(form.Id, form.Name, form.Kind, project.ToString("D"),
            form.Kind == "ad-sync" ? form.LdapConfigurationId : null,
            cron, form.TimeZoneId, form.Enabled, form.Revision, default)
            { NotifyOnFailure = form.NotifyOnFailure };
        // The digest conflict is caught before InvalidOperationException, so it still maps to
        // DigestDuplicate if it derives from that type.
        try
        {
            Service.Save(job, ActorName());
            return RedirectWithMessage("Saved");
        }
        catch (ArgumentException exception)
        {
            logger.LogWarning(exception, "Invalid input for schedule {ScheduleId}", form.Id);
            return Editor(form, "InvalidInput");
        }
        catch (NotificationDigestScheduleConflictException exception)
        {
            logger.LogInformation(exception, "Project {ProjectId} already has an active notification digest schedule",
                project);
            return Editor(form, "DigestDuplicate");
        }
        catch (InvalidOperationException exception)
        {
            logger.LogWarning(exception, "Could not save schedule {ScheduleId}", form.Id);
            return Editor(form, "Stale");
        }
    }

    [HttpPost("{id:long}/set-enabled")]
    public IActionResult SetEnabled(long id, [FromForm] long revision, [FromForm] bool enabled)
    {
        // Invalid model state here means revision or enabled failed to bind.
        if (!ModelState.IsValid) return BadRequest();
        var existing = Store.Get(id);
        // Status-report jobs cannot be paused or resumed.
        if (existing is null || existing.IsStatusReport) return NotFound();
        // The revision is compared before the no-op check, so a stale form is reported even when
        // the state already matches.
        if (existing.Revision != revision) return RedirectWithError("Stale");
        // Already in the requested state: success is reported without writing anything.
        if (existing.Enabled == enabled) return RedirectWithMessage(enabled ? "Resumed" : "Paused");
        // Update only Active. A stale form must neither resume over a newer
        // config edit nor pause an already-running job and cancel that run.
        if (existing.IsRequirementSync)
        {
            // The store applies the change only if the revision still matches and returns false
            // otherwise.
            if (!Store.SetRequirementSyncEnabled(id, revision, enabled, ActorName()))
                return RedirectWithError("Stale");
            return RedirectWithMessage(enabled ? "Resumed" : "Paused");
        }
        try
        {
            // The record is copied with only Enabled changed, and the service re-checks revision
            // and digest uniqueness.
            Service.Save(existing with { Enabled = enabled }, ActorName());
            return RedirectWithMessage(enabled ? "Resumed" : "Paused");
        }
        catch (NotificationDigestScheduleConflictException exception)
        {
            logger.LogInformation(exception, "A digest schedule already exists for the project of schedule {ScheduleId}",
                id);
            return RedirectWithError("DigestDuplicate");
        }
        catch (InvalidOperationException exception)
        {
            logger.LogWarning(exception, "Schedule {ScheduleId} changed while toggling it", id);
            return RedirectWithError("Stale");
        }
    }

    [HttpPost("{id:long}/run")]
    public IActionResult RunNow(long id, [FromForm] long revision)
    {
        if (!ModelState.IsValid) return BadRequest();
        var job = Store.Get(id);
        if (job is null || job.IsProjectManaged) return NotFound();
        // A paused job's cursor is stale, so a queued run would execute old data.
        if (!job.Enabled) return RedirectWithError("RunRequiresActive");
        // A run id of zero or below means the job changed since the form's revision.
        var runId = Service.QueueNow(id, revision);
        if (runId <= 0) return RedirectWithError("Stale");
        // A run recorded as Skipped means another run was already in progress, so the notice says
        // so instead of RunQueued.
        TempData[NoticeKey] = Store.GetRun(runId)?.Status == "Skipped"
            ? "AlreadyRunning" : "RunQueued";
        return RedirectToAction(nameof(History), new { id });
    }

    [HttpPost("{id:long}/delete")]
    public IActionResult Delete(long id, [FromForm] long revision)
    {
        if (!ModelState.IsValid) return BadRequest();
        var job = Store.Get(id);
        if (job is null || job.IsProjectManaged) return NotFound();
        // Delete returns false when the revision no longer matches.
        return Service.Delete(id, revision) ? RedirectWithMessage("Deleted") : RedirectWithError("Stale");
    }

    [HttpPost("{id:long}/runs/{runId:long}/cancel")]
    public IActionResult CancelRun(long id, long runId)
    {
        var job = Store.GetForHistory(id);
        // The run must exist and belong to this job, so a run id from another job cannot be
        // cancelled through this route.
        if (job is null || job.IsStatusReport || Store.GetRun(runId)?.JobId is not { } ownerId || ownerId != id)
            return NotFound();
        // A false result means the run had already finished, so there was nothing to cancel.
        if (Service.Cancel(runId)) TempData[NoticeKey] = "CancelRequested"; else TempData[ErrorKey] = "RunFinished";
        return RedirectToAction(nameof(History), new { id });
    }

    /// <summary>
    /// Re-renders the editor with fresh project options, mail availability and an optional error
    /// code.
    /// </summary>
    private IActionResult Editor(ScheduleEditorInput form, string? error = null) => View("Editor",
        new ScheduleEditorPage(form, Projects(), MailAvailable, error));
    private IActionResult RedirectWithMessage(string key)
    {
        TempData[NoticeKey] = key;
        return RedirectToAction(nameof(Index));
    }

    private IActionResult RedirectWithError(string key)
    {
        TempData[ErrorKey] = key;
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Falls back to a fixed actor name when the user has no identity name.
    /// </summary>
    private string ActorName() => User.Identity?.Name ?? "server-admin";

    /// <summary>
    /// Registered projects are read outside the try, so a failure there propagates. Only a failure
    /// in the wider discovery falls back to the registered list alone.
    /// </summary>
    private ScheduleOption[] Projects()
    {
        var registered = Client.Code.BusinessLogic.AppHostNew.ServerProjectInfoCentral.GetRegisteredProjects();
        try
        {
            return ToOptions(registered.Concat(
                Client.Code.BusinessLogic.AppHostNew.ServerProjectInfoCentral.GetAllAvailableProjects(manager)));
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Could not discover all projects for schedules");
            return ToOptions(registered);
        }
    }
    /// <summary>
    /// Entries with an invalid GUID or a blank base folder are dropped. The name is the last folder
    /// segment: "C:\Projects\Alpha\" gives "Alpha". DistinctBy keeps the first occurrence, so a
    /// registered project wins over a discovered duplicate.
    /// </summary>
    private static ScheduleOption[] ToOptions(
        IEnumerable<Client.Code.BusinessLogic.Projects.ServerProjectInfo> projects) => projects
        .Where(project => Guid.TryParse(project.ProjectUniqueID, out _) && !string.IsNullOrWhiteSpace(project.BaseFolderPath))
        .Select(project => new ScheduleOption(Guid.Parse(project.ProjectUniqueID).ToString("D"),
            Path.GetFileName(Path.TrimEndingDirectorySeparator(project.BaseFolderPath)) ?? project.ProjectUniqueID))
        .DistinctBy(project => project.Id).OrderBy(project => project.Name, StringComparer.CurrentCultureIgnoreCase)
        .ToArray();
    /// <summary>
    /// Returns an empty list when the id is empty, the project fails to load, or the loaded
    /// project's id differs. The loader is set not to throw, and its result is disposed after
    /// reading.
    /// </summary>
    private ScheduleOption[] ReadLdapOptions(Guid project)
    {
        if (project == Guid.Empty) return [];
        var projectId = project.ToString("D");
        using var loaded = Client.Code.BusinessLogic.Projects.Full.FullProjectLoader.GetInfoByUnique(
            projectId, manager,
            new Client.Code.BusinessLogic.Projects.Full.GetInfoOfProjectParameters { ThrowOnException = false });
        if (loaded.Project is not { IsLoaded: true } loadedProject || loadedProject.UniqueID != project)
            return [];
        return loadedProject.Settings.LdapImportConfigurations
            .Select(configuration => new ScheduleOption(
                configuration.UniqueID.ToString("D", System.Globalization.CultureInfo.InvariantCulture),
                configuration.Name))
            .OrderBy(option => option.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
    }
}
