/*
 * Serves a project's trash as ASP.NET Core MVC pages: it lists deleted entries 25 per page, shows
 * an entry's contents, restores an entry to its original place or to a chosen destination, deletes
 * one entry for good, or empties the trash. Each action first calls Current to get the project and
 * an active user, and returns 404 if either is missing. The POST actions pass their work to
 * Change, which refuses shared demo visitors, checks model state, retries busy restores and turns
 * exceptions into localized feedback. That feedback goes back as JSON to XMLHttpRequest callers;
 * other callers get a TempData flash message and a redirect to Index, which shows it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Trash;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using VoyagerProject = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The policy limits every action to "project" users, and NoStore with Location None keeps browsers
/// and proxies from storing trash pages or feedback.
/// </summary>
[Authorize(Policy = "project")]
[Area("Project")]
[Route("project/trash")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class ProjectTrashController : ProjectMvcBaseController
{
    /// <summary>
    /// Used only by Change, for the retry, busy and failure log lines.
    /// </summary>
    private ILogger<ProjectTrashController> _logger = null!;

    public ProjectTrashController(ILogger<ProjectTrashController> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// TempData keys that FeedbackWithStatus writes before redirecting and Index reads after it;
    /// any FlashError value other than boolean true counts as no error.
    /// </summary>
    private const string FlashMessage = "ProjectTrash.Message";
    private const string FlashError = "ProjectTrash.Error";
    private const string IndexView = "~/Areas/Project/Views/ProjectTrash/Index.cshtml";
    private const string DestinationView = "~/Areas/Project/Views/ProjectTrash/Destination.cshtml";
    /// <summary>
    /// Gives four retries, so a restore runs at most five times and waits at most 1500 ms in total
    /// between attempts.
    /// </summary>
    private static readonly int[] RestoreRetryDelaysMs = [100, 200, 400, 800];

    /// <summary>
    /// A read-only view with no demo-visitor check; a null result from ReadContents becomes 404.
    /// </summary>
    [HttpGet("{id:guid}/contents")]
    public IActionResult Contents(Guid id)
    {
        var (project, user) = Current();
        if (project == null || user == null) return NotFound();

        var contents = ProjectTrashCatalog.ReadContents(
            project, user, id, DateTime.UtcNow);
        if (contents == null) return NotFound();

        return View(
            "~/Areas/Project/Views/ProjectTrash/Contents.cshtml",
            new ProjectTrashContentsViewModel(
                contents.Items,
                contents.LimitReached,
                contents.DescendantsRestricted));
    }

    /// <summary>
    /// Pages by keyset: the cursor is the DeletedUtc and Id of the last row shown, and it must come
    /// as a pair, so a request that sends only one of them gets 400.
    /// </summary>
    [HttpGet("")]
    public async Task<IActionResult> Index(
        DateTimeOffset? beforeDeletedUtc = null,
        Guid? beforeId = null)
    {
        var (project, user) = Current();
        if (project == null || user == null) return NotFound();
        if (!ModelState.IsValid || beforeDeletedUtc.HasValue != beforeId.HasValue)
            return BadRequest();

        var now = DateTime.UtcNow;
        // Shared demo visitors may only read, so canWrite also decides whether expiry cleanup runs
        // and whether purge is offered.
        var canWrite = !await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
        if (canWrite) CleanupExpiredWithoutSchedule(project, now);

        var cursor = beforeDeletedUtc.HasValue && beforeId.HasValue
            ? new ProjectTrashPageCursor(
                beforeDeletedUtc.Value.UtcDateTime, beforeId.Value)
            : null;
        // page.Next carries the cursor for the following page, which the view gets as
        // NextDeletedUtc and NextId; it is null when there is no further page.
        var page = ProjectTrashCatalog.List(project, user, now, 25, cursor);
        // Looks up each distinct deleting user once and shows their Name, or SamName when Name is
        // blank; a user that cannot be found maps to null.
        var names = page.Entries
            .Select(row => row.DeletedByUserId)
            .Distinct()
            .ToDictionary(id => id, id =>
            {
                var account = project.UserManager.GetUserByID(id);
                return string.IsNullOrWhiteSpace(account?.Name)
                    ? account?.SamName
                    : account.Name;
            });

        return View(IndexView, new ProjectTrashViewModel
        {
            Entries = page.Entries.Select(row => new ProjectTrashRow(
                row.Id,
                row.Kind,
                row.Title,
                row.OriginalPath,
                names[row.DeletedByUserId],
                row.DeletedUtc,
                row.ExpiresUtc,
                row.ObjectCount,
                row.CanRestore,
                row.CanChooseDestination)).ToArray(),
            CanWrite = canWrite,
            CanPurge = canWrite &&
                ProjectTrashPurge.CanPurge(project, user),
            UtcNow = now,
            HasCursor = cursor != null,
            NextDeletedUtc = page.Next?.DeletedUtc,
            NextId = page.Next?.Id,
            Message = TempData[FlashMessage] as string,
            IsError = TempData[FlashError] is true
        });
    }

    [HttpPost("restore")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(16 * 1024)]
    public Task<IActionResult> Restore(Guid id)
    {
        // An empty id is answered as EntryUnavailable without calling the restore, and
        // busy-database errors are retried through Change.
        return Change((project, user) =>
            id == Guid.Empty
                ? Feedback("EntryUnavailable", true)
                : RestoreFeedback(ProjectTrashSubtree.RestoreAtOriginalLocation(
                    project, user, id, DateTime.UtcNow,
                    L("RestoreSuffix"))),
            retryRestore: true);
    }

    private IActionResult RestoreFeedback(
        ProjectTrashRestoreReceipt receipt)
    {
        // Turns a receipt into the feedback message; format argument {0} is the title and {1} the
        // number of skipped plan references.
        if (!receipt.Restored)
            return Feedback("EntryUnavailable", true);

        var title = receipt.Title ?? "";
        // Counts text elements, not chars, so a cut never splits a surrogate pair or a combining
        // sequence; a 200-element title becomes its first 160 elements plus "…".
        var text = new System.Globalization.StringInfo(title);
        if (text.LengthInTextElements > 160)
        {
            title = text.SubstringByTextElements(0, 160) + "…";
        }

        // If no reference data was recorded, the key is RestoredWithoutReferenceData; if it was
        // and none were skipped, Restored; for example, 3 skipped gives
        // RestoredWithSkippedReferences with {1} = 3.
        var key = !receipt.PlanReferencesRecorded
            ? "RestoredWithoutReferenceData"
            : receipt.PlanReferences.Skipped == 0
                ? "Restored"
                : "RestoredWithSkippedReferences";
        return FeedbackWithStatus(
            key,
            error: false,
            statusCode: StatusCodes.Status200OK,
            values: new object[] { title, receipt.PlanReferences.Skipped },
            receipt: receipt);
    }

    [HttpPost("delete")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(16 * 1024)]
    public Task<IActionResult> DeletePermanently(Guid id)
    {
        // An empty id and a false result from DeletePermanently get the same EntryUnavailable
        // reply.
        return Change((project, user) =>
            id != Guid.Empty &&
                ProjectTrashPurge.DeletePermanently(project, user, id)
            ? Feedback("Deleted", false)
            : Feedback("EntryUnavailable", true));
    }

    [HttpPost("empty")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(16 * 1024)]
    public Task<IActionResult> Empty() =>
        Change((project, user) => Feedback(
            "Emptied", false,
            ProjectTrashPurge.Empty(project, user)));

    /// <summary>
    /// The checks run in order: 404 without project or user, then 403 for demo visitors, then 400
    /// for invalid model state, all before apply runs. retryPage lets RestoreTo show the
    /// destination form again with an error key instead of redirecting.
    /// </summary>
    private async Task<IActionResult> Change(
        Func<Runtime.Code.BusinessLogic.Projects.Project,
            User, IActionResult> apply,
        bool retryRestore = false,
        Func<Runtime.Code.BusinessLogic.Projects.Project, User, string,
            IActionResult>? retryPage = null)
    {
        var (project, user) = Current();
        if (project == null || user == null) return NotFound();
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            return HttpForbiddenResult();
        if (!ModelState.IsValid) return BadRequest();

        // The loop has no exit condition; each pass either returns or waits and tries again.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                return apply(project, user);
            }
            catch (ProjectTrashBusyException exception)
                when (retryRestore && attempt < RestoreRetryDelaysMs.Length)
            {
                _logger.LogDebug(exception,
                    "Retrying project trash restore after database contention.");
                // If the client disconnects, the delay throws OperationCanceledException, which
                // the last clause lets pass.
                await Task.Delay(
                    RestoreRetryDelaysMs[attempt], HttpContext.RequestAborted);
            }
            catch (ProjectTrashBusyException exception)
            {
                _logger.LogInformation(exception,
                    "Project trash database is busy.");
                return retryPage?.Invoke(project, user, "DatabaseBusy")
                    ?? FeedbackWithStatus(
                        "DatabaseBusy", true, StatusCodes.Status409Conflict);
            }
            catch (UnauthorizedAccessException exception)
            {
                _logger.LogInformation(exception,
                    "Project trash action denied.");
                // Access denial is always a plain 403, even when retryPage is given.
                return HttpForbiddenResult();
            }
            catch (ProjectTrashPlanningReferenceUnavailableException exception)
            {
                _logger.LogInformation(exception,
                    "A referenced planning object could not be restored.");
                return retryPage?.Invoke(
                    project, user, "PlanningReferenceUnavailable")
                    ?? Feedback("PlanningReferenceUnavailable", true);
            }
            catch (ProjectTrashDestinationUnavailableException exception)
            {
                _logger.LogInformation(exception,
                    "Project trash restore destination is unavailable.");
                return retryPage?.Invoke(
                    project, user, "DestinationUnavailable")
                    ?? Feedback("RestoreDestinationUnavailable", true);
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                _logger.LogError(exception,
                    "Project trash action failed.");
                return retryPage?.Invoke(project, user, "OperationFailed")
                    ?? Feedback("OperationFailed", true);
            }
        }
    }

    /// <summary>
    /// Returns (null, null) unless the current user id resolves to an active user in the current
    /// project, so a non-null user always comes with a non-null project.
    /// </summary>
    private (Runtime.Code.BusinessLogic.Projects.Project?, User?) Current()
    {
        var project = VoyagerProject.GetCurrentProject(this);
        var user = project?.UserManager.GetUserByID(
            VoyagerProject.GetCurrentUserId(this));
        return user != null && user.IsActive
            ? (project, user)
            : (null, null);
    }

    /// <summary>
    /// Non-error and error feedback both use status 200; only the busy case sets another code
    /// through FeedbackWithStatus.
    /// </summary>
    private IActionResult Feedback(
        string key, bool error, params object[] values)
    {
        return FeedbackWithStatus(
            key, error, StatusCodes.Status200OK, values);
    }

    private IActionResult FeedbackWithStatus(
        string key,
        bool error,
        int statusCode,
        object[]? values = null,
        ProjectTrashRestoreReceipt? receipt = null)
    {
        // Formats the localized template with the current culture; with values null, a template
        // that has placeholders throws FormatException.
        var message = string.Format(
            CultureInfo.CurrentCulture, L(key), values ?? Array.Empty<object>());
        // AJAX callers are told apart only by the X-Requested-With header, compared without regard
        // to case.
        if (System.String.Equals(
                Request.Headers["X-Requested-With"].ToString(),
                "XMLHttpRequest", StringComparison.OrdinalIgnoreCase))
        {
            // skippedReferences and planReferencesRecorded are null in the JSON when no restore
            // receipt was passed.
            return new JsonResult(new
            {
                ok = !error,
                message,
                skippedReferences = receipt?.PlanReferences.Skipped,
                planReferencesRecorded = receipt?.PlanReferencesRecorded
            }) { StatusCode = statusCode };
        }
        TempData[FlashMessage] = message;
        TempData[FlashError] = error;
        // The redirect keeps the route values that ExploratoryTestingNavigation supplies from
        // AppSettings.
        return RedirectToAction(nameof(Index),
            ExploratoryTestingNavigation.RouteValues(AppSettings));
    }

    private static string L(string key) =>
        ProjectTrashLocalization.Get(key);

    [HttpGet("{id:guid}/destination")]
    public async Task<IActionResult> Destination(Guid id, string? search)
    {
        var (project, user) = Current();
        if (project == null || user == null) return NotFound();
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            return HttpForbiddenResult();
        // A null search is allowed; a search longer than 150 characters after trimming gets 400.
        if (!ModelState.IsValid || search?.Trim().Length > 150) return BadRequest();

        return DestinationPage(project, user, id, search);
    }

    [HttpPost("{id:guid}/restore-to")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(16 * 1024)]
    public Task<IActionResult> RestoreTo(
        Guid id, string? destination, string? search)
    {
        // Failures of destination parsing and validation show the form again, not a redirect, so
        // the user can pick another target.
        return Change((project, user) =>
        {
            if (search?.Trim().Length > 150) return BadRequest();
            if (!TryReadDestination(destination, out var target))
                return DestinationPage(
                    project, user, id, search, "DestinationInvalid");
            try
            {
                var receipt = ProjectTrashSubtree.RestoreTo(
                    project, user, id, DateTime.UtcNow, target,
                    L("RestoreSuffix"));
                return RestoreFeedback(receipt);
            }
            catch (ArgumentException exception)
                when (exception.ParamName == "destination")
            {
                Logger.LogInformation(exception,
                    "Rejected an invalid project trash restore destination.");
                return DestinationPage(
                    project, user, id, search, "DestinationInvalid");
            }
        }, retryRestore: true,
        retryPage: (project, user, key) =>
            DestinationPage(project, user, id, search, key));
    }

    private IActionResult DestinationPage(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        Guid id,
        string? search,
        string? error = null)
    {
        // The trimmed search is both the query and the value shown back in the form; a null
        // selection means the entry cannot be found and gives 404.
        var cleanSearch = search?.Trim() ?? "";
        var selection = ProjectTrashCatalog.FindDestinations(
            project, user, id, DateTime.UtcNow, cleanSearch);
        if (selection == null) return NotFound();

        return View(DestinationView, new ProjectTrashDestinationViewModel(
            id, selection.Entry.Title, cleanSearch,
            selection.Options,
            error == null ? null : L(error),
            selection.LimitReached));
    }

    /// <summary>
    /// Parses "kind:version:guid". "root:0:" is the root; otherwise the version must be positive
    /// and the guid in D form and not empty, so "folder:3:" plus a D guid gives ("folder", 3,
    /// guid). On failure target keeps the empty placeholder.
    /// </summary>
    private static bool TryReadDestination(
        string? value, out ProjectTrashDestinationOption target)
    {
        target = new ProjectTrashDestinationOption("", 0, null, "");
        if (value is null || value.Length is < 1 or > 100) return false;
        var parts = value.Split(':');
        // NumberStyles.None rejects signs, spaces and separators, so "-1" or " 2" fails the parse.
        if (parts.Length != 3 ||
            !int.TryParse(
                parts[1], NumberStyles.None,
                CultureInfo.InvariantCulture, out var localVersion))
            return false;
        if (parts[0] == "root" && localVersion == 0 && parts[2].Length == 0)
        {
            target = new ProjectTrashDestinationOption("root", 0, null, "");
            return true;
        }
        if (localVersion <= 0 ||
            !Guid.TryParseExact(parts[2], "D", out var destination) ||
            destination == Guid.Empty)
            return false;
        target = new ProjectTrashDestinationOption(
            parts[0], localVersion, destination, "");
        return true;
    }

    /// <summary>
    /// Clears expired entries on page load when no cleanup job is scheduled; any failure is only
    /// logged as a warning and the page still renders.
    /// </summary>
    private void CleanupExpiredWithoutSchedule(
        Runtime.Code.BusinessLogic.Projects.Project project,
        DateTime now)
    {
        try
        {
            var jobs = HttpContext.RequestServices
                .GetRequiredService<ScheduledJobStore>();
            ScheduledTrashCleanupJob.RunIfUnscheduled(project, jobs, now);
        }
        catch (Exception exception)
        {
            Logger.LogWarning(exception,
                "Expired trash entries in project {ProjectUniqueId} could not be removed on page load.",
                project.UniqueID);
        }
    }
}
