/*
 * Serves the tree's item actions: exports, designer reports, result signals, deleting and pasting
 * several rows, sorting, duplicating and recalculating. Each action first resolves the current
 * project and user and returns ProjectNotFound or UserNotFound when either is missing. It then
 * checks the user's rights on the item and hands the work to an exporter, report storage, clone
 * controller or recalculator. Deleting and pasting several rows reuse the single-row helpers and
 * stop at the first refusal. Duplicating takes two calls, DuplicateTargets to fill the dialog and
 * then DuplicateTo. Both go through ResolveDuplicateSource and CanDuplicateInto, so the offered
 * targets and the accepted ones follow the same rules.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using VelbeLio;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The tree's item actions that its scripts call besides the single-row ones: an item's progress and report-data
    /// exports and its designer reports, the rows' result signals, deleting and pasting several rows, sorting a folder's
    /// children, duplicating a folder or plan under another folder and recalculating a plan's values.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        /// <summary>
        /// MIME type of the .xlsx workbook that ExportProgress returns.
        /// </summary>
        private const string XlsxContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        /// <summary>
        /// The progress of a folder's or plan's runs as a workbook, as the desktop's progress export writes it.
        /// </summary>
        [HttpGet("export/progress")]
        public IActionResult ExportProgress([FromQuery] string itemKind, [FromQuery] int itemId) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // The export is a file download from a GET, so a missing view right on the plan root
            // answers HttpForbiddenResult rather than a JSON error.
            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return HttpForbiddenResult();

            // The context can be null, for example for an unknown item kind; the null-conditional
            // switch below then yields no export and the call answers NotFound.
            var context = CreateRuntimeReportContext(project, user, itemKind, itemId);
            var exporter = new ProjectProgressExcelExporter(project);
            // A folder scope always exports. A plan scope exports only when the context's category
            // is "TestPlan"; a TestPlan scope object under any other category falls to null and
            // answers NotFound.
            Action<string>? export = context?.ScopeObject switch
            {
                TestContainer container => path => exporter.ExportTestContainerProgressToFile(container, path),
                TestPlan plan when context.Category == "TestPlan" => path => exporter.ExportTestPlanProgressToFile(plan, path),
                _ => null
            };
            if (export == null) return NotFound();

            // A fresh GUID in the "N" format (32 hex digits, no hyphens) gives each request its
            // own temporary file, so concurrent exports never write to the same path.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                // The exporter only writes to a path, so the workbook goes to disk first and its
                // bytes are then read back in full.
                export(path);
                // context is not null here, because export is only set when context.ScopeObject
                // matched. A title "Plan A" becomes the download name "Plan A - progress.xlsx",
                // passed through MakeValidFileName.
                return File(System.IO.File.ReadAllBytes(path), XlsxContentType, SybeNixStringHelper.MakeValidFileName($"{context!.ContextTitle} - progress.xlsx"));
            }
            finally
            {
                // Runs even when the export throws, so no temporary workbook is left behind;
                // File.Delete does not throw when the file was never created.
                System.IO.File.Delete(path);
            }
        });

        /// <summary>
        /// The mail-merge data of the root or an item as a .zip of two CSV tables; a run's is the run details page's export.
        /// </summary>
        [HttpGet("export/report-data")]
        public IActionResult ExportReportData([FromQuery] string itemKind, [FromQuery] int itemId) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return HttpForbiddenResult();
            // A run's report data comes from the TestRun controller's own export, so the tree
            // redirects there instead of building it here.
            if (itemKind == PerformedTestsTreeItemViewModel.RunKind)
                return RedirectToAction("ExportReportData", "TestRun", new { area = "Project", id = itemId });

            // Null stands for an item kind or item that yields no export and becomes a 404.
            var data = CreateReportDataExport(project, user, itemKind, itemId);
            if (data == null) return NotFound();
            // The main table and the details table become the archive's two CSV entries; the
            // archive bytes are sent as application/zip.
            var zip = PerformedTestsReportDataExportHelper.CreateZip(data.MainTable, data.DetailsTable);
            return File(zip.Content, "application/zip", SybeNixStringHelper.MakeValidFileName($"{data.Title} - report-data.zip"));
        });

        /// <summary>
        /// Opens one of the report designer's reports on an item in the viewer; the root's reports are the reports page's.
        /// </summary>
        [HttpGet("runtime-report/viewer")]
        public IActionResult ViewRuntimeReport([FromQuery] string? report, [FromQuery] string? itemKind, [FromQuery] int itemId) => DoCallExceptionWrapped(() =>
        {
            // The root, or no kind at all, is handed to the reports page before any project
            // lookup, so that page applies its own checks.
            if (string.IsNullOrEmpty(itemKind) || itemKind == PerformedTestsTreeItemViewModel.RootKind)
                return RedirectToAction("ViewRuntimeReport", "Reports", new { area = "Project", report });
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            var context = CreateRuntimeReportContext(project, user, itemKind, itemId);
            // The requested token must be among the reports GetRunnableObjectItems lists for this
            // user, category and scope object; the match is ordinal, so it is case-sensitive.
            var item = context == null ? null : ProjectReportDesignerStorage.GetRunnableObjectItems(project, user, context.Category, context.ScopeObject)
                .FirstOrDefault(x => string.Equals(x.Token, report, StringComparison.Ordinal));
            // An unknown token, or an item that gave no context, answers NotFound; past this point
            // context is not null.
            if (item == null) return NotFound();
            return View("~/Areas/Project/Views/Reports/RuntimeViewer.cshtml", new ReportsRuntimeViewerViewModel
            {
                ProjectName = project.Name,
                Title = item.DisplayName,
                Category = context!.ContextTitle,
                IsProjectReport = item.IsProjectReport,
                Report = ProjectReportDesignerStorage.CreateRunnableObjectReport(project, user, context.Category, context.ScopeObject, item.Token, HttpContext.ReplaceTildeAbsolute("~/"))
            });
        });

        /// <summary>
        /// The cumulated result of each row of the tree the user sees: its colour and name (a template's rows have none).
        /// </summary>
        [HttpGet("tree-signals")]
        public IActionResult LoadTreeSignals() => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // Template rows are dropped. Of the rest, a row is kept when it carries a run or when
            // it is a folder, plan or environment row.
            var signals = new PerformedTestsTreeViewModelHelper(project, user, false, null, null).CreateTreeItems()
                .Where(row => row.ItemKind != PerformedTestsTreeItemViewModel.TemplateKind
                    && (row.TestRunId != null || row.ItemKind is PerformedTestsTreeItemViewModel.ContainerKind or PerformedTestsTreeItemViewModel.PlanKind or PerformedTestsTreeItemViewModel.EnvironmentKind))
                .Select(row =>
                {
                    // The row's object is loaded again by its id and table name, one load per row.
                    // An object that is not ITestResultAware, or that has no cumulated result,
                    // leaves result null.
                    var result = (project.LoadDynamicDBObject(row.ItemId, row.ItemTableName) as ITestResultAware)?.GetCumulatedTestResult(null)?.TestResult;
                    // A null result gives the "none" dot, an empty colour and the "not tested"
                    // caption.
                    return new PerformedTestsTreeSignalViewModel
                    {
                        Id = row.Id,
                        ResultSignalCssClass = result == null ? "performed-tests-tree-status-dot-none" : "performed-tests-tree-status-dot",
                        ResultSignalColor = result?.ChartColorInfo.ColorHtml ?? string.Empty,
                        ResultSignalCaption = result?.TitleIntelligent ?? WebUiRes.UiNotTested_E1C88E8E
                    };
                })
                .ToList();
            return Json(signals);
        });

        /// <summary>
        /// Deletes the selected rows one after another through DeletePerformedTestsItem, which
        /// returns null for a row it deleted. Rows deleted before a refusal are not restored here.
        /// A null request or an empty list answers success without deleting anything.
        /// </summary>
        [HttpPost("delete-many")]
        [Produces("application/json")]
        public IActionResult DeleteMany([FromBody] PerformedTestsItemsActionRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // Each row as Delete takes it; the first refusal stops and is the answer.
            foreach (var item in request?.Items ?? [])
                if (DeletePerformedTestsItem(project, user, item) is { } refused)
                    return refused;
            return Json(new { IsSuccess = true, Message = WebUiRes.UiTheSelectedItemsWereDeleted_Manual });
        });

        /// <summary>
        /// Unlike DeleteMany, a null request or an empty list is an error. The plan-root view check
        /// is made once, before any item.
        /// </summary>
        [HttpPost("paste-many")]
        [Produces("application/json")]
        public IActionResult PasteMany([FromBody] PerformedTestsPasteManyRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return JsonForbidden();
            if (request == null || request.Items.Count == 0) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);

            // Each source as Paste takes it; the first failure stops and is the answer.
            IActionResult answer = JsonSuccess(WebUiRes.UiTheSelectedItemsWerePasted_Manual);
            // Every item is pasted under the same target parent with the same operation.
            foreach (var item in request.Items)
            {
                answer = PastePerformedTestsItem(project, user, item.SourceId, item.SourceItemKind, request.TargetParentId, request.TargetParentItemKind, request.Operation);
                // Success is read by reflection from a property literally named "success" on the
                // JsonResult's value. Any other result type, or a value whose "success" is not
                // true, stops the loop and is returned as it is.
                if (answer is not JsonResult { Value: var value } || value?.GetType().GetProperty("success")?.GetValue(value) is not true)
                    return answer;
            }
            // Reached only when every item succeeded; it is the result PastePerformedTestsItem
            // gave for the last item.
            return answer;
        });

        /// <summary>
        /// Sorts a folder's direct child folders and plans by name, as the packages page sorts a package's.
        /// </summary>
        [HttpPost("sort-children")]
        [Produces("application/json")]
        public IActionResult SortChildren([FromBody] PerformedTestsSortChildrenRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // A null request also lands here, since its ParentItemKind reads as null and differs
            // from the folder kind.
            if (request?.ParentItemKind != PerformedTestsTreeItemViewModel.ContainerKind) return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);

            var container = project.TestContainerManager.GetTestContainerByID(request.ParentId);
            if (DBObjectBase.IsNullOrEmpty(container)) return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
            if (!CanViewTestContainer(project, user, container) || !new TestContainerUserActionsController(project, user).CanSortChildren(container))
                return JsonForbidden();

            // Folders and plans are sorted as two separate lists; folders are not mixed with
            // plans.
            bool changed = PackagesController.SortTestContainersByName(container.ChildTestContainers);
            // The |= keeps true when only the folders changed, so the message reports a sort
            // whenever either list moved.
            changed |= PackagesController.SortTestPlansByName(container.ChildTestPlans);
            return JsonSuccess(changed ? WebUiRes.UiTheChildItemsWereSorted_BD4088B4 : WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC);
        });

        /// <summary>
        /// The parents a folder or plan may be duplicated under (the root as 0, and the folders outside the folder itself),
        /// with its current parent chosen and the copy's proposed name.
        /// </summary>
        [HttpGet("duplicate-targets")]
        [Produces("application/json")]
        public IActionResult DuplicateTargets([FromQuery] string itemKind, [FromQuery] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // When source is null, ResolveDuplicateSource has set refused, so the null-forgiving
            // operator holds.
            var source = ResolveDuplicateSource(project, user, itemKind, id, out var refused);
            if (source == null) return refused!;

            var targets = new List<PerformedTestsDuplicateTargetViewModel>();
            // The root is offered as id 0, and only when the user may paste into the plan root.
            if (new TestPlanRootUserActionsController(project, user).CanPasteToTestPlanRoot())
                targets.Add(new PerformedTestsDuplicateTargetViewModel { Id = 0, Text = PerformedTestsTreeViewModelHelper.GetAreaTitle(project) });
            // Folders are offered only when the project has folders enabled. CanDuplicateInto
            // drops folders the user cannot paste into and, for a folder source, the source and
            // everything below it. A folder without a full visual path is shown by its title.
            if (project.Settings.TestContainersEnabled)
                targets.AddRange(project.TestContainerManager.GetAllTestContainersDeepFlat()
                    .Where(container => CanDuplicateInto(project, user, source, container))
                    .Select(container => new PerformedTestsDuplicateTargetViewModel { Id = container.ID, Text = container.FullVisualPath ?? container.TitleIntelligent }));
            // ResolveDuplicateSource returns only a folder or a plan, so the cast holds. A missing
            // parent means the root, preselected as 0. The preselected parent need not be among
            // the targets when the user may not paste there.
            var parent = source is TestContainer folder ? folder.Parent : ((TestPlan)source).TestContainer;
            // The bug-tracker feedback option is offered only when the module is present, enabled
            // and imports run comments; a null module fails the pattern and gives false.
            var bugTracker = project.Context.Host.BugTrackerModule;
            return Json(new
            {
                IsSuccess = true,
                Model = new PerformedTestsDuplicateTargetsViewModel
                {
                    Id = id,
                    ItemKind = itemKind,
                    Title = ((ITitle)source).TitleIntelligent,
                    SuggestedNewName = string.Format(WebUiRes.UiCopyOfFormat_Manual, ((ITitle)source).TitleIntelligent),
                    SelectedTargetParentId = DBObjectBase.IsNullOrEmpty(parent) ? 0 : parent.ID,
                    CanDuplicateBugTrackerFeedback = bugTracker is { IsEnabled: true, EnableImportTestRunCommentsFromBugTracker: true },
                    Targets = targets
                }
            });
        });

        /// <summary>
        /// Copies a folder or plan as a new one under the chosen parent (0: the root) with the dialog's copy options, as the
        /// desktop's copy wizard does.
        /// </summary>
        [HttpPost("duplicate-to")]
        [Produces("application/json")]
        public IActionResult DuplicateTo([FromBody] PerformedTestsDuplicateToRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // A missing body gets the same not-found message as a missing item.
            if (request == null) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);
            var source = ResolveDuplicateSource(project, user, request.ItemKind, request.Id, out var refused);
            if (source == null) return refused!;
            // The name is trimmed first, so a name made only of whitespace is rejected as missing.
            string name = request.NewName?.Trim() ?? string.Empty;
            if (name.Length == 0) return JsonError(WebUiRes.UiTheDesignationIsRequired_C94070AB);

            TestContainer? target = null;
            // Id 0 means the root; target stays null and is passed as null to the clone
            // controller.
            if (request.TargetParentId == 0)
            {
                if (!new TestPlanRootUserActionsController(project, user).CanPasteToTestPlanRoot()) return JsonForbidden();
            }
            else
            {
                target = project.TestContainerManager.GetTestContainerByID(request.TargetParentId);
                if (DBObjectBase.IsNullOrEmpty(target)) return JsonError(WebUiRes.UiTheTargetTestFolderWasNotFound_68343EC4);
                // The same check as in DuplicateTargets, so an id of the source folder or one of
                // its descendants is refused even when it did not come from the offered list.
                if (!CanDuplicateInto(project, user, source, target)) return JsonForbidden();
            }

            // Modified dates are always kept. The dialog's planned-units option sets the folder
            // option CopyPlannedTestUnitsAndTestCases, or for a plan
            // CopyTemplatePlannedTestUnitsAndTestCases.
            DBObjectBase copy = source is TestContainer container
                ? TestContainerCloneController.CopyNew(project, container, target, new TestContainerCopyOptions
                {
                    CopyPermissions = request.CopyPermissions,
                    CopyPlannedTestUnitsAndTestCases = request.CopyPlannedTestUnitsAndTestCases,
                    NewElementName = name,
                    CloneMode = request.CloneMode,
                    KeepModifiedDates = true,
                    RefreshTestCasesFromLibrary = request.RefreshTestCasesFromLibrary,
                    CopyTestRuns = request.CopyTestRuns
                }, user)
                : TestPlanCloneController.CopyNew(project, (TestPlan)source, target, new TestPlanCopyOptions
                {
                    CopyPermissions = request.CopyPermissions,
                    CopyTemplatePlannedTestUnitsAndTestCases = request.CopyPlannedTestUnitsAndTestCases,
                    NewElementName = name,
                    CloneMode = request.CloneMode,
                    KeepModifiedDates = true,
                    RefreshTestCasesFromLibrary = request.RefreshTestCasesFromLibrary,
                    CopyTestRuns = request.CopyTestRuns
                }, user);
            // The kind echoes the request, since a copy has the same kind as its source; the
            // message is the copy's title.
            return Json(new PerformedTestsDuplicateToResponse
            {
                IsSuccess = true,
                DuplicatedItemId = copy.ID,
                DuplicatedItemKind = request.ItemKind,
                DuplicatedItemTitle = ((ITitle)copy).TitleIntelligent,
                Message = ((ITitle)copy).TitleIntelligent
            });
        });

        /// <summary>
        /// Rebuilds a plan's hierarchy IDs, order positions and heading numbers, as the desktop's plan editor does.
        /// </summary>
        [HttpPost("test-plan/{id:int}/recalculate-values")]
        [Produces("application/json")]
        public IActionResult RecalculateTestPlanValues([FromRoute] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            var plan = project.TestPlanManager.GetTestPlanByID(id);
            if (DBObjectBase.IsNullOrEmpty(plan)) return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
            // Recalculating needs both the view right on the plan and the right to edit it.
            if (!CanViewTestPlan(project, user, plan) || !new TestPlanUserActionsController(project, user).CanEditTestPlan(plan)) return JsonForbidden();

            // Synchronous mode means the response is sent only after the recalculation has
            // finished.
            new ProjectContextRecalculatorTestPlan(project, null!, AsynchronousMode.Synchronous).RecalculateCalculatedValues(plan);
            return JsonSuccess(WebUiRes.UiTheTestPlanValuesWereRecalculated_Manual);
        });

        /// <summary>
        /// The folder or plan to duplicate, where the user sees it and may copy it as a new one; otherwise null and the answer.
        /// </summary>
        private DBObjectBase? ResolveDuplicateSource(Runtime.Code.BusinessLogic.Projects.Project project, User user, string? itemKind, int id, out IActionResult? refused)
        {
            // On every path, exactly when null is returned, refused holds the answer to send.
            refused = null;
            if (itemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                var container = project.TestContainerManager.GetTestContainerByID(id);
                if (DBObjectBase.IsNullOrEmpty(container)) refused = JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                else if (!CanViewTestContainer(project, user, container) || !new TestContainerUserActionsController(project, user).CanCopyAsNewTestContainer(container)) refused = JsonForbidden();
                return refused == null ? container : null;
            }
            if (itemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var plan = project.TestPlanManager.GetTestPlanByID(id);
                if (DBObjectBase.IsNullOrEmpty(plan)) refused = JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                else if (!CanViewTestPlan(project, user, plan) || !new TestPlanUserActionsController(project, user).CanCopyAsNewTestPlan(plan)) refused = JsonForbidden();
                return refused == null ? plan : null;
            }
            // Every other kind, including runs, templates and a null kind, cannot be duplicated.
            refused = JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
            return null;
        }

        /// <summary>
        /// A folder the user sees and may paste into; a folder is not copied into itself or below itself.
        /// </summary>
        private static bool CanDuplicateInto(Runtime.Code.BusinessLogic.Projects.Project project, User user, DBObjectBase source, TestContainer target)
        {
            // Walks from the target up through its parents to the root. If any of them, the target
            // included, is the source folder, the target is refused. Example: source folder 5,
            // target 9 whose parent is 7 whose parent is 5 gives false. For a plan source the loop
            // does not run.
            for (var ancestor = target; source is TestContainer && !DBObjectBase.IsNullOrEmpty(ancestor); ancestor = ancestor.Parent)
                if (ancestor.ID == source.ID)
                    return false;
            return CanViewTestContainer(project, user, target) && new TestContainerUserActionsController(project, user).CanPasteToTestContainer(target);
        }
    }
}
