/*
 * Turns a stored retest preview into a real test run, and serves the run page and its per-case
 * content partial. CreateRetestRun finds the preview state by its token and locks it. Under the
 * lock it rebuilds the analysis from current data and rechecks readiness and release gaps. It then
 * validates the selection, prepares creation and hands a creation callback to
 * RetestAnalysisService.CreateRun. Run and LoadContent share one path: resolve project, user and
 * run, authorize Update, check that the run can be continued, resolve the result-status filter,
 * build the model, then fill retest and view data.
 */
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using NToastNotify;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using Task = System.Threading.Tasks.Task;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using NavigationDirection = SybeNix.WebMvcApplication.ViewModels.TestRun.NavigationDirection;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class TestRunController : ProjectMvcBaseController
{
    /// <summary>
    /// Rebuilds the analysis from current data instead of trusting the cached one. Returns null
    /// when the plan no longer resolves, when a recorded reference run is gone, or when the user
    /// may not access the candidates. Eligible candidates are validated only when the state has a
    /// readiness map; otherwise null is passed to the access check.
    /// </summary>
    private static RetestAnalysis ResolveRetestAnalysis(Project project, User user, RetestPreviewState state)
    {
        var plan = new TestRunCreationService().ResolvePlan(project, user, state.Analysis.Plan.ID);

        if (plan == null)
        {
            return null;
        }

        var referenceRunId = state.Analysis.ReferenceRun?.ID;
        var referenceRun = ResolveRetestReference(project, user, plan, referenceRunId);

        // A null reference ID means the preview had no reference run, so a null referenceRun is
        // fine; only a reference that existed and now fails to resolve rejects the request.
        if (referenceRunId.HasValue && referenceRun == null)
        {
            return null;
        }

        var analysis = RetestAnalysisService.Analyze(plan, referenceRun, state.Analysis.TargetTemplateVariantIDs,
            state.Analysis.TargetEnvironmentID, ct: default, accessUser: user,
            includeUnchangedReady: false);
        var eligible = state.ReadyResultsByTemplate == null ? null
            : RetestAnalysisService.ValidateSelection(analysis, state.Selected).Candidates;

        return CanAccessRetestCandidates(project, user, analysis, eligible) ? analysis : null;
    }

    /// <summary>
    /// Adds the expiry message and re-renders the Retest view with an empty model, so the user must
    /// start a new preview.
    /// </summary>
    private IActionResult RetestExpired(Project project, User user)
    {
        ModelState.AddModelError("", RetestLocalization.Expired);
        return View("Retest", CreateRetestModel(
            project, user, 0, null, null, null));
    }

    /// <summary>
    /// Builds the Start form from the preview state. Release-template confirmation is shown only
    /// when a release report is attached and at least one selected candidate's template differs
    /// from the library. OnlyCreateTestRun defaults to true.
    /// </summary>
    private static StartTestRunViewModel CreateRetestStartModel(Project project, User user,
        RetestPreviewState state, string token)
    {
        var context = new TestRunCreationService().CreateContext(
            project, user, state.Analysis.Plan.ID, null, 0, 100);

        return new StartTestRunViewModel
        {
            ReleaseReportId = state.ReleaseReportId,
            ShowReleaseTemplateConfirmation = state.ReleaseReportId.HasValue &&
                state.Analysis.Candidates.Any(c => state.Selected.Contains(
                    c.TemplateVariantID) && c.TemplateDiffersFromLibrary),
            RetestToken = token,
            RetestCount = state.Selected.Length,
            TestPlanId = context.TestPlanId,
            Title = context.DefaultTitle,
            Environment = state.Environment,
            Environments = context.Environments.ToArray(),
            OnlyCreateTestRun = true
        };
    }

    private IActionResult CreateRetestRun(Project project, User user, StartTestRunViewModel model)
    {
        var state = GetRetestState(project, user, model.RetestToken);

        if (state == null) return RetestExpired(project, user);

        // Locking the state serializes concurrent submissions that reach the same state object.
        // The CreatedRunId check and the assignment below therefore cannot interleave, so a double
        // submit redirects to the first run instead of creating a second one.
        lock (state)
        {
            model.ReleaseReportId = state.ReleaseReportId;
            model.Environment = state.Environment;
            var analysis = ResolveRetestAnalysis(project, user, state);

            if (analysis == null) return HttpForbiddenResult();
            // This check follows analysis resolution, so access is rechecked even before
            // redirecting to an already created run.
            if (state.CreatedRunId.HasValue) return RedirectToAction("Details",
                new { id = state.CreatedRunId.Value });
            if (!state.Refresh(analysis)) return RetestExpired(project, user);
            var ready = state.ReadyResultsByTemplate;

            // The readiness map links each template variant to the result it was based on. Every
            // selected template that is not required must still map to a result in the current
            // readiness read. Example: Selected {1,2,3}, Required {3}, map {1→10, 2→20}, current
            // ids {10}: template 2's result 20 is missing, so the preview is treated as expired.
            if (ready != null)
            {
                var currentReadyIds = RetestReadinessService.Read(project, user, analysis.Plan.ID,
                    analysis.ReferenceRun?.ID).Select(item => item.ResultId).ToHashSet();

                if (state.Selected.Except(state.Required).Any(
                    id => !ready.TryGetValue(id, out var resultId)
                        || !currentReadyIds.Contains(resultId)))
                {
                    return RetestExpired(project, user);
                }
            }

            // Validates against state.Analysis as updated by Refresh, not against the local
            // analysis.
            var selection = RetestAnalysisService.ValidateSelection(state.Analysis, state.Selected);

            // For release replanning, the recommended templates are recomputed from the report's
            // current gaps and compared as sorted sequences. Order is ignored, but counts are not:
            // [5,3] matches [3,5], while [3] does not match [3,5].
            if (state.ReleaseReportId.HasValue)
            {
                var reportId = state.ReleaseReportId.GetValueOrDefault();
                try
                {
                    var currentGaps = CurrentReleaseGaps(project, user, reportId, analysis.ReferenceRun.ID);
                    var recommended = ReleaseReplanSelection.ResolveTemplates(currentGaps, analysis);
                    if (!recommended.Order().SequenceEqual(state.Selected.Order()))
                    {
                        return ReleaseReplanError(reportId, RetestLocalization.Expired);
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    _logger.LogWarning(exception,
                        "Release replanning permissions changed before creation.");
                    return HttpForbiddenResult();
                }
                catch (ProjectReleaseComparisonException exception)
                {
                    _logger.LogWarning(exception,
                        "Release sources changed before retest creation.");
                    return ReleaseReplanError(reportId, ReleaseReviewLocalization.Error(exception));
                }

                // The acceptance flag is taken from the posted form only on the release path. The
                // confirmation flag is set so that a re-rendered form shows the checkbox when any
                // validated candidate differs.
                state.AcceptOldTemplate = model.AcceptReleaseTemplate;
                model.ShowReleaseTemplateConfirmation = selection.Candidates
                    .Any(c => c.TemplateDiffersFromLibrary);
            }

            // Errors are collected, not returned early, so the Start view can show all of them
            // together with any creation errors.
            foreach (var error in selection.Errors)
            {
                ModelState.AddModelError("", error);
            }

            // Creating from templates that differ from the library is blocked unless the old
            // template was explicitly accepted.
            if (selection.Candidates.Any(candidate => candidate.TemplateDiffersFromLibrary) &&
                !state.AcceptOldTemplate)
            {
                ModelState.AddModelError("", RetestLocalization.Outdated);
            }

            var service = new TestRunCreationService();
            // Prepares a create-only run for the plan with All modes and empty lists.
            // AddTestRunCreationError turns the preparation code into model errors, which the
            // validity check below picks up.
            var preparation = service.Prepare(project, user, new TestRunCreationRequest(
                analysis.Plan.ID, model.Title ?? "", model.Environment,
                TestRunCreationSelectionMode.All, [],
                TestRunCreationSelectionMode.All, [],
                TestRunCreationExecutionMode.CreateOnly));
            AddTestRunCreationError(preparation.Code);

            // The posted form does not carry the environment list, so it is rebuilt from a fresh
            // start model before re-rendering.
            if (!ModelState.IsValid || !selection.IsValid)
            {
                model.Environments = CreateRetestStartModel(
                    project, user, state, model.RetestToken).Environments;
                model.RetestCount = state.Selected.Length;
                return View("Start", model);
            }

            // Passes the non-required selected templates and the state's creation ID to CreateRun.
            // The callback runs the prepared creation and registers the new run. A non-default
            // result code or a missing run throws, so CreatedRunId is not set. runData is the
            // inverse of OnlyCreateTestRun.
            var testRun = RetestAnalysisService.CreateRun(
                state.Analysis,
                state.Selected.Except(state.Required),
                state.CreationId,
                _ =>
                {
                    var result = service.Execute(project, user, preparation,
                        RetestAnalysisService.RegisterCreatedRun,
                        runData: !model.OnlyCreateTestRun);

                    if (result.Code != default || result.TestRun == null)
                    {
                        throw new InvalidOperationException(RetestLocalization.Invalid);
                    }

                    return result.TestRun;
                });
            // Recording the ID makes later submissions with this token redirect to Details instead
            // of creating again.
            state.CreatedRunId = testRun.ID;

            return model.OnlyCreateTestRun
                ? RedirectToAction("Details", new { id = testRun.ID })
                : RedirectToAction("Run", new { testRunId = testRun.ID });
        }
    }

    #region Run

    /// <summary>
    /// Full run page with caching disabled. Returns not-found results for a missing project, user
    /// or run before authorizing Update access on the run.
    /// </summary>
    [HttpGet("run/{testRunId:int}")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> Run(int testRunId, [FromQuery] int? testCaseId = null,
        [FromQuery] int? contentFilter = null, [FromQuery] string? resultStatusFilter = null,
        [FromQuery] string? returnUrl = null, [FromQuery] bool continueMyTests = false)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            var testRun = project.TestRunManager.GetTestRunByID(testRunId);
            if (testRun == null)
            {
                return TestRunNotFound(testRunId);
            }

            return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
            {
                // Must run before the continueMyTests branch, which reads the FromMyTests flag
                // this call stores.
                SetAssistantReturnOrigin(project, testRunId, returnUrl);
                // Continuing from My Tests is allowed only when the normalized return URL points
                // to My Tests. The case to open is the open run's next variant. If there is none,
                // an info toast is shown and the user is sent back to returnUrl.
                if (continueMyTests)
                {
                    if (ViewData["FromMyTests"] is not true) return BadRequest();
                    testCaseId = MyWorkService.ReadOpenRun(project, user, testRunId)?.NextVariantId;

                    if (!testCaseId.HasValue)
                    {
                        ToastNotification.Info(Resources.TestRunRes.NoOpenTestCases);
                        return LocalRedirect(returnUrl);
                    }

                    // These values replace any content and status filters from the query for the
                    // next open case.
                    contentFilter = 0;
                    resultStatusFilter = "0:";
                }
                var validationResult = ValidateCanContinueTestRun(project, user, testRun);
                if (validationResult != null)
                {
                    return validationResult;
                }

                var viewModelHelper = new TestRunRunViewModelHelper(project, user);
                if (!viewModelHelper.TryResolveResultStatusFilter(resultStatusFilter, out var statusFilter, true))
                {
                    return BadRequest(ResultStatusFilterRes.Invalid);
                }

                var model = GenerateDraftCapableModel(project, user, testRun,
                    () => viewModelHelper.GenerateModel(testRunId, testCaseId, NavigationDirection.None,
                        TestRunViewContext.Normal,
                        TestRunRunViewModelHelper.NormalizeContentFilter(
                            contentFilter), statusFilter));

                // Retest execution and provenance are filled after the model is built, because
                // BeginRetestExecution takes the model.
                BeginRetestExecution(project, user, model);
                FillRetestProvenance(project, user, testRun);
                FillRunContentViewData(project, user, testRun, model, contentFilter, resultStatusFilter);
                await Task.CompletedTask;
                return View("Run", model);
            });
        });
    }

    /// <summary>
    /// Partial for navigating between cases inside the run page. It uses the same authorization and
    /// continuation checks as Run but returns only the main content.
    /// </summary>
    [HttpGet("load-content")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> LoadContent(int testRunId, [FromQuery] int? testCaseId = null,
        [FromQuery] int? previousTestCaseId = null, [FromQuery] int? contentFilter = null,
        [FromQuery] string? resultStatusFilter = null,
        [FromQuery] NavigationDirection navigationDirection = NavigationDirection.None,
        [FromQuery] string? returnUrl = null)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            var testRun = project.TestRunManager.GetTestRunByID(testRunId);
            if (testRun == null)
            {
                return TestRunNotFound(testRunId);
            }

            return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
            {
                var validationResult = ValidateCanContinueTestRun(project, user, testRun);
                if (validationResult != null)
                {
                    return validationResult;
                }

                var viewModelHelper = new TestRunRunViewModelHelper(project, user);
                // Model binding can accept numeric values that match no enum member, for example
                // navigationDirection=99. Such values are rejected with the same message as an
                // invalid status filter.
                if (!Enum.IsDefined(navigationDirection) ||
                    !viewModelHelper.TryResolveResultStatusFilter(
                        resultStatusFilter, out var statusFilter, false))
                {
                    return BadRequest(ResultStatusFilterRes.Invalid);
                }

                var model = GenerateDraftCapableModel(project, user, testRun,
                    () => viewModelHelper.GenerateModel(testRunId, testCaseId, navigationDirection,
                        TestRunViewContext.Normal,
                        TestRunRunViewModelHelper.NormalizeContentFilter(contentFilter), statusFilter));

                SetAssistantReturnOrigin(project, testRunId, returnUrl);

                // When the shown case differs from the one the client had open, the previous case
                // is passed for an unlock check, or 0 when none was given. Example: previous 7,
                // shown 9 checks 7; previous null, shown 9 checks 0.
                if (previousTestCaseId != model.Infos.PlannedTestCaseVariantId)
                {
                    viewModelHelper.CheckUnlockPlannedTestCase(testRun, previousTestCaseId ?? 0);
                }

                BeginRetestExecution(project, user, model);
                FillRetestProvenance(project, user, testRun);
                FillRunContentViewData(project, user, testRun, model, contentFilter, resultStatusFilter);
                await Task.CompletedTask;
                return PartialView("Partials/MainContentPartial", model);
            });
        });
    }
    #endregion

    /// <summary>
    /// What the case's content shows beside the model: the filters it was chosen under, and the shown result's linked
    /// issues for the bug-tracker section.
    /// </summary>
    private void FillRunContentViewData(Project project, User user, TestRun testRun, TestRunViewRunModel model,
        int? contentFilter, string? resultStatusFilter)
    {
        // The content filter is stored normalized as an int, but the status filter is stored as
        // the raw query string.
        ViewData["TestRunContentFilter"] = (int)TestRunRunViewModelHelper.NormalizeContentFilter(contentFilter);
        ViewData["TestRunResultStatusFilter"] = resultStatusFilter;
        // Looks up the shown variant by element ID across all variants in the run. When the model
        // has no variant, the null ID matches nothing and no bug-tracker data is added.
        var shown = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .FirstOrDefault(x => x.ID == model.PlannedTestCaseVariant?.ElementId);
        if (shown?.ResultItem != null && project.Context.Host.BugTrackerModule is { IsEnabled: true })
        {
            ViewData["BugTrackerItems"] = CreateTestRunResultBugTrackerItemModels(project, user, shown.ResultItem);
            ViewData["CanUpdateBugTrackerItems"] = CanEditTestRunBugTrackerItems(project, user, shown);
        }
    }

    /// <summary>
    /// Normalizes the requested return URL against the request's path base and this run, using a
    /// predicate that checks whether a run ID exists. Both ViewData entries are derived from the
    /// normalized value, never from the raw query string.
    /// </summary>
    private void SetAssistantReturnOrigin(Project project, int testRunId, string? returnUrl)
    {
        var pathBase = Request.PathBase.Value ?? string.Empty;
        var safe = TestRunReturnNavigation.Normalize(returnUrl, pathBase,
            testRunId, runId => project.TestRunManager.GetTestRunByID(runId) != null);
        ViewData["TestRunReturnUrl"] = safe;
        ViewData["FromMyTests"] = TestRunReturnNavigation.IsMyTests(safe, pathBase);
    }

    /// <summary>
    /// Returns null when the run may be continued. Otherwise it returns Forbidden when the user may
    /// not continue the run, or BadRequest when the run has no planned test cases.
    /// </summary>
    private IActionResult? ValidateCanContinueTestRun(Project project, User user, TestRun testRun)
    {
        var actionsController = new TestRunUserActionsController(project, user);

        if (!actionsController.CanContinueTestRun(testRun))
        {
            return HttpForbiddenResult();
        }

        if (testRun.GetAllPlannedTestCases().Count <= 0)
        {
            return BadRequest(Resources.TestRunRes.NoTestCases);
        }

        return null;
    }

    /// <summary>
    /// Combines the Update authorization with the continuation check and calls successFunc only
    /// when both pass, so callers supply just the success path.
    /// </summary>
    private async Task<IActionResult> AuthorizeContinuableTestRunUpdateAccess(Project project, User user, TestRun testRun, Func<Task<IActionResult>> successFunc)
    {
        return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
        {
            var validationResult = ValidateCanContinueTestRun(project, user, testRun);
            if (validationResult != null)
            {
                return validationResult;
            }

            return await successFunc();
        });
    }
}
