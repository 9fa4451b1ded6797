/*
 * Handles three POST actions on a test run: linking bug tracker issues to the result of a planned
 * case variant, removing such a link, and planning a retest from coverage gaps. The two link
 * actions resolve the project, the user and the run in turn. They then do their work inside
 * AuthorizeContinuableTestRunUpdateAccess, find the variant by ID in the run's flattened variant
 * list, check edit rights, and return JSON with a message and the refreshed bug tracker item
 * models. PlanRetest reads the release's coverage matrix, tries qualifying gaps newest first, and
 * caches a preview under a random key before rendering the Retest view; if no gap yields
 * candidates, it shows an error toast and redirects to the coverage index.
 */
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NToastNotify;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class TestRunController : ProjectMvcBaseController
    {
        /// <summary>
        /// The route is the method name; issues come from the JSON body, while testRunId and
        /// testCaseId come from the request.
        /// </summary>
        [HttpPost(nameof(LinkBugTrackerIssues))]
        public async Task<IActionResult> LinkBugTrackerIssues(int testRunId, int testCaseId, [FromBody] BugTrackerIssueLinkRequest request)
        {
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            var testRun = project.TestRunManager.GetTestRunByID(testRunId);
            if (testRun == null)
                return TestRunNotFound(testRunId);

            return await AuthorizeContinuableTestRunUpdateAccess(project,
                user,
                testRun,
                async () =>
                {
                    // The work below is synchronous; this is the lambda's only await.
                    await Task.CompletedTask;
                    // testCaseId is compared with the IDs of the planned variants in the deep flat
                    // list, not with test case IDs, so nested variants can be found too.
                    var variants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
                    var testPlan = variants.FirstOrDefault(x => x.ID == testCaseId);
                    var resultItem = testPlan?.ResultItem;
                    if (resultItem == null)
                        return Json(CreateTestRunBugTrackerItemActionError(WebResources.ResultItemNotFound));

                    // This runs after the result item lookup, so a missing result yields a JSON
                    // error rather than a 403.
                    if (!CanEditTestRunBugTrackerItems(project, user, testPlan))
                        return HttpForbiddenResult();

                    // An entry is kept if any one of its three identifiers is non-blank; a null
                    // request or a null Issues list becomes an empty list. For example, if three
                    // entries arrive and one has only whitespace in every field, two are kept.
                    var issues = request?.Issues?
                        .Where(x => !string.IsNullOrWhiteSpace(x.Key) || !string.IsNullOrWhiteSpace(x.IssueId) || !string.IsNullOrWhiteSpace(x.AlternativeIssueId))
                        .ToList() ?? [];
                    if (issues.Count <= 0)
                        return Json(CreateTestRunBugTrackerItemActionError(WebUiRes.UiSelectAtLeastOneBugTrackerIssue_37DAC734));

                    // Issues are linked one at a time, and the first failure returns at once;
                    // links already made for earlier issues in the same request are not undone
                    // here.
                    try
                    {
                        var service = new DefectLinkService();
                        var linkedIssueCount = 0;
                        var alreadyLinkedIssueCount = 0;
                        foreach (var issue in issues)
                        {
                            var issueReference = DefectLinkWebSupport.IssueReference(issue.Key, issue.IssueId, issue.AlternativeIssueId);
                            // The issue is attached to the result item, identified by the
                            // "test-result" kind and the item's ID.
                            var linkResult = service.Link(project, user, "test-result", resultItem.ID, issueReference);
                            if (!linkResult.IsSuccess)
                                return Json(CreateTestRunBugTrackerItemActionError(DefectLinkWebSupport.FailureMessage(
                                    linkResult.Code,
                                    issueReference,
                                    WebResources.ResultItemNotFound,
                                    WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299)));

                            // A success without a change counts as a duplicate. For three issues
                            // with one already linked, the counts are 2 and 1, and the message
                            // below uses the duplicate format.
                            if (linkResult.Changed)
                                linkedIssueCount++;
                            else
                                alreadyLinkedIssueCount++;
                        }

                        // The duplicate format takes both counts; otherwise only the linked count
                        // is shown.
                        var message = alreadyLinkedIssueCount > 0
                            ? string.Format(CultureInfo.CurrentCulture,
                                WebUiRes.UiText0BugTrackerIssueSLinked1Duplicate_BAAAE314,
                                linkedIssueCount,
                                alreadyLinkedIssueCount)
                            : string.Format(CultureInfo.CurrentCulture,
                                WebUiRes.UiText0BugTrackerIssueSLinked_CF3AB28B,
                                linkedIssueCount);
                        return Json(new
                        {
                            IsSuccess = true,
                            Message = message,
                            BugTrackerItems = CreateTestRunResultBugTrackerItemModels(project, user, resultItem)
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any exception from linking or from building the models is logged. The
                        // message of its effective exception is returned as a JSON error, falling
                        // back to the outer exception's message.
                        LogCentral.Current.Error(ex, "Error during TestRunController.LinkBugTrackerIssues.");
                        return Json(CreateTestRunBugTrackerItemActionError(ex.GetEffectiveException()?.Message ?? ex.Message));
                    }
                });
        }

        /// <summary>Removes an issue's link from the result of a run's case, as linking it needs the right to continue the run.</summary>
        [HttpPost("bugtracker/items/{bugTrackerItemId:int}/remove")]
        public async Task<IActionResult> RemoveBugTrackerItem(int testRunId, int testCaseId, int bugTrackerItemId)
        {
            // The lookups are chained with ?., so later lookups are skipped once one of them is
            // null. The ternary below reports the first missing item in the same order as
            // LinkBugTrackerIssues.
            var project = this.GetCurrentProject();
            var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
            var testRun = project?.TestRunManager.GetTestRunByID(testRunId);
            if (project == null || user == null || testRun == null)
                return project == null ? ProjectNotFound() : user == null ? UserNotFound() : TestRunNotFound(testRunId);

            return await AuthorizeContinuableTestRunUpdateAccess(project, user, testRun, async () =>
            {
                await Task.CompletedTask;
                var variant = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation()).FirstOrDefault(x => x.ID == testCaseId);
                if (variant?.ResultItem == null)
                    return Json(CreateTestRunBugTrackerItemActionError(WebResources.ResultItemNotFound));
                if (!CanEditTestRunBugTrackerItems(project, user, variant))
                    return HttpForbiddenResult();
                // The link is removed by the bug tracker item's ID from the route. No issue
                // reference exists here, so FailureMessage gets null for it.
                var result = new DefectLinkService().Unlink(project, user, "test-result", variant.ResultItem.ID, bugTrackerItemId);
                if (!result.IsSuccess)
                    return Json(CreateTestRunBugTrackerItemActionError(DefectLinkWebSupport.FailureMessage(result.Code, null,
                        WebResources.ResultItemNotFound, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299)));
                return Json(new { IsSuccess = true, Message = WebUiRes.UiBugTrackerLinkRemoved_AF0FC948,
                    BugTrackerItems = CreateTestRunResultBugTrackerItemModels(project, user, variant.ResultItem) });
            });
        }

        [HttpPost(nameof(PlanRetest))]
        public async Task<IActionResult> PlanRetest(Guid releaseId, int requirementId, int? sourceRunId)
        {
            // && binds tighter than ||, so the last clause rejects only a sourceRunId that is
            // given and not positive; omitting it is allowed.
            if (!ModelState.IsValid || releaseId == Guid.Empty || requirementId <= 0 || sourceRunId.HasValue && sourceRunId.Value <= 0)
                return BadRequest();
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            // An inactive user gets a 403, not the user-not-found result.
            if (user == null || !user.IsActive)
                return HttpForbiddenResult();
            // A requirement missing from the matrix, or a null matrix, is treated as forbidden.
            var matrix = new CoverageMatrixService().Read(project, user, releaseId, CoverageFilter.All, HttpContext.RequestAborted, false);
            var row = matrix?.Rows.FirstOrDefault(item => item.RequirementId == requirementId);
            if (row == null)
                return HttpForbiddenResult();
            // The full gap array is kept because the inner loop uses it again to collect released
            // variants for each plan and environment.
            var gaps = row.TestCases.SelectMany(item => item.Cells).Where(cell => cell.IsVisibleRetestGap
                && !cell.IsFullStaleException
                && cell.HistoricalTestPlanId == null).ToArray();
            var service = new TestRunCreationService();
            // Only gaps with both a run and a plan qualify, optionally limited to sourceRunId.
            // Sorting puts the latest finish first and breaks ties by the higher run ID;
            // DistinctBy then keeps one gap per run. For example, run 7 at 10:00, run 9 at 10:00
            // and run 7 at 09:00 are tried as run 9, then run 7 with its 10:00 gap.
            foreach (var gap in gaps
                .Where(item => item.RunId.HasValue && item.PlanId.HasValue && (!sourceRunId.HasValue || item.RunId == sourceRunId))
                .OrderByDescending(item => item.ExecutionFinishedUtc)
                .ThenByDescending(item => item.RunId)
                .DistinctBy(item => item.RunId))
            {
                // Each failed check from here on skips to the next run instead of ending the
                // request.
                var plan = service.ResolvePlan(project, user, gap.PlanId.Value);
                if (plan == null)
                    continue;
                var source = ResolveRetestReference(project, user, plan, gap.RunId);
                if (source == null)
                    continue;
                // The source run's environment must match one of the plan's allowed names,
                // ignoring case. The allowed name keeps its own casing.
                var environment = service.GetAllowedEnvironmentNames(plan).FirstOrDefault(name => string.Equals(name, source.TestEnvironment?.Name, StringComparison.OrdinalIgnoreCase));
                if (environment == null)
                    continue;
                // The analysis targets the source run's own environment.
                var analysis = RetestAnalysisService.Analyze(plan, source, targetEnvironmentId: source.TestEnvironmentID, accessingUser: user);
                if (!CanAccessRetestCandidates(project, user, analysis))
                    continue;
                // These are the planned variants behind gaps with the same environment and plan as
                // this gap; IDs that do not resolve are dropped.
                var released = gaps.Where(item => item.EnvironmentId == gap.EnvironmentId && item.PlanId == plan.ID && item.PlannedVariantId != null)
                    .Select(item => project.TestRunManager.GetPlannedTestCaseVariantByID(item.PlannedVariantId!.Value))
                    .Where(item => item != null)
                    .ToArray();
                // A candidate is selected only if it can be retested and its fingerprint matches a
                // released variant. Its planned run IDs are deduplicated.
                var variants = analysis.Candidates.Where(item => item.CanCreateRetest && released.Any(value => PlannedTestCaseVariantCollection.SameFingerprint(value, item.Fingerprint))).Select(item => item.PlannedRun.ID).Distinct().ToArray();
                if (variants.Length == 0)
                    continue;
                // The "N" format gives 32 hex digits without hyphens. The key goes into the model
                // so that later requests can find the cached preview, which lasts 30 minutes.
                var key = Guid.NewGuid().ToString("N");
                var preview = new RetestPreviewState(project.UniqueID, user.ID, analysis) { Selected = variants, Environment = environment };
                RetestCache.Set("retest:" + key, preview, TimeSpan.FromMinutes(30));
                // The first run that yields candidates wins, and the remaining runs are not tried.
                return View("Retest", CreateRetestModel(project, user, plan.ID, source.ID, preview, key));
            }
            // Reached when no gap produced a retest preview.
            ToastNotification.Error(CoverageLocalization.Get("NoPlanningTargets"));
            return RedirectToAction("Index", "Coverage", new { releaseId });
        }
    }
}
