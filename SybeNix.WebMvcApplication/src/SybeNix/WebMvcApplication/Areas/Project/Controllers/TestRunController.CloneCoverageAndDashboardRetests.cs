/*
 * Backs the test-run clone dialog, the coverage and dashboard retest endpoints, and the helpers
 * that read defect forms and build bug-tracker item lists for result rows. Each action loads the
 * current project and user first and stops with a not-found reply if either is missing. Clone
 * actions then require Update rights on the run and call TestRunLifecycleService. Retest actions
 * first turn away shared demo visitors, then call CoverageRetestService or DashboardRetestService
 * and turn their exceptions into 403, 400 or 409 replies. The defect helpers take a
 * DefectWorkflowContext and the posted form, and fall back to context defaults wherever the form
 * has no value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NToastNotify;
using System.Globalization;
using System.IO.Compression;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Controllers;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestRunController : ProjectMvcBaseController
{
    /// <summary>
    /// Get-only, so it can be assigned only during construction; the actions shown here do not read
    /// it.
    /// </summary>
    private SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools.LocalBridgeArtifactTicketStore LocalBridgeArtifactTickets { get; }

    /// <summary>
    /// Builds the bug-tracker links shown for one result item, sorted by
    /// AlternativeIssueIDIntelligent and then by ID so that items with equal issue keys keep a
    /// stable order.
    /// </summary>
    private static List<BugTrackerItemViewModel> CreateTestRunResultBugTrackerItemModels(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, PlannedTestCaseResultItem resultItem)
    {
        var bugTrackerModule = project.Context.Host.BugTrackerModule;
        // The property pattern also matches a null module, so a missing module and a disabled one
        // both produce an empty list rather than an exception.
        if (bugTrackerModule is not { IsEnabled: true })
        {
            return new List<BugTrackerItemViewModel>();
        }

        var items = bugTrackerModule.BugTrackerItemManager
            .GetBugTrackerItemsForObject(resultItem)
            .OrderBy(x => x.AlternativeIssueIDIntelligent)
            .ThenBy(x => x.ID)
            .Select(x => x.ToViewModel(project, user))
            .ToList();

        // The sorted view models are passed through WithRetestNoteWarnings with the project, and
        // that call's return value is the list handed back.
        return items.WithRetestNoteWarnings(project);
    }

    /// <summary>
    /// Gets test-run clone options with validation through resource-based authorization.
    /// </summary>
    [HttpGet("CloneTestRunInfo/{id:int}")]
    [Produces("application/json")]
    public async Task<IActionResult> CloneTestRunInfo(int id)
    {
        // Returns the defaults for the clone dialog as JSON, with Result false when the run cannot
        // be cloned. The project, user and run checks run before authorization, so a missing run
        // gives a not-found reply instead of a forbidden one.
        return
            await DoCallExceptionWrapped<IActionResult>(
                async () =>
                {
                    var project = this.GetCurrentProject();
                    if (project is null) return ProjectNotFound();

                    var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                    if (user is null) return UserNotFound();

                    var testRun = project.TestRunManager.GetTestRunByID(id);
                    if (testRun is null) return TestRunNotFound(id);

                    return await this.AuthorizeTestRunAccess(
                        testRun,
                        Operations.Update,
                        async authorizedTestRun =>
                        {
                            var context = TestRunLifecycleService.CreateContext(project, user, id);
                            // A null context and CanClone false give the same reply, so the client
                            // cannot tell them apart.
                            if (context is null || !context.CanClone)
                            {
                                return Json(new { Result = false, ErrorMessage = Resources.TestRunRes.CannotCloneTestRun });
                            }

                            var model = new CloneTestRunInfoViewModel
                            {
                                TestRunId = testRun.ID,
                                TestPlanTitle = context.TestPlanTitle,
                                Title = context.DefaultCloneTitle,
                                Environment = context.DefaultCloneEnvironment,
                                Environments = context.Environments.ToArray(),
                                HideEnvironmentIfOnlyOne = user.ProjectSettings.TreeHideEnvironmentIfOnlyOne && !(context.Environments.Count > 1),
                                CanCloneBugTrackerFeedback = context.CloneModes.Any(mode => mode.Value == TestRunCloneMode.DefectReportsOnly.ToString())
                            };

                            // The lambda has no other awaited work, and this keeps it async to
                            // match the authorization helper's delegate.
                            await Task.CompletedTask;

                            return Json(new { Result = true, CloneInfo = model });
                        });
                });
    }

    /// <summary>
    /// Clones one test run with validation through resource-based authorization.
    /// </summary>
    [HttpPost("CloneTestRun/{id:int}")]
    [Produces("application/json")]
    public async Task<IActionResult> CloneTestRun(int id, [FromBody] CloneTestRunRequestViewModel request)
    {
        // Clones the run in two stages, PrepareClone and then Execute, and returns the new run's
        // ID and a link to its Run page. Either stage failing gives Result false and a message
        // built from its code and operation.
        return
            await DoCallExceptionWrapped<IActionResult>(
                async () =>
                {
                    var project = this.GetCurrentProject();
                    if (project is null) return ProjectNotFound();

                    var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                    if (user is null) return UserNotFound();

                    var testRun = project.TestRunManager.GetTestRunByID(id);
                    if (testRun is null) return TestRunNotFound(id);

                    return await this.AuthorizeTestRunAccess(
                        testRun,
                        Operations.Update,
                        async testRun =>
                        {
                            var preparation = TestRunLifecycleService.PrepareClone(
                                project,
                                user,
                                new TestRunCloneRequest(id, request.Title ?? string.Empty, request.Environment ?? string.Empty, request.CloneMode));

                            if (preparation.Code != TestRunLifecycleCode.Succeeded)
                            {
                                return Json(new
                                {
                                    Result = false,
                                    ErrorMessage = TestRunLifecycleFailureMessage(preparation.Code, preparation.Operation)
                                });
                            }

                            var result = TestRunLifecycleService.Execute(project, user, preparation);
                            // A Succeeded code alone is not enough to continue: a missing TestRun
                            // is treated as a failure, because the reply needs the clone's ID.
                            if (result.Code != TestRunLifecycleCode.Succeeded || result.TestRun is null)
                            {
                                return Json(new
                                {
                                    Result = false,
                                    ErrorMessage = TestRunLifecycleFailureMessage(result.Code, result.Operation)
                                });
                            }

                            var clonedTestRun = result.TestRun;

                            await Task.CompletedTask;

                            return Json(new
                            {
                                Result = true,
                                Id = clonedTestRun.ID,
                                Url = Url.Action(nameof(Run), "TestRun", new { area = "Project", id = clonedTestRun.ID })
                            });
                        });
                });
    }

    /// <summary>
    /// The shared-visitor check runs before the exception wrapper and before any project lookup, so
    /// demo visitors get 403 without any project work being done.
    /// </summary>
    [HttpPost("~/project/coverage/plan")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> CoverageRetest(
        Guid releaseId,
        int requirementId,
        int? sourceRunId)
    {
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            return HttpForbiddenResult();

        return CoverageRetestCore(releaseId, requirementId, sourceRunId);
    }

    private IActionResult CoverageRetestCore(
        Guid releaseId,
        int requirementId,
        int? sourceRunId)
    {
        return
            DoCallExceptionWrapped<IActionResult>(
                () =>
                {
                    var project = this.GetCurrentProject();
                    if (project is null) return ProjectNotFound();

                    var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                    if (user is null) return UserNotFound();

                    var availability = SybeNix.WebMvcApplication.Areas.Project.Code.Release.Coverage.PublicReleaseCoverageAccess.ReportAvailability(
                        HttpContext,
                        project,
                        user,
                        releaseId);
                    // Incompatible is checked first because it is also "not Available"; moving the
                    // second check above this one would turn the 409 with its message into a bare
                    // 403.
                    if (availability is SybeNix.WebMvcApplication.Areas.Project.Code.Release.Coverage.PublicReleaseCoverageAccess.PublicCoverageReportAvailability.Incompatible)
                    {
                        return Conflict(new
                        {
                            Result = false,
                            ErrorMessage = RetestLocalization.ReleaseContextInvalid
                        });
                    }
                    if (availability is not SybeNix.WebMvcApplication.Areas.Project.Code.Release.Coverage.PublicReleaseCoverageAccess.PublicCoverageReportAvailability.Available)
                    {
                        return HttpForbiddenResult();
                    }

                    // Model state is checked only after the release check, so a bad release gives
                    // 403 or 409 even when the parameters are also invalid.
                    if (!ModelState.IsValid) return BadRequest(new { Result = false, ErrorMessage = RetestLocalization.Invalid });

                    try
                    {
                        var run = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.CoverageRetestService.Create(
                            project,
                            user,
                            releaseId,
                            requirementId,
                            sourceRunId);
                        // A null run from the service is treated as denied access, and the reply
                        // is 403.
                        return run is null
                            ? HttpForbiddenResult()
                            : Json(new { Result = true, RunName = run.Name, Url = Url.Action(nameof(Details), new { id = run.ID }) });
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        _logger.LogWarning(ex, "Public retest creation was rejected.");
                        return HttpForbiddenResult();
                    }
                    catch (KeyNotFoundException ex)
                    {
                        _logger.LogWarning(ex, "Public retest creation was rejected.");
                        return HttpForbiddenResult();
                    }
                    catch (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestValidationException ex)
                    {
                        _logger.LogInformation(ex, "Public retest creation was rejected.");
                        return Conflict(new { Result = false, ErrorMessage = ex.Message });
                    }
                    catch (SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException ex)
                    {
                        _logger.LogWarning(ex, "The release selection for a public coverage retest is unavailable.");
                        return BadRequest(new
                        {
                            Result = false,
                            ErrorMessage = SybeNix.WebMvcApplication.Localization.ReleaseReviewLocalization.Error(ex)
                        });
                    }
                });
    }

    private IActionResult AttachmentNotFound(int id)
    {
        // The message is formatted with the UI culture, so for ID 42 the reply is a 404 with the
        // localized text containing 42.
        return NotFound(string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiAttachmentWithIdWasNotFound_Manual, id));
    }

    private IActionResult AttachmentFileNotFound(int id)
    {
        return NotFound(string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiAttachmentFileForIdWasNotFound_Manual, id));
    }

    /// <summary>
    /// Caching is switched off so that each preview reflects the run's current results.
    /// includeFailed and includeBlocked default to true and includeUntested defaults to false.
    /// </summary>
    [HttpGet("retest/dashboard")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> DashboardRetestPreview(
        int sourceRunId,
        bool includeUntested = false,
        string? environment = null,
        bool includeFailed = true,
        bool includeBlocked = true,
        Guid? releaseReportId = null)
    {
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            return HttpForbiddenResult();

        // DoCallExceptionWrapped is not awaited here; the method is async only because of the
        // shared-visitor check above.
        return DoCallExceptionWrapped<IActionResult>(() =>
        {
            var project = this.GetCurrentProject();
            if (project is null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user is null) return UserNotFound();
            if (!ModelState.IsValid) return BadRequest(new { ErrorMessage = RetestLocalization.Invalid });

            try
            {
                var preview = Code.BusinessLogic.PerformedTests.DashboardRetestService.Preview(
                    project, user, sourceRunId, includeUntested, environment, includeFailed, includeBlocked, releaseReportId);
                // The current user's ID is sent with the preview next to the preview data.
                return preview is not null
                    ? Json(new { Preview = preview, UserId = user.ID })
                    : HttpForbiddenResult();
            }
            catch (UnauthorizedAccessException exception) when (releaseReportId.HasValue)
            {
                _logger.LogWarning(exception, "Access to release replanning was denied.");
                return HttpForbiddenResult();
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException exception)
                when (releaseReportId.HasValue)
            {
                _logger.LogWarning(exception, "The release selection for replanning is unavailable.");
                // A comparison failure gives 400 here, while the matching case in
                // CreateDashboardRetest gives 409.
                return BadRequest(new
                {
                    ErrorMessage = SybeNix.WebMvcApplication.Localization.ReleaseReviewLocalization.Error(exception)
                });
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestValidationException exception)
            {
                _logger.LogInformation(exception, "Dashboard retest preview was rejected.");
                return BadRequest(new { ErrorMessage = exception.Message });
            }
        });
    }

    [HttpPost("retest/dashboard")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> CreateDashboardRetest(
        int sourceRunId,
        bool includeFailed,
        bool includeBlocked,
        bool includeUntested,
        string? environment,
        int testerId,
        bool acceptOldTemplate,
        string comparisonToken,
        Guid creationId,
        Guid? releaseReportId = null)
    {
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            return HttpForbiddenResult();

        // Unlike the preview, all include flags are required here and are passed to Create after
        // creationId, so argument order differs between the two service calls.
        return DoCallExceptionWrapped<IActionResult>(() =>
        {
            var project = this.GetCurrentProject();
            if (project is null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user is null) return UserNotFound();
            // An empty creationId is rejected with the same invalid-input message as a model-state
            // failure.
            if (!ModelState.IsValid || creationId == Guid.Empty) return BadRequest(new { ErrorMessage = RetestLocalization.Invalid });

            try
            {
                var run = Code.BusinessLogic.PerformedTests.DashboardRetestService.Create(
                    project, user, sourceRunId, includeUntested, environment, testerId, acceptOldTemplate, comparisonToken, creationId,
                    includeFailed, includeBlocked, releaseReportId);
                // As in the preview, a null run from the service gives 403. On success the reply
                // holds the run name and a link to its Details page.
                return run is not null
                    ? Json(new { RunName = run.Name, Url = Url.Action(nameof(Details), new { id = run.ID }) })
                    : HttpForbiddenResult();
            }
            catch (UnauthorizedAccessException exception) when (releaseReportId.HasValue)
            {
                _logger.LogWarning(exception, "Access to release replanning was denied.");
                return HttpForbiddenResult();
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException exception)
                when (releaseReportId.HasValue)
            {
                _logger.LogWarning(exception, "The release selection for replanning is unavailable.");
                return Conflict(new
                {
                    ErrorMessage = SybeNix.WebMvcApplication.Localization.ReleaseReviewLocalization.Error(exception)
                });
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestValidationException exception)
            {
                _logger.LogInformation(exception, "Dashboard retest creation was rejected.");
                return Conflict(new { ErrorMessage = exception.Message });
            }
        });
    }

    /// <summary>
    /// Makes one value per context field, in the context's field order. A field posted in the form
    /// takes the form text, even when that text is empty, and a field missing from the form takes
    /// its DefaultValue. Keys in the form that the context does not know are ignored.
    /// </summary>
    private static IReadOnlyList<Code.BusinessLogic.BugTracker.DefectFieldValue> ReadDefectFieldValues(
        DefectWorkflowContext context,
        IFormCollection form)
    {
        return context.Fields.Select(field => new Code.BusinessLogic.BugTracker.DefectFieldValue(
            field.Key,
            form.ContainsKey(field.Key) ? form[field.Key].ToString() : field.DefaultValue)).ToArray();
    }

    private static int[] ReadDefectAttachmentIds(
        DefectWorkflowContext context,
        SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider? projectProvider,
        IFormCollection form)
    {
        var value = form["AttachmentIds"].ToString();
        // Only when the form sends no IDs, the context has no attachment selection configured, and
        // the project setting allows uploads without the entry form, are all context attachments
        // used. A null provider counts as the setting being off.
        if (string.IsNullOrWhiteSpace(value) && !context.AttachmentsConfigured && projectProvider?.BugTrackerUploadAttachmentsWithoutBugEnterForm == true)
        {
            return context.Attachments.Select(item => item.Id).ToArray();
        }

        // For example, "3, x, 0, 3,7" gives [3, 7]: entries that are not numbers become 0, zero
        // and negative IDs are dropped, and repeats are removed while first-seen order is kept.
        // Blank input gives an empty array.
        return value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(item => int.TryParse(item, out var id) ? id : 0)
            .Where(id => id > 0)
            .Distinct()
            .ToArray();
    }

    private static string ReadDefectComment(
        DefectWorkflowContext context,
        IReadOnlyList<Code.BusinessLogic.BugTracker.DefectFieldValue> fields)
    {
        // Takes the value of the first supplied field whose key matches, with an ordinal
        // comparison, a context field of type "description". If there is no such field, the
        // comment is an empty string.
        return fields
            .Where(value => context.Fields.Any(field =>
                string.Equals(field.Key, value.Key, StringComparison.Ordinal) &&
                string.Equals(field.Type, "description", StringComparison.Ordinal)))
            .Select(value => value.Value)
            .FirstOrDefault() ?? string.Empty;
    }
}
