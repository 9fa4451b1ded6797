/*
 * Builds the performed-tests tree as a flat list of row models, with each row pointing to its
 * parent row through ParentId. The constructor settles which result filter and tree filter apply.
 * CreateTreeItems then walks containers and plans depth-first: AddContainer, AddPlan, then AddRun
 * and the template, then AddUnit, AddCase and variants. Each row is appended through Add before
 * its children, so a parent always comes before its descendants. After the walk, passes over the
 * whole list set the sibling move rights, the bug-tracker import and information rights, and the
 * HTML template reports. The web report provider is created on first use and then shared by every
 * row.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Packages;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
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
	/// <summary>
	/// When true, AddPlan returns right after the plan row, so no template, environment, run, unit,
	/// case or variant rows are built.
	/// </summary>
	private readonly bool _lazy;
	private readonly ResultStatusFilter _resultFilter;
	private readonly TreeFilterInformation _treeFilter;
	private readonly ResultStatusTreeMatcher _matcher;
	private readonly PlannedTestUnitTreeController _unitController;
	private readonly PlannedTestCaseTreeController _caseController;
	/// <summary>
	/// Created by the first SetRuntimeReports call that finds a category, and then reused for every
	/// later row of this helper.
	/// </summary>
	private WebReportProviderCentral? _webReports;

	/// <summary>
	/// lazy builds only the folder and plan levels. Without a tree filter the user's stored one is
	/// used (none: every run); without a result filter every result shows.
	/// </summary>
	public PerformedTestsTreeViewModelHelper(Project project, User user, bool lazy, ResultStatusFilter? resultFilter, TreeFilterInformation? treeFilter)
	{
		_project = project;
		_user = user;
		_lazy = lazy;
		// With no filter given, a new ResultStatusFilter is used; CanShow, AddUnit and AddCase
		// each check its IsActive before consulting the matcher.
		_resultFilter = resultFilter ?? new ResultStatusFilter();
		// Fallback order: the given filter, then the filter whose ObjectID is stored in the user's
		// project settings, then the manager's NoFilter.
		_treeFilter = treeFilter
			?? project.FilterManager.GetFilterByObjectID(user.ProjectSettings.TreeFilterInformationObjectID)
			?? project.FilterManager.NoFilter;
		// Built from the resolved result filter, so the matcher and the IsActive checks always
		// refer to the same filter.
		_matcher = new ResultStatusTreeMatcher(project, user, _resultFilter);
		_unitController = new PlannedTestUnitTreeController(project, user);
		_caseController = new PlannedTestCaseTreeController(project, user);
	}

	public static string GetAreaTitle(Project project) => ProjectTerminology.Create(project).PlanningAndExecution;

	public static bool CanUseTreeFilters(Project project, User user) => ResultStatusFilterPermissions.CanUse(project, user);

	/// <summary>
	/// NoFilter comes first, followed by every tree filter in the manager's order; IsCurrent
	/// compares ObjectIDs ignoring case, and a filter without a name shows the manual no-filter
	/// text.
	/// </summary>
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
		// With containers on, the top level holds the root containers (which recurse into their
		// child containers and plans) and then the root plans; otherwise every plan, flattened,
		// becomes a top-level row with no parent.
		if (_project.Settings.TestContainersEnabled)
		{
			// OrderBy(x => x) sorts by the items' own default comparison, as do the other identity
			// sorts in this helper.
			foreach (TestContainer container in _project.TestContainerManager.GetRootTestContainers().OrderBy(x => x))
				AddContainer(result, container, null);
			foreach (TestPlan plan in _project.TestPlanManager.GetAllRootTestPlans().OrderBy(x => x))
				AddPlan(result, plan, null);
		}
		else
		{
			foreach (TestPlan plan in _project.TestPlanManager.GetAllTestPlansDeepFlat())
				AddPlan(result, plan, null);
		}
		// Planned units and cases that may be dragged move up and down among their siblings of the same kind.
		foreach (var siblings in result.Where(x => x.CanDrag && x.ItemKind is PerformedTestsTreeItemViewModel.PlannedUnitKind or PerformedTestsTreeItemViewModel.PlannedCaseKind).GroupBy(x => (x.ParentId, x.ItemKind)).Select(g => result.Where(x => x.ParentId == g.Key.ParentId && x.ItemKind == g.Key.ItemKind).ToList()))
			for (int i = 0; i < siblings.Count; i++)
			{
				// Each group holds every sibling of the same parent and kind, draggable or not, in
				// list order, which is the order AddUnit and AddCase added them. For three
				// siblings, index 0 can only move down, index 2 only up, and index 1 both,
				// provided the row can drag.
				siblings[i].CanMoveUp = siblings[i].CanDrag && i > 0;
				siblings[i].CanMoveDown = siblings[i].CanDrag && i < siblings.Count - 1;
			}
		// Folders, plans, environments and runs import the tracker's comments where the user may (the item's own right is the action's).
		bool canImportComments = Controllers.TestRunsController.CanImportBugTrackerComments(_user, _project.Context.Host.BugTrackerModule);
		foreach (var row in result.Where(x => x.ItemKind is PerformedTestsTreeItemViewModel.ContainerKind or PerformedTestsTreeItemViewModel.PlanKind
			or PerformedTestsTreeItemViewModel.EnvironmentKind or PerformedTestsTreeItemViewModel.RunKind))
			row.CanImportBugTrackerComments = row.CanShowLastBugTrackerCommentImportResult = canImportComments;
		// Information opens in the item dialogs, which show it with the personal setting "Show information tab pages".
		foreach (var row in result.Where(x => x.ItemKind is PerformedTestsTreeItemViewModel.ContainerKind or PerformedTestsTreeItemViewModel.PlanKind
			or PerformedTestsTreeItemViewModel.PlannedUnitKind or PerformedTestsTreeItemViewModel.PlannedCaseKind or PerformedTestsTreeItemViewModel.PlannedVariantKind))
			row.CanOpenInformation = _user.ProjectSettings.ShowInformationTabPages;
		// Each row offers the HTML template reports of its kind (report-*.html in the project's Resources/<report kind>).
		var reports = ReportKinds.ToDictionary(x => x.Key, x => HtmlTemplateReportFileProvider.GetFiles(_project, x.Value, x.Value)
			.Select(r => new PerformedTestsHtmlTemplateReportViewModel { TemplateFileName = r.TemplateFileName, Title = r.Title }).ToArray());
		// The dictionary holds one array per kind, so all rows of a kind share that array
		// instance; ReportKinds covers all eight kinds this helper adds.
		foreach (var row in result.Where(x => reports.ContainsKey(x.ItemKind)))
			row.HtmlTemplateReports = reports[row.ItemKind];
		return result;
	}

	/// <summary>
	/// The report designer's reports of the row's category (ViewRuntimeReport opens them) that the user may run on the item,
	/// and the web reports of that category (ConfigureWebReport configures them).
	/// </summary>
	private void SetRuntimeReports(PerformedTestsTreeItemViewModel model, IPermittableObject item)
	{
		// A kind without a category keeps its default report lists; every kind this helper adds
		// has one.
		if (!RuntimeReportCategories.TryGetValue(model.ItemKind, out var category))
			return;
		// The runnable list depends on the user and the specific item, so it is fetched separately
		// for each row.
		model.RuntimeReports = ProjectReportDesignerStorage.GetRunnableObjectItems(_project, _user, category, item)
			.Select(x => new PerformedTestsRuntimeReportViewModel { Token = x.Token, Title = x.DisplayName, IsProjectReport = x.IsProjectReport })
			.ToArray();
		// The web list depends only on the category, yet it is still queried for each row; only
		// the provider itself is reused.
		model.WebReports = (_webReports ??= WebReportProviderCentral.Create(_project)).GetAvailable(category)
			.Select(x => new PerformedTestsRuntimeReportViewModel { Token = x.Descriptor.Key, Title = x.Descriptor.Title })
			.ToArray();
	}

	/// <summary>
	/// Maps row kinds to the report designer category names that both the designer storage and the
	/// web report provider receive.
	/// </summary>
	public static readonly Dictionary<string, string> RuntimeReportCategories = new()
	{
		[PerformedTestsTreeItemViewModel.ContainerKind] = "TestContainer",
		[PerformedTestsTreeItemViewModel.PlanKind] = "TestPlan",
		[PerformedTestsTreeItemViewModel.TemplateKind] = "TestTemplate",
		[PerformedTestsTreeItemViewModel.EnvironmentKind] = "TestEnvironment",
		[PerformedTestsTreeItemViewModel.RunKind] = "TestRun",
		[PerformedTestsTreeItemViewModel.PlannedUnitKind] = "PlannedTestUnit",
		[PerformedTestsTreeItemViewModel.PlannedCaseKind] = "PlannedTestCase",
		[PerformedTestsTreeItemViewModel.PlannedVariantKind] = "PlannedTestCaseVariant",
	};

	/// <summary>
	/// Maps row kinds to the HTML template report kind; CreateTreeItems passes that kind as both
	/// arguments of GetFiles.
	/// </summary>
	private static readonly Dictionary<string, string> ReportKinds = new()
	{
		[PerformedTestsTreeItemViewModel.ContainerKind] = PerformedTestsHtmlTemplateReportKinds.TestContainer,
		[PerformedTestsTreeItemViewModel.PlanKind] = PerformedTestsHtmlTemplateReportKinds.TestPlan,
		[PerformedTestsTreeItemViewModel.TemplateKind] = PerformedTestsHtmlTemplateReportKinds.TestTemplate,
		[PerformedTestsTreeItemViewModel.EnvironmentKind] = PerformedTestsHtmlTemplateReportKinds.TestEnvironment,
		[PerformedTestsTreeItemViewModel.RunKind] = PerformedTestsHtmlTemplateReportKinds.TestRun,
		[PerformedTestsTreeItemViewModel.PlannedUnitKind] = PerformedTestsHtmlTemplateReportKinds.PlannedTestUnit,
		[PerformedTestsTreeItemViewModel.PlannedCaseKind] = PerformedTestsHtmlTemplateReportKinds.PlannedTestCase,
		[PerformedTestsTreeItemViewModel.PlannedVariantKind] = PerformedTestsHtmlTemplateReportKinds.PlannedTestCaseVariant,
	};

	/// <summary>
	/// Static and shared by all helper instances; it answers the archive, create and reorder rights
	/// for containers and plans.
	/// </summary>
	private static readonly TestPlanningStructureService Structure = new();

	/// <summary>
	/// A kind "X" and id 12 give "X:12"; because of the kind prefix, a plan row and its template
	/// row share ID 12 yet still get different Ids.
	/// </summary>
	private static string Id(string kind, int id) => $"{kind}:{id}";

	/// <summary>
	/// Appends the row before any children are added, which keeps parents ahead of their
	/// descendants. A null title becomes empty, and a template row, whose item is the plan, takes
	/// the template caption as its type.
	/// </summary>
	private PerformedTestsTreeItemViewModel Add(List<PerformedTestsTreeItemViewModel> result, string kind, DBObjectBase item, string? parentId, string title)
	{
		var model = new PerformedTestsTreeItemViewModel
		{
			Id = Id(kind, item.ID),
			ItemKind = kind,
			ItemTableName = item.TableName,
			ItemId = item.ID,
			ParentId = parentId,
			Title = title ?? string.Empty,
			TypeCaption = kind == PerformedTestsTreeItemViewModel.TemplateKind ? WebUiRes.UiTemplate_76D71DFF : item.UserReadableObjectType
		};
		result.Add(model);
		// Only items that can carry permissions get runtime and web report lists.
		if (item is IPermittableObject permittable)
			SetRuntimeReports(model, permittable);
		return model;
	}

	private void AddContainer(List<PerformedTestsTreeItemViewModel> result, TestContainer container, string? parentId)
	{
		// A container the user may not view is skipped with its whole subtree, including child
		// containers and plans that would be viewable on their own.
		if (!new TestContainerTreeController(_project, _user).CanViewTestContainer(container))
			return;
		var model = Add(result, PerformedTestsTreeItemViewModel.ContainerKind, container, parentId, container.TitleIntelligent);
		var containerActions = new TestContainerUserActionsController(_project, _user);
		model.CanOpenDashboard = model.CanOpenAttachments = true;
		model.CanEdit = containerActions.CanEditTestContainer(container);
		model.CanCopyPackage = container.IsPackage && containerActions.CanCopyPackage(container);
		model.CanCopy = containerActions.CanCopyTestContainer(container);
		model.CanCut = containerActions.CanCutTestContainer(container);
		model.CanPaste = containerActions.CanPasteToTestContainer(container);
		model.CanArchive = Structure.CanArchive(_project, _user, container);
		model.CanCreateChildTestContainer = Structure.CanCreateContainer(_project, _user, container);
		model.CanCreateChildTestPlan = Structure.CanCreatePlan(_project, _user, container);
		model.CanDrag = Structure.CanReorder(_project, _user, container);
		model.CanDuplicate = containerActions.CanCopyAsNewTestContainer(container);
		model.CanSortChildren = containerActions.CanSortChildren(container) && PackagesViewModelHelper.HasSortableChildren(container);
		model.CanExportProgress = model.CanExportReportData = true;
		// A negative position offers neither move. With three siblings, position 0 gives up false
		// and down true (0 < 2), and position 2 gives up true and down false.
		int position = TestPlanningStructureService.GetPosition(_project, container);
		model.CanMoveUp = model.CanDrag && position > 0;
		// Siblings are counted among the children of the container's parent, the same set
		// GetPosition indexes.
		model.CanMoveDown = model.CanDrag && position >= 0 && position < TestPlanningStructureService.ContainerSiblings(_project, container.Parent).Count - 1;
		var id = model.Id;
		foreach (TestContainer child in container.ChildTestContainers.OrderBy(x => x))
			AddContainer(result, child, id);
		foreach (TestPlan plan in container.ChildTestPlans.OrderBy(x => x))
			AddPlan(result, plan, id);
	}

	private void AddPlan(List<PerformedTestsTreeItemViewModel> result, TestPlan plan, string? parentId)
	{
		// As with containers, a hidden plan hides its template, environments and runs.
		if (!new TestPlanTreeController(_project, _user).CanViewTestPlan(plan))
			return;
		var planModel = Add(result, PerformedTestsTreeItemViewModel.PlanKind, plan, parentId, plan.TitleIntelligent);
		planModel.TestPlanHash = plan.Hash;
		var planActions = new TestPlanUserActionsController(_project, _user);
		planModel.CanOpenDashboard = planModel.CanOpenAttachments = true;
		planModel.CanEdit = planActions.CanEditTestPlan(plan);
		planModel.CanStartNewTestRun = planActions.CanStartNewTestRunOnTestPlan(plan);
		planModel.CanSynchronizeTestCases = planActions.CanAddTestUnitsAndTestCasesToTestPlan(plan);
		planModel.CanCopy = planActions.CanCopyTestPlan(plan);
		planModel.CanCut = planActions.CanCutTestPlan(plan);
		planModel.CanArchive = Structure.CanArchive(_project, _user, plan);
		planModel.CanDrag = Structure.CanReorder(_project, _user, plan);
		planModel.CanDuplicate = planActions.CanCopyAsNewTestPlan(plan);
		// Recalculating needs a writable plan, as the desktop's plan editor offers it.
		planModel.CanRecalculateValues = planActions.CanEditTestPlan(plan);
		planModel.CanExportProgress = planModel.CanExportReportData = true;
		int position = TestPlanningStructureService.GetPosition(_project, plan);
		planModel.CanMoveUp = planModel.CanDrag && position > 0;
		planModel.CanMoveDown = planModel.CanDrag && position >= 0 && position < TestPlanningStructureService.PlanSiblings(_project, plan.TestContainer).Count - 1;
		var id = planModel.Id;
		// The lazy tree stops here, so it holds only container and plan rows.
		if (_lazy)
			return;

		// The template row reuses the plan object. Its rights to add library items and to paste
		// follow the plan's right to synchronize test cases.
		var template = Add(result, PerformedTestsTreeItemViewModel.TemplateKind, plan, id, WebUiRes.UiTemplate_76D71DFF);
		template.CanOpenDashboard = true;
		template.CanAddLibraryItems = template.CanPaste = planModel.CanSynchronizeTestCases;
		foreach (PlannedTestUnit unit in plan.TemplateRootPlannedTestUnits.OrderBy(x => x))
			AddUnit(result, unit, template.Id, null);

		// Computed once per plan, through the tree filter and then CanShow, and shared by the
		// environment loop and the loop for runs without an environment.
		var runs = _treeFilter.GetFilteredTestRuns(plan).Where(CanShow).ToList();
		foreach (var environment in plan.TestEnvironments)
		{
			var environmentModel = Add(result, PerformedTestsTreeItemViewModel.EnvironmentKind, environment, id, environment.TitleIntelligent);
			environmentModel.CanOpenDashboard = environmentModel.CanExportReportData = true;
			var environmentId = environmentModel.Id;
			// The null-conditional means a run without an environment matches no environment and
			// falls through to the loop below.
			foreach (TestRun run in runs.Where(run => run.TestEnvironment?.ID == environment.ID))
				AddRun(result, run, environmentId);
		}
		// Runs without one of the plan's environments hang below the plan itself.
		foreach (TestRun run in runs.Where(run => DBObjectBase.IsNullOrEmpty(run.TestEnvironment) || !plan.TestEnvironments.Any(environment => environment.ID == run.TestEnvironment.ID)))
			AddRun(result, run, id);
	}

	/// <summary>
	/// With an active result filter the matcher alone decides; otherwise administrators see every
	/// run the tree filter lets through, and other users only those they may view.
	/// </summary>
	private bool CanShow(TestRun run) =>
		_resultFilter.IsActive
			? _matcher.Matches(run)
			: UserManager.UserHasRole(_user, UserRole.Administrator) || new TestRunTreeController(_project, _user).CanViewTestRun(run);

	private void AddRun(List<PerformedTestsTreeItemViewModel> result, TestRun run, string parentId)
	{
		var model = Add(result, PerformedTestsTreeItemViewModel.RunKind, run, parentId, run.TitleIntelligent);
		model.TestRunId = run.ID;
		var runActions = new TestRunUserActionsController(_project, _user);
		// These five actions are offered on every run row that is shown.
		model.CanOpenDashboard = model.CanOpenTestRunDetails = model.CanExportTestUnitProgress = model.CanOpenAttachments = model.CanExportReportData = true;
		model.CanContinueTestRun = runActions.CanContinueTestRun(run);
		// Finishing needs both the user's right and every result item to be filled for closing.
		model.CanFinishTestRun = runActions.CanFinishTestRun(run) && run.AreAllPlannedTestCaseResultItemsFilledForClosing();
		model.CanReopenTestRun = runActions.CanReopenTestRun(run);
		model.CanCloneTestRun = runActions.CanCloneTestRun(run);
		model.CanEditTestRun = runActions.CanEditTestRun(run);
		model.CanDeleteTestRun = runActions.CanDeleteTestRun(run);
		model.StatusCaption = PerformedTestsDashboardViewModelHelper.GetStateCaption(run.State);
		// Counts the variants of every planned case in the run, including those the result filter
		// hides from the tree.
		model.ProgressCaption = ProgressCaption(run.GetAllPlannedTestCases().SelectMany(plannedCase => plannedCase.Variants));
		model.DetailCaption = PerformedTestsDashboardViewModelHelper.FormatDateOrEmpty(run.DateStarted) + " – " + PerformedTestsDashboardViewModelHelper.FormatDateOrEmpty(run.DateFinished);
		foreach (PlannedTestUnit unit in run.GetRootPlannedTestUnits().OrderBy(x => x))
			AddUnit(result, unit, model.Id, run);
	}

	/// <summary>
	/// Template content (no run) shows by view rights alone; run content also by the result filter.
	/// </summary>
	private void AddUnit(List<PerformedTestsTreeItemViewModel> result, PlannedTestUnit unit, string parentId, TestRun? run)
	{
		// Since && binds tighter than ?:, this reads as (run != null && IsActive) ? matcher : view
		// right. A unit that fails hides all its child units and cases.
		if (run != null && _resultFilter.IsActive ? !_matcher.Matches(unit) : !_unitController.CanViewPlannedTestUnit(unit))
			return;
		var model = Add(result, PerformedTestsTreeItemViewModel.PlannedUnitKind, unit, parentId, unit.TitleIntelligent);
		// Null for template units, which belong to no run.
		model.TestRunId = run?.ID;
		var unitActions = new PlannedTestUnitUserActionsController(_project, _user);
		model.CanOpenDashboard = model.CanOpenAttachments = true;
		model.CanEdit = unitActions.CanEditPlannedTestUnit(unit);
		// Adding library items, deleting and duplicating are offered only on template units.
		model.CanAddLibraryItems = run == null && unitActions.CanAddTestUnitsAndTestCasesToTestPlan(unit);
		model.CanDelete = run == null && unitActions.CanDeletePlannedTestUnit(unit);
		model.CanCopy = unitActions.CanCopyPlannedTestUnit(unit);
		model.CanDuplicate = run == null && model.CanCopy;
		model.CanCut = unitActions.CanCutPlannedTestUnit(unit);
		model.CanPaste = unitActions.CanPastePlannedTestUnit(unit);
		model.CanDrag = unitActions.CanDragPlannedTestUnit(unit);
		foreach (PlannedTestUnit child in unit.GetChildPlannedTestUnits(false).OrderBy(x => x))
			AddUnit(result, child, model.Id, run);
		foreach (PlannedTestCase plannedCase in unit.GetChildPlannedTestCases(false).OrderBy(x => x))
			AddCase(result, plannedCase, model.Id, run);
	}

	private void AddCase(List<PerformedTestsTreeItemViewModel> result, PlannedTestCase plannedCase, string parentId, TestRun? run)
	{
		// Held in a local because it decides both whether the case shows and whether each of its
		// variants shows.
		bool filtered = run != null && _resultFilter.IsActive;
		if (filtered ? !_matcher.Matches(plannedCase) : !_caseController.CanViewPlannedTestCase(plannedCase))
			return;
		var model = Add(result, PerformedTestsTreeItemViewModel.PlannedCaseKind, plannedCase, parentId, plannedCase.TitleIntelligent);
		model.TestRunId = run?.ID;
		model.PlannedTestCaseId = plannedCase.ID;
		var caseActions = new PlannedTestCaseUserActionsController(_project, _user);
		// Delete only in the template; continuing a run only inside one.
		model.CanDelete = run == null && caseActions.CanDeletePlannedTestCase(plannedCase);
		model.CanContinueTestRun = run != null && caseActions.CanContinueTestRun(plannedCase);
		model.CanCopy = caseActions.CanCopyPlannedTestCase(plannedCase);
		model.CanDuplicate = run == null && model.CanCopy;
		model.CanCut = caseActions.CanCutPlannedTestCase(plannedCase);
		model.CanDrag = caseActions.CanDragPlannedTestCase(plannedCase);
		model.CanEdit = caseActions.CanEditPlannedTestCase(plannedCase);
		model.CanShowLinkedItems = caseActions.CanShowLinkedItems(plannedCase);
		model.CanOpenAttachments = true;
		var variants = plannedCase.Variants;
		// Progress appears only on run rows; template cases have no results to count.
		if (run != null)
			model.ProgressCaption = ProgressCaption(variants);
		// With fewer than two variants no variant rows are added; the case row itself carries the
		// primary variant's captions and refresh right, and a null primary variant makes both
		// helpers return without change.
		if (variants.Count < 2)
		{
			SetResultCaptions(model, run, plannedCase.PrimaryVariant);
			SetRefreshBugTrackerStatus(model, run, plannedCase.PrimaryVariant);
			return;
		}
		foreach (PlannedTestCaseVariant variant in variants)
		{
			// The variant needs its own match even when the case matched, so a matching case may
			// end up with no variant rows.
			if (filtered && !_matcher.Matches(variant))
				continue;
			var variantModel = Add(result, PerformedTestsTreeItemViewModel.PlannedVariantKind, variant, model.Id, variant.Title);
			variantModel.TestRunId = run?.ID;
			variantModel.PlannedTestCaseId = plannedCase.ID;
			variantModel.PlannedTestCaseVariantId = variant.ID;
			SetResultCaptions(variantModel, run, variant);
			SetRefreshBugTrackerStatus(variantModel, run, variant);
		}
	}

	/// <summary>
	/// The tested variants of all, e.g. "3/4".
	/// </summary>
	private static string ProgressCaption(IEnumerable<PlannedTestCaseVariant> variants)
	{
		// Materialized once because the list is counted twice.
		var all = variants.ToList();
		// Four variants, three with a ResultItem whose TestResult is set, give "3/4". A variant
		// without a ResultItem counts as untested, and no variants give "0/0".
		return $"{all.Count(variant => variant.ResultItem?.TestResult != null)}/{all.Count}";
	}

	/// <summary>
	/// A planned case or variant in a run shows its result, and when and by whom it was tested.
	/// </summary>
	private static void SetResultCaptions(PerformedTestsTreeItemViewModel model, TestRun? run, PlannedTestCaseVariant? variant)
	{
		// Template rows and rows without a variant keep their captions unset.
		if (run == null || variant == null)
			return;
		var result = variant.ResultItem;
		// A missing result item or a missing TestResult both show the not-tested caption.
		model.StatusCaption = result?.TestResult?.TitleIntelligent ?? WebUiRes.UiNotTested_E1C88E8E;
		// Only a non-empty result gets a detail. It shows the finished date, or the started date
		// when DateFinished is MinValue, followed by ", " and the tester's name when a tester is
		// set.
		if (result is { IsEmptyResult: false })
			model.DetailCaption = PerformedTestsDashboardViewModelHelper.FormatDateOrEmpty(result.DateFinished == DateTime.MinValue ? result.DateStarted : result.DateFinished)
				+ (result.TestingUser is { } tester ? ", " + tester.NameIntelli : "");
	}

	/// <summary>
	/// A result in a run refreshes its issues' bug-tracker status where TestRun's RefreshBugTrackerStatus lets the user:
	/// the tracker's right and the variant's continue right.
	/// </summary>
	private void SetRefreshBugTrackerStatus(PerformedTestsTreeItemViewModel model, TestRun? run, PlannedTestCaseVariant? variant)
	{
		// Any failing condition leaves the row's flags unchanged. The tracker right is checked
		// before the variant's controller is built.
		if (run == null || variant == null || variant.ResultItem == null
			|| !Controllers.TestRunsController.CanRefreshBugTrackerStatus(_user, _project.Context.Host.BugTrackerModule)
			|| !new PlannedTestCaseVariantUserActionsController(_project, _user, variant).CanContinueTestRun())
			return;
		// Also set on a case row without variant rows, so the action knows which variant to
		// refresh.
		model.PlannedTestCaseVariantId = variant.ID;
		model.CanRefreshBugTrackerStatus = true;
	}
}
