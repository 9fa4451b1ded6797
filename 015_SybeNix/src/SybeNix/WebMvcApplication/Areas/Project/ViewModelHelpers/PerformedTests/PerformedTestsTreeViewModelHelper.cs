using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

/// <summary>
/// The performed-tests tree as the user may see it: folders, plans and each plan's template,
/// environments and runs (through the tree filter), down to planned units, cases and, where a case
/// has more than one, variants. An active result filter keeps only the run content with a matching
/// result. Item IDs are "kind:id".
/// </summary>
public sealed class PerformedTestsTreeViewModelHelper
{
	private readonly Project _project;
	private readonly User _user;
	private readonly bool _lazy;
	private readonly ResultStatusFilter _resultFilter;
	private readonly TreeFilterInformation _treeFilter;
	private readonly ResultStatusTreeMatcher _matcher;
	private readonly PlannedTestUnitTreeController _unitController;
	private readonly PlannedTestCaseTreeController _caseController;

	/// <summary>
	/// lazy builds only the folder and plan levels. Without a tree filter the user's stored one is
	/// used (none: every run); without a result filter every result shows.
	/// </summary>
	public PerformedTestsTreeViewModelHelper(Project project, User user, bool lazy, ResultStatusFilter? resultFilter, TreeFilterInformation? treeFilter)
	{
		_project = project;
		_user = user;
		_lazy = lazy;
		_resultFilter = resultFilter ?? new ResultStatusFilter();
		_treeFilter = treeFilter
			?? project.FilterManager.GetFilterByObjectID(user.ProjectSettings.TreeFilterInformationObjectID)
			?? project.FilterManager.NoFilter;
		_matcher = new ResultStatusTreeMatcher(project, user, _resultFilter);
		_unitController = new PlannedTestUnitTreeController(project, user);
		_caseController = new PlannedTestCaseTreeController(project, user);
	}

	public static string GetAreaTitle(Project project) => ProjectTerminology.Create(project).PlanningAndExecution;

	public static bool CanUseTreeFilters(Project project, User user) => ResultStatusFilterPermissions.CanUse(project, user);

	public List<PerformedTestsTreeFilterViewModel> CreateTreeFilterItems() =>
		new[] { _project.FilterManager.NoFilter }
			.Concat(_project.FilterManager.AllTreeFilter)
			.Select(filter => new PerformedTestsTreeFilterViewModel
			{
				ObjectId = filter.ObjectID,
				Text = filter.FilterName ?? WebUiRes.UiNoTreeFilter_Manual,
				IsCurrent = string.Equals(filter.ObjectID, _treeFilter.ObjectID, StringComparison.OrdinalIgnoreCase)
			})
			.ToList();

	public List<PerformedTestsTreeItemViewModel> CreateTreeItems()
	{
		var result = new List<PerformedTestsTreeItemViewModel>();
		if (_project.Settings.TestContainersEnabled)
		{
			foreach (TestContainer container in _project.TestContainerManager.GetRootTestContainers())
				AddContainer(result, container, null);
			foreach (TestPlan plan in _project.TestPlanManager.GetAllRootTestPlans())
				AddPlan(result, plan, null);
		}
		else
		{
			foreach (TestPlan plan in _project.TestPlanManager.GetAllTestPlansDeepFlat())
				AddPlan(result, plan, null);
		}
		return result;
	}

	private static string Id(string kind, int id) => $"{kind}:{id}";

	private static PerformedTestsTreeItemViewModel Add(List<PerformedTestsTreeItemViewModel> result, string kind, DBObjectBase item, string? parentId, string title)
	{
		var model = new PerformedTestsTreeItemViewModel
		{
			Id = Id(kind, item.ID),
			ItemKind = kind,
			ItemTableName = item.TableName,
			ItemId = item.ID,
			ParentId = parentId,
			Title = title ?? string.Empty
		};
		result.Add(model);
		return model;
	}

	private void AddContainer(List<PerformedTestsTreeItemViewModel> result, TestContainer container, string? parentId)
	{
		if (!new TestContainerTreeController(_project, _user).CanViewTestContainer(container))
			return;
		var model = Add(result, PerformedTestsTreeItemViewModel.ContainerKind, container, parentId, container.TitleIntelligent);
		model.CanOpenDashboard = model.CanOpenAttachments = true;
		var containerActions = new TestContainerUserActionsController(_project, _user);
		model.CanEdit = containerActions.CanEditTestContainer(container);
		model.CanCopyPackage = container.IsPackage && containerActions.CanCopyPackage(container);
		var id = model.Id;
		foreach (TestContainer child in container.ChildTestContainers)
			AddContainer(result, child, id);
		foreach (TestPlan plan in container.ChildTestPlans)
			AddPlan(result, plan, id);
	}

