/*
 * Serves the retest pages of the test-run controller. The GET action shows the retest form for a
 * plan, and the POST action analyzes retest candidates for a chosen environment. The analysis is
 * cached in memory for 30 minutes under a random token. GetRetestState recovers that cached state
 * only for the same project and user. BeginRetestExecution caches execution evidence for two hours
 * under a separate token. ResolveRetestExecution returns that evidence only when project, user,
 * variant and run all match the posted values. Tree-controller permission checks guard each
 * lookup.
 */
#nullable enable

using System.Data;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class TestRunController : ProjectMvcBaseController
{
	/// <summary>
	/// The plan id is overridden in order: first by the start helper for h, then by the reference
	/// run's plan. For example, planId=5, h resolving to plan 7 and a reference run in plan 9 end
	/// up showing plan 9.
	/// </summary>
	[HttpGet("retest")]
	public Task<IActionResult> Retest(int planId = 0, int? referenceRunId = null, int? h = null) =>
		DoCallExceptionWrapped<IActionResult>(async () =>
		{
			var project = this.GetCurrentProject();
			if (project is null)
				return ProjectNotFound(null);
			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
			if (user is null)
				return UserNotFound(null);

			if (h is not null)
			{
				var helper = new TestRunStartViewModelHelper(project, user);
				var model = helper.CreateStartTestRunViewModel(h);
				planId = model.TestPlanId;
			}

			if (referenceRunId is not null)
			{
				var reference = project.TestRunManager.GetTestRunByID(referenceRunId.Value);
				// A missing run and a run the user cannot view both give the same forbidden
				// result.
				if (reference is null || !new TestRunTreeController(project, user).CanViewTestRun(reference))
					return HttpForbiddenResult();

				planId = reference.TestPlanID;
			}

			// Readiness data goes to the view through ViewData, not through the view model.
			var readiness = await RetestReadinessService.ReadForPageAsync(
				HttpContext, project, user, planId, referenceRunId);
			ViewData["RetestReadyItems"] = readiness.Items;
			ViewData["RetestReadyRefreshIncomplete"] = readiness.RefreshIncomplete;
			return View("Retest", CreateRetestModel(project, user, planId, referenceRunId));
		});

	[HttpPost("retest/analyze")]
	[ValidateAntiForgeryToken]
	public IActionResult AnalyzeRetest(RetestViewModel model) =>
		DoCallExceptionWrapped<IActionResult>(() =>
		{
			var project = this.GetCurrentProject();
			if (project is null)
				return ProjectNotFound(null);
			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
			if (user is null)
				return UserNotFound(null);
			// A plan the user cannot resolve ends the request as forbidden.
			var plan = new TestRunCreationService().ResolvePlan(project, user, model.PlanId);
			if (plan is null)
				return HttpForbiddenResult();
			// The reference is searched only among this plan's runs, so an id from another plan or
			// an unviewable run is rejected. A null id means analyzing without a reference.
			var reference = ResolveRetestReference(project, user, plan, model.ReferenceRunId);
			if (model.ReferenceRunId is not null && reference is null)
				return HttpForbiddenResult();

			var context = new TestRunCreationService().CreateContext(project, user, plan.ID);
			// Only environment names offered by the creation context are accepted, compared
			// case-insensitively. Anything else gives a bad request.
			if (!context.Environments.Contains(model.Environment, StringComparer.OrdinalIgnoreCase))
				return BadRequest(RetestLocalization.Invalid);
			// If no environment entity matches the name, 0 is passed as the environment id.
			var environment = project.TestEnvironmentManager.GetTestEnvironmentByName(plan, model.Environment!);
			var analysis = RetestAnalysisService.Analyze(
				plan,
				reference,
				environmentID: environment?.ID ?? 0,
				analyzer: user);
			// Every candidate's planned test case must pass the template and visibility checks, or
			// the whole analysis is refused.
			if (!CanAccessRetestCandidates(project, user, analysis))
				return HttpForbiddenResult();

			var state = new RetestPreviewState(project.UniqueID, user.ID, analysis)
			{
				Environment = model.Environment
			};
			// The "N" format gives 32 hex digits with no dashes, which GetRetestState checks
			// before any cache lookup.
			var token = Guid.NewGuid().ToString("N");
			RetestCache.Set($"retest:{token}", state, TimeSpan.FromMinutes(30));
			// Recommended candidates start out selected, keyed by template variant id.
			state.Selected = analysis.Candidates
				.Where(candidate => candidate.Recommended)
				.Select(candidate => candidate.TemplateVariantID)
				.ToArray();
			return View("Retest", CreateRetestModel(project, user, plan.ID, reference?.ID, state, token));
		});

	/// <summary>
	/// Resolved from the request's services on each access.
	/// </summary>
	private IMemoryCache RetestCache => HttpContext.RequestServices.GetRequiredService<IMemoryCache>();

	private RetestPreviewState? GetRetestState(Project project, User user, string? token)
	{
		// Null or malformed tokens return null without touching the cache.
		if (token is null || !Guid.TryParseExact(token, "N", out _))
			return null;
		var state = RetestCache.Get<RetestPreviewState>($"retest:{token}");
		// A valid token that belongs to another project or user yields null, as if it had expired.
		return state?.BelongsTo(project.UniqueID, user.ID) == true ? state : null;
	}

	/// <summary>
	/// Searches all runs of the plan, nested ones included, for a matching id the user can view. A
	/// fresh cache is used for each call.
	/// </summary>
	private static TestRun? ResolveRetestReference(Project project, User user, TestPlan plan, int? id) =>
		id is null
			? null
			: plan.GetAllTestRunsDeepFlat(new AdHocBusinessLogicCache()).FirstOrDefault(run =>
				run.ID == id
				&& new TestRunTreeController(project, user).CanViewTestRun(run));

	private static bool CanAccessRetestCandidates(
		Project project,
		User user,
		RetestAnalysis analysis,
		IEnumerable<RetestCandidate>? selection = null)
	{
		var cases = new PlannedTestCaseTreeController(project, user);
		// Loads only the plan's template test cases, meaning those with TestRunID 0 or null, keyed
		// by ID for lookup below.
		var template = project.TestRunManager.GetPlannedTestCases(
			"SELECT * FROM [RunnableTestCases] " +
			$"WHERE [TestPlanID]={analysis.Plan.ID} AND ([TestRunID]=0 OR [TestRunID] IS NULL)"
		).ToDictionary(item => item.ID);
		// If a selection is given, only it is checked; otherwise all candidates are. Ids are
		// de-duplicated first. An empty set passes, because All is true for no elements.
		return ((selection ?? analysis.Candidates).Select(candidate => candidate.PlannedTestCaseID))
			.Distinct()
			.All(id =>
				template.TryGetValue(id, out var item)
				&& item.IsTemplateContext
				&& item.TestPlanID == analysis.Plan.ID
				&& cases.CanViewPlannedTestCase(item));
	}

	private static RetestViewModel CreateRetestModel(
		Project project,
		User user,
		int planId,
		int? referenceId,
		RetestPreviewState? state = null,
		string? token = null)
	{
		// If planId is not among the user's available plans, the model gets PlanId 0 with empty
		// environments and references.
		var plans = new TestRunCreationService().GetAvailablePlans(project, user);
		var plan = plans.FirstOrDefault(item => item.ID == planId);
		var context = plan is null
			? null
			: new TestRunCreationService().CreateContext(project, user, plan.ID);
		var titles = new Dictionary<int, string?>();
		// Requirement chapters are queried only when the cached analysis names changed
		// requirements.
		var sourceIds = state?.Analysis.Candidates.SelectMany(candidate => candidate.ChangedRequirementIDs)
			.ToHashSet() ?? [];
		var chapters = sourceIds.Count == 0
			? new Dictionary<int, ReqChapter>()
			: project.DataQuerier.ExecuteTable("SELECT * FROM [ReqChapters]").Rows.Cast<DataRow>()
				.Where(row => sourceIds.Contains(Convert.ToInt32(row["ID"])))
				.Select(row => project.RequirementsManager.LoadObjectFromRow<ReqChapter>(row))
				.ToDictionary(chapter => chapter.ID);
		foreach (var id in sourceIds)
		{
			chapters.TryGetValue(id, out var chapter);
			// Every source id keeps a key. The title is null when the chapter is missing or not
			// viewable.
			titles[id] = chapter is not null && new ReqChapterTreeController(project, user).CanViewChapter(chapter) ? chapter.TitleIntelligent : null;
		}
		return new RetestViewModel
		{
			PlanId = plan?.ID ?? 0,
			ReferenceRunId = referenceId,
			Environment = state?.Environment ?? context?.SelectedEnvironment,
			Environments = context?.Environments.Select(name => new SelectListItem(name, name)).ToList() ?? [],
			RequirementSources = titles,
			Plans = plans.Select(item => new SelectListItem(item.TitleIntelligent, item.ID.ToString())).ToList(),
			References = plan?.GetAllTestRunsDeepFlat(new AdHocBusinessLogicCache())
				.Where(run => new TestRunTreeController(project, user).CanViewTestRun(run))
				.Select(run => new SelectListItem(run.Name, run.ID.ToString())).ToList() ?? [],
			Analysis = state?.Analysis,
			Token = token,
			Selected = state?.Selected ?? [],
			ReadyTemplateVariantIds = state?.ReadyResultsByTemplate?.Keys.ToHashSet(),
			Required = state?.Required ?? [],
			AcceptOldTemplate = state?.AcceptOldTemplate ?? false,
		};
	}

	/// <summary>
	/// Reference tickets are shown even for read-only views. An execution token is issued only when
	/// the view is editable and the lock allows editing.
	/// </summary>
	private void BeginRetestExecution(Project project, User user, TestRunViewRunModel model)
	{
		var variantModel = model.Infos.PlannedTestCaseVariant;
		if (variantModel is null)
			return;
		var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(model.Infos.PlannedTestCaseVariantId ?? 0);
		if (variant is null)
			return;
		ViewData["RetestReferenceTickets"] = RetestReadinessService.ReadReferenceTickets(project, user, variant);
		if (model.Infos.IsReadOnly || variantModel.LockItem?.CanEdit != true)
			return;
		var token = Guid.NewGuid().ToString("N");
		// Evidence is captured at the start of execution and held for two hours under its own key
		// prefix.
		RetestCache.Set($"retest-execution:{token}", new WebRetestExecution(
			project.UniqueID,
			user.ID,
			RetestAnalysisService.BeginExecution(variant, user)), TimeSpan.FromHours(2));
		ViewData["RetestExecutionToken"] = token;
	}

	private RetestExecutionEvidence? ResolveRetestExecution(Project project, User user, RunJsonPostViewModel model)
	{
		// A null or malformed token fails parsing, so no cache lookup happens.
		if (!Guid.TryParseExact(model.RetestExecutionToken, "N", out _))
			return null;
		var execution = RetestCache.Get<WebRetestExecution>($"retest-execution:{model.RetestExecutionToken}");
		// Project, user, variant and run must all match. Evidence from one execution therefore
		// cannot be posted against another test case or run.
		return execution?.ProjectId == project.UniqueID
			&& execution.UserId == user.ID
			&& execution.Evidence.VariantID == model.TestCaseId
			&& execution.Evidence.TestRunID == model.TestRunId
			? execution.Evidence
			: null;
	}
}
