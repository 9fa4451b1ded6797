/*
 * Controller actions and a view helper for building a retest from an earlier test run and keeping
 * track of why it was made. FillRetestProvenance reads a run's stored provenance JSON into
 * ViewData: the dashboard tester, the reference run, that run's tickets, an outdated-template flag
 * and the retest reasons. PrepareReadyRetest checks the posted "ready" results against a fresh
 * analysis of the source run. It then stores a RetestPreviewState in RetestCache under a random
 * token. SelectRetest looks up that state by token, re-checks it, and then either synchronizes
 * outdated templates or updates the selection before moving on to the Start view.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Globalization;
using Microsoft.AspNetCore.Authorization;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Export.OpenXml;
using DevExpress.XtraRichEdit.Export.OpenXml;
using DevExpress.XtraReports.UI;
using DevExpress.Pdf;
using System.Linq;
using Asp.Versioning;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;


using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Mvc.Rendering;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.AI;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	public sealed partial class TestRunController : ProjectMvcBaseController
    {
        /// <summary>
        /// Fills ViewData from the provenance JSON of an existing run; each key is set only when
        /// its data is present, so the view must allow for missing keys.
        /// </summary>
        private void FillRetestProvenance(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRun run)
        {
            // A blank or missing provenance value means the run was not made as a retest, so
            // nothing is set.
            var value = RetestAnalysisService.GetRunProvenance(run);
            if (string.IsNullOrWhiteSpace(value)) return;
            try
            {
                var root = Newtonsoft.Json.Linq.JObject.Parse(value);
                // This is set as soon as parsing succeeds, so it stays true even if a later step
                // fails and leaves the other keys unset.
                ViewData["HasRetestProvenance"] = true;
                // The tester name is shown only when the "Dashboard" object holds a TesterId; an
                // unknown user ID gives null.
                if (root["Dashboard"] is Newtonsoft.Json.Linq.JObject dashboard && dashboard.Value<int?>("TesterId") is { } testerId)
                    ViewData["DashboardRetestTester"] = project.UserManager.GetUserByID(testerId)?.NameIntelli;
                var referenceId = root.Value<int?>("ReferenceRunID");
                // A missing ReferenceRunID, or one that matches no run, skips the whole reference
                // section below.
                var reference = referenceId.HasValue ? project.TestRunManager.GetTestRunByID(referenceId.Value) : null;
                // Reference details are shown only if the current user may view that run, so
                // provenance does not reveal runs the user cannot see.
                if (reference is not null && new TestRunTreeController(project, user).CanViewTestRun(reference))
                {
                    ViewData["RetestReferenceID"] = reference.ID;
                    ViewData["RetestReferenceName"] = reference.Name;
                    var access = new ResultStatusTreeMatcher(project, user, new());
                    var bugs = new BugTrackerItemManager(project);
                    // Keeps only stored reference results that still exist, still belong to the
                    // reference run and pass the user's result access matcher, then collects their
                    // bug tracker items; duplicate result IDs are removed first.
                    var bugItems = RetestAnalysisService.ReadReferenceResultIDs(run).Values.Distinct()
                        .Select(project.TestRunManager.GetPlannedTestCaseResultItemByID)
                        .Where(item => item?.PlannedTestCaseVariant is { } variant &&
                            variant.PlannedTestCase?.TestRunID == reference.ID && access.Matches(variant))
                        .SelectMany(bugs.GetBugTrackerItemsForObject);
                    ViewData["RetestReferenceTickets"] = RetestReadinessService.FormatReferenceTickets(project, user, bugItems);
                }
                // A missing or non-array "Selection" is treated as an empty selection, which gives
                // no old-template flag and no reasons.
                var selected = root["Selection"] as Newtonsoft.Json.Linq.JArray ??
                    new Newtonsoft.Json.Linq.JArray();
                ViewData["RetestOldTemplate"] = selected.OfType<Newtonsoft.Json.Linq.JObject>()
                    .Any(item => item.Value<bool>("TemplateDiffersFromLibrary"));
                // Joins the reason codes of all selection entries and removes duplicates; codes
                // that are not defined RetestReason values are dropped, so unknown numbers never
                // reach GetReasonText.
                ViewData["RetestReasons"] = selected.OfType<Newtonsoft.Json.Linq.JObject>()
                    .Select(item => item["Reasons"]?.Values<int>() ?? Array.Empty<int>())
                    .SelectMany(value => value)
                    .Distinct()
                    .Where(value => Enum.IsDefined(typeof(RetestReason), value))
                    .Select(value => RetestAnalysisService.GetReasonText((RetestReason)value))
                    .ToArray();
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                // Malformed JSON is logged and swallowed, so the page still renders without
                // provenance.
                LogCentral.Current.Error(e, "Could not read retest provenance for test run {0}.", run.ID);
            }
        }

        /// <summary>
        /// Starts a retest from results chosen on the readiness list and returns the Retest view
        /// together with a new preview token.
        /// </summary>
        [HttpPost("retest/ready")]
        [ValidateAntiForgeryToken]
		[RequestFormLimits(ValueCountLimit = 20_010)]
		public Task<IActionResult> PrepareReadyRetest(int sourceRunId, int[] selectedResultIds, int[] visibleResultIds, bool all = false) =>
			DoCallExceptionWrapped(async () =>
			{
				// Shared demo visitors may not start retests.
				if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
					return HttpForbiddenResult();
				var project = this.GetCurrentProject();
				if (project is null) return ProjectNotFound();
				var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
				if (user is null) return UserNotFound();
				// With all set, the IDs of every visible row are used instead of the checked
				// boxes; more than 10,000 IDs is rejected, in line with the form value limit.
				var requestedResultIds = all ? visibleResultIds : selectedResultIds;
				if (!ModelState.IsValid || requestedResultIds.Length > 10_000)
					return BadRequest(RetestLocalization.Invalid);
				var sourceRun = project.TestRunManager.GetTestRunByID(sourceRunId);
				var service = new TestRunCreationService();
				var templatePlan = sourceRun is null ? null : service.ResolvePlan(project, user, sourceRun.TestPlanID);
				// The source run, its plan, and a retest reference the user may use must all
				// resolve, or the request is forbidden.
				if (sourceRun is null || templatePlan is null || ResolveRetestReference(project, user, templatePlan, sourceRun.ID) is null)
					return HttpForbiddenResult();
				// The readiness list is read again on the server, so that posted IDs are checked
				// against current data rather than trusted.
				var ready = RetestReadinessService.Read(project, user, templatePlan.ID, sourceRun.ID, false);
				var requested = requestedResultIds.ToHashSet();
				// An empty selection renders the Retest view again, with the ready list and an
				// error, rather than failing.
				if (requested.Count == 0)
				{
					ViewData["RetestReadyItems"] = ready;
					ModelState.AddModelError("", RetestReadinessLocalization.Get("SelectCases"));
					return View("Retest", CreateRetestModel(project, user, templatePlan.ID, sourceRun.ID, null, null));
				}
				// Any requested ID that is no longer ready (for example, one that was retested
				// meanwhile) expires the request.
				if (!requested.IsSubsetOf(ready.Select(item => item.ResultId))) return RetestExpired(project, user);
				var context = service.CreateContext(project, user, templatePlan.ID, null, 0, 100);
				// Uses the plan environment whose name matches the source run's environment,
				// ignoring case, and falls back to the context's selected environment; a blank
				// name or unknown environment gives ID 0.
				var environment = context.Environments.FirstOrDefault(value =>
					string.Equals(value, sourceRun.TestEnvironment?.Name, StringComparison.OrdinalIgnoreCase)) ??
					context.SelectedEnvironment;
				var environmentId = string.IsNullOrWhiteSpace(environment)
					? 0 : project.TestEnvironmentManager.GetTestEnvironmentByName(templatePlan, environment)?.ID ?? 0;
				var analysis = RetestAnalysisService.Analyze(templatePlan, sourceRun,
					environmentID: environmentId, viewer: user);
				// Count and set equality together require exactly one candidate per requested
				// result; for example, requesting {10, 11} when only 10 has a candidate gives 1 ≠
				// 2 and expires.
				var candidates = analysis.Candidates.Where(candidate => requested.Contains(candidate.ReferenceResultID)).ToArray();
				if (candidates.Length != requested.Count || !requested.SetEquals(candidates.Select(candidate => candidate.ReferenceResultID)))
					return RetestExpired(project, user);
				var selectedTemplates = candidates.Select(candidate => candidate.TemplateVariantID).ToArray();
				var selection = RetestAnalysisService.ValidateSelection(analysis, selectedTemplates);
				if (!CanAccessRetestCandidates(project, user, analysis, selection.Candidates))
					return HttpForbiddenResult();
				// Maps each template variant to the reference result it retests; ToDictionary
				// throws if two candidates share a template variant.
				var state = new RetestPreviewState(project.UniqueID, user.ID, analysis)
				{
					Environment = environment,
					ReadyResultsByTemplate = candidates.ToDictionary(candidate => candidate.TemplateVariantID, candidate => candidate.ReferenceResultID),
					Selected = selectedTemplates,
				};
            // The 32-character hex token is the only key to the cached state, which expires after
            // 30 minutes.
            var token = Guid.NewGuid().ToString("N");
                RetestCache.Set($"retest:{token}", state, TimeSpan.FromMinutes(30));
                return View("Retest", CreateRetestModel(project, user, templatePlan.ID, sourceRun.ID, state, token));
            });
        /// <summary>
        /// Handles a post from the Retest view, which either synchronizes outdated templates
        /// ("sync"), re-renders the updated selection, or moves on to Start ("continue").
        /// </summary>
        [HttpPost("retest/selection")]
        [ValidateAntiForgeryToken]
        [RequestFormLimits(ValueCountLimit = 20_050)]
        public IActionResult SelectRetest(string token, bool acceptOldTemplate, string command, IFormCollection form) =>
            DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();
                // Every "selected" value must parse as an integer and there may be at most 10,000
                // of them, so the parse below cannot fail.
                if (form["selected"].Count > 10_000 || form["selected"].Any(value => !int.TryParse(value, out _)))
                    return BadRequest(RetestLocalization.Invalid);
                var values = form["selected"].Select(value => int.Parse(value!, CultureInfo.InvariantCulture)).ToArray();
                var state = GetRetestState(project, user, token);
                if (state is null)
                    return RetestExpired(project, user);
                // Locking the cached state makes concurrent posts with the same token apply one
                // after another, not interleave their changes to Selected and Required.
                lock (state)
                {
                    var current = ResolveRetestAnalysis(project, user, state);
                    if (current is null)
                        return HttpForbiddenResult();
                    // Refresh compares the state with the current analysis; if it returns false,
                    // the preview is treated as expired.
                    if (!state.Refresh(current)) return RetestExpired(project, user);
                    // Once a release report has been tied to the state, the selection can no
                    // longer change.
                    if (state.ReleaseReportId.HasValue)
                        return BadRequest(RetestLocalization.Invalid);
                    var ready = state.ReadyResultsByTemplate;
                    // States from the ready flow disallow sync and accept only their ready
                    // template IDs or IDs that were already required.
                    if (ready is not null && (command == "sync" || values.Any(id => !ready.ContainsKey(id) && !state.Required.Contains(id))))
                        return BadRequest(RetestLocalization.Invalid);
                    if (command == "sync")
                    {
                        var sync = new PlannedTestCaseSynchronizationService();
                        // Gathers each planned test case whose template differs from the library,
                        // without duplicates, in batches no larger than
                        // TestRunBugTrackerIssuePreviewLimit.
                        var plannedTestCaseIds = state.Analysis.Candidates.Where(candidate => candidate.TemplateDiffersFromLibrary)
                            .Select(candidate => candidate.PlannedTestCaseID).Distinct().ToArray();
                        var preparations = plannedTestCaseIds.Chunk(TestRunBugTrackerIssuePreviewLimit)
                            .Select(batch => sync.Prepare(project, user, new(state.Analysis.Plan.ID, batch, TestCaseSynchronizeKind.PerformedTests))).ToArray();
                        // Every batch is prepared before any is executed, so a failed preparation
                        // (or having nothing to sync) leaves all test cases unchanged.
                        if (preparations.Length == 0 || preparations.Any(item => item.Code != PlannedTestCaseSynchronizationCode.Succeeded))
                            return BadRequest(RetestLocalization.Invalid);
                        foreach (var preparation in preparations)
                            sync.Execute(preparation);
                        // Redirects to a fresh Retest page, because the synchronized templates
                        // change the analysis.
                        return RedirectToAction(nameof(Retest), new { planId = state.Analysis.Plan.ID, runId = state.Analysis.ReferenceRun?.ID });
                    }
                    // Validation may add required template variants and report errors; states from
                    // the ready flow must also pass the candidate access check.
                    var selection = RetestAnalysisService.ValidateSelection(state.Analysis, values ?? Array.Empty<int>());
                    if (state.ReadyResultsByTemplate is not null && !CanAccessRetestCandidates(project, user, current, selection.Candidates))
                        return HttpForbiddenResult();
                    state.Selected = selection.TemplateVariantIDs;
                    // Required holds the newly required IDs, plus any earlier required IDs that
                    // are still selected, without duplicates.
                    state.Required = selection.RequiredTemplateVariantIDs.Concat(state.Required.Intersect(state.Selected)).Distinct().ToArray();
                    state.AcceptOldTemplate = acceptOldTemplate;
                    var model = CreateRetestModel(project, user, state.Analysis.Plan.ID, state.Analysis.ReferenceRun?.ID, state, token);
                    foreach (var error in selection.Errors)
                        ModelState.AddModelError("", error);
                    // Outdated templates block continuing unless acceptOldTemplate was posted.
                    if (selection.Candidates.Any(candidate => candidate.TemplateDiffersFromLibrary) && !acceptOldTemplate)
                        ModelState.AddModelError("", RetestLocalization.Outdated);
                    // Variants that validation added but the user did not submit trigger a notice.
                    // For example, posting {5} when 5 requires 7 gives Selected {5, 7}, so 7 is
                    // new; the user has to post again with 7 included before continuing.
                    var needsRequired = state.Selected.Except(values ?? Array.Empty<int>()).Any();
                    if (needsRequired)
                        model.Notice = RetestLocalization.Required;
                    // Start is shown only for "continue" with a valid selection, no model errors
                    // and nothing newly required; in all other cases the Retest view is shown
                    // again.
                    if (command == "continue" && selection.IsValid && ModelState.IsValid && !needsRequired)
                        return View("Start", CreateRetestStartModel(project, user, state, token));
                    return View("Retest", model);
                }
            });
    }
}