	private void AddPlan(List<PerformedTestsTreeItemViewModel> result, TestPlan plan, string? parentId)
	{
		if (!new TestPlanTreeController(_project, _user).CanViewTestPlan(plan))
			return;
		var planModel = Add(result, PerformedTestsTreeItemViewModel.PlanKind, plan, parentId, plan.TitleIntelligent);
		planModel.TestPlanHash = plan.Hash;
		var planActions = new TestPlanUserActionsController(_project, _user);
		planModel.CanOpenDashboard = planModel.CanOpenAttachments = true;
		planModel.CanEdit = planActions.CanEditTestPlan(plan);
		planModel.CanStartNewTestRun = planActions.CanStartNewTestRunOnTestPlan(plan);
		planModel.CanSynchronizeTestCases = planActions.CanAddTestUnitsAndTestCasesToTestPlan(plan);
		var id = planModel.Id;
		if (_lazy)
			return;

		var template = Add(result, PerformedTestsTreeItemViewModel.TemplateKind, plan, id, WebUiRes.UiTemplate_76D71DFF);
		template.CanOpenDashboard = true;
		template.CanAddLibraryItems = planModel.CanSynchronizeTestCases;
		foreach (PlannedTestUnit unit in plan.TemplateRootPlannedTestUnits)
			AddUnit(result, unit, template.Id, null);

		var runs = _treeFilter.GetFilteredTestRuns(plan).Where(CanShow).ToList();
		foreach (var environment in plan.TestEnvironments)
		{
			var environmentModel = Add(result, PerformedTestsTreeItemViewModel.EnvironmentKind, environment, id, environment.TitleIntelligent);
			environmentModel.CanOpenDashboard = true;
			var environmentId = environmentModel.Id;
			foreach (TestRun run in runs.Where(run => run.TestEnvironment?.ID == environment.ID))
				AddRun(result, run, environmentId);
		}
		// Runs without one of the plan's environments hang below the plan itself.
		foreach (TestRun run in runs.Where(run => DBObjectBase.IsNullOrEmpty(run.TestEnvironment) || !plan.TestEnvironments.Any(environment => environment.ID == run.TestEnvironment.ID)))
			AddRun(result, run, id);
	}

	private bool CanShow(TestRun run) =>
		_resultFilter.IsActive
			? _matcher.Matches(run)
			: UserManager.UserHasRole(_user, UserRole.Administrator) || new TestRunTreeController(_project, _user).CanViewTestRun(run);

	private void AddRun(List<PerformedTestsTreeItemViewModel> result, TestRun run, string parentId)
	{
		var model = Add(result, PerformedTestsTreeItemViewModel.RunKind, run, parentId, run.TitleIntelligent);
		model.TestRunId = run.ID;
		var runActions = new TestRunUserActionsController(_project, _user);
		model.CanOpenDashboard = model.CanOpenTestRunDetails = model.CanExportTestUnitProgress = model.CanOpenAttachments = true;
		model.CanContinueTestRun = runActions.CanContinueTestRun(run);
		foreach (PlannedTestUnit unit in run.GetRootPlannedTestUnits())
			AddUnit(result, unit, model.Id, run);
	}

	/// <summary>
	/// Template content (no run) shows by view rights alone; run content also by the result filter.
	/// </summary>
	private void AddUnit(List<PerformedTestsTreeItemViewModel> result, PlannedTestUnit unit, string parentId, TestRun? run)
	{
		if (run != null && _resultFilter.IsActive ? !_matcher.Matches(unit) : !_unitController.CanViewPlannedTestUnit(unit))
			return;
		var model = Add(result, PerformedTestsTreeItemViewModel.PlannedUnitKind, unit, parentId, unit.TitleIntelligent);
		model.TestRunId = run?.ID;
		var unitActions = new PlannedTestUnitUserActionsController(_project, _user);
		model.CanOpenDashboard = model.CanOpenAttachments = true;
		model.CanEdit = unitActions.CanEditPlannedTestUnit(unit);
		model.CanAddLibraryItems = run == null && unitActions.CanAddTestUnitsAndTestCasesToTestPlan(unit);
		model.CanDelete = run == null && unitActions.CanDeletePlannedTestUnit(unit);
		foreach (PlannedTestUnit child in unit.GetChildPlannedTestUnits(false))
			AddUnit(result, child, model.Id, run);
		foreach (PlannedTestCase plannedCase in unit.GetChildPlannedTestCases(false))
			AddCase(result, plannedCase, model.Id, run);
	}

	private void AddCase(List<PerformedTestsTreeItemViewModel> result, PlannedTestCase plannedCase, string parentId, TestRun? run)
	{
		bool filtered = run != null && _resultFilter.IsActive;
		if (filtered ? !_matcher.Matches(plannedCase) : !_caseController.CanViewPlannedTestCase(plannedCase))
			return;
		var model = Add(result, PerformedTestsTreeItemViewModel.PlannedCaseKind, plannedCase, parentId, plannedCase.TitleIntelligent);
		model.TestRunId = run?.ID;
		model.PlannedTestCaseId = plannedCase.ID;
		model.CanDelete = run == null && new PlannedTestCaseUserActionsController(_project, _user).CanDeletePlannedTestCase(plannedCase);
		model.CanContinueTestRun = run != null && new PlannedTestCaseUserActionsController(_project, _user).CanContinueTestRun(plannedCase);
		model.CanEdit = new PlannedTestCaseUserActionsController(_project, _user).CanEditPlannedTestCase(plannedCase);
		model.CanShowLinkedItems = new PlannedTestCaseUserActionsController(_project, _user).CanShowLinkedItems(plannedCase);
		model.CanOpenAttachments = true;
		var variants = plannedCase.Variants;
		if (variants.Count < 2)
			return;
		foreach (PlannedTestCaseVariant variant in variants)
		{
			if (filtered && !_matcher.Matches(variant))
				continue;
			var variantModel = Add(result, PerformedTestsTreeItemViewModel.PlannedVariantKind, variant, model.Id, variant.Title);
			variantModel.TestRunId = run?.ID;
			variantModel.PlannedTestCaseId = plannedCase.ID;
			variantModel.PlannedTestCaseVariantId = variant.ID;
		}
	}
}
