/*
 * Serves the performed-tests tree's toolbar requests as JSON endpoints, plus three Excel
 * downloads. Each action runs inside DoCallExceptionWrapped and first resolves the current project
 * and user, returning a not-found response when either is missing, before it reads the request.
 * Duplicate and Move do not change the tree themselves. Duplicate becomes a copy-paste into the
 * item's own parent through PastePerformedTestsItem, and Move becomes a drop before or after the
 * neighbouring sibling through DropPerformedTestsItemAroundTarget. Folders and plans are reordered
 * and archived through PlanningStructureService, and its result codes become JSON through
 * MovedResponse and PlanningStructureFailure. The exports build view models with the tree and
 * dashboard helpers and stream them back as xlsx files.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The tree's toolbar actions the page's scripts post: paste, duplicate, move up and down, archive, and the tree's and the dashboard's
    /// Excel exports.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        /// <summary>
        /// Paste is the only action here that checks CanViewTestPlanRoot, and it does so before
        /// validating the request, so a user without that right gets a forbidden response even for
        /// an empty body. Only the source id is checked to be positive; the target id, target kind
        /// and operation are passed on to PastePerformedTestsItem as posted.
        /// </summary>
        [HttpPost("paste")]
        [Produces("application/json")]
        public IActionResult Paste([FromBody] PerformedTestsPasteRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return JsonForbidden();
            if (request == null || request.SourceId <= 0) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);

            return PastePerformedTestsItem(project, user, request.SourceId, request.SourceItemKind,
                request.TargetParentId, request.TargetParentItemKind, request.Operation);
        });

        /// <summary>
        /// Duplicates a planned unit or case in place: a copy pasted into its own parent (a planned unit, or the plan's
        /// template for a root unit).
        /// </summary>
        [HttpPost("duplicate")]
        [Produces("application/json")]
        public IActionResult Duplicate([FromBody] PerformedTestsItemActionRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (request == null || request.Id <= 0) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);

            // A planned case is copied into its own planned unit. A case with no unit has nowhere
            // to be pasted, so it is reported as not found, just as a missing case is.
            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedCaseKind)
            {
                PlannedTestCase plannedCase = project.TestRunManager.GetPlannedTestCaseByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(plannedCase) || DBObjectBase.IsNullOrEmpty(plannedCase.PlannedTestUnit))
                    return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
                return PastePerformedTestsItem(project, user, plannedCase.ID, request.ItemKind,
                    plannedCase.PlannedTestUnit.ID, PerformedTestsTreeItemViewModel.PlannedUnitKind, PerformedTestsPasteRequest.CopyOperation);
            }
            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedUnitKind)
            {
                PlannedTestUnit unit = project.TestRunManager.GetPlannedTestUnitByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(unit) || DBObjectBase.IsNullOrEmpty(unit.TestPlan))
                    return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);
                // A unit with no parent unit is a root unit and is pasted into its plan's
                // template; any other unit is pasted into its parent unit. For example, unit 7
                // under unit 3 is pasted as a copy into unit 3 with the target kind
                // PlannedUnitKind.
                return DBObjectBase.IsNullOrEmpty(unit.Parent)
                    ? PastePerformedTestsItem(project, user, unit.ID, request.ItemKind, unit.TestPlan.ID, PerformedTestsTreeItemViewModel.TemplateKind, PerformedTestsPasteRequest.CopyOperation)
                    : PastePerformedTestsItem(project, user, unit.ID, request.ItemKind, unit.Parent.ID, PerformedTestsTreeItemViewModel.PlannedUnitKind, PerformedTestsPasteRequest.CopyOperation);
            }
            // Any other kind, such as a folder or a plan, cannot be duplicated.
            return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
        });

        /// <summary>
        /// Moves a planned unit or case one place up or down among its siblings, as dropping it before the one above or
        /// after the one below does.
        /// </summary>
        [HttpPost("move")]
        [Produces("application/json")]
        public IActionResult Move([FromBody] PerformedTestsItemMoveRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (request == null || request.Id <= 0) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);

            // The direction must equal UpDirection or DownDirection exactly; any other value is
            // rejected rather than treated as down.
            bool up = request.Direction == PerformedTestsItemMoveRequest.UpDirection;
            if (!up && request.Direction != PerformedTestsItemMoveRequest.DownDirection) return JsonError(WebUiRes.UiTheActionCouldNotBeCompleted_51910132);

            var direction = up ? TestPlanningReorderDirection.Up : TestPlanningReorderDirection.Down;
            List<int> siblingIds;
            // Folders and plans are reordered by the planning service and return at once. Planned
            // units and cases fall through, so that their sibling ids can be collected and the
            // move turned into a drop.
            if (request.ItemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                var container = project.TestContainerManager.GetTestContainerByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(container)) return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                return MovedResponse(PlanningStructureService.Reorder(project, user, container, direction).Code, WebUiRes.UiTheTestFolderOrderWasChanged_03B14A08);
            }
            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var plan = project.TestPlanManager.GetTestPlanByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(plan)) return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                return MovedResponse(PlanningStructureService.Reorder(project, user, plan, direction).Code, WebUiRes.UiTheTestPlanOrderWasChanged_5DE48459);
            }
            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedUnitKind)
            {
                PlannedTestUnit unit = project.TestRunManager.GetPlannedTestUnitByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(unit)) return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);
                // The order of this sibling list decides which neighbour the unit swaps with.
                siblingIds = GetSiblingPlannedTestUnits(unit).Select(x => x.ID).ToList();
            }
            else if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedCaseKind)
            {
                PlannedTestCase plannedCase = project.TestRunManager.GetPlannedTestCaseByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(plannedCase)) return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
                siblingIds = GetSiblingPlannedTestCases(plannedCase).Select(x => x.ID).ToList();
            }
            else
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);

            // For siblings [4, 9, 12], moving 9 up gives index 1 and target index 0, so 9 is
            // dropped before 4. Moving 12 down gives target index 3, which is out of range, so the
            // order is reported as unchanged with a success response. An id missing from its own
            // sibling list (index -1) is handled the same way.
            int index = siblingIds.IndexOf(request.Id);
            int targetIndex = up ? index - 1 : index + 1;
            if (index < 0 || targetIndex < 0 || targetIndex >= siblingIds.Count)
                return JsonSuccess(WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC);

            // Dropping after the next sibling (InsertAfter for down) or before the previous one
            // (for up) swaps the two items.
            return DropPerformedTestsItemAroundTarget(project, user, new PerformedTestsDragDropRequest
            {
                SourceId = request.Id,
                SourceItemKind = request.ItemKind,
                TargetId = siblingIds[targetIndex],
                TargetItemKind = request.ItemKind,
                InsertAfter = !up
            });
        });

        /// <summary>
        /// Succeeded returns the caller's changed message and Unchanged returns a neutral success;
        /// every other code is turned into an error response by PlanningStructureFailure.
        /// </summary>
        private IActionResult MovedResponse(TestPlanningStructureCode code, string changedMessage) => code switch
        {
            TestPlanningStructureCode.Succeeded => JsonSuccess(changedMessage),
            TestPlanningStructureCode.Unchanged => JsonSuccess(WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC),
            _ => PlanningStructureFailure(code)
        };

        /// <summary>
        /// The archives (archive root folders) a folder or plan may be moved into, for the archive dialog.
        /// </summary>
        [HttpGet("archive-targets")]
        [Produces("application/json")]
        public IActionResult ArchiveTargets([FromQuery] string itemKind, [FromQuery] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // The archive right is checked before any targets are listed. A folder's targets are
            // computed for that folder, while a plan's targets come from the list that is not tied
            // to an item.
            IReadOnlyList<TestContainer> targets;
            if (itemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                var container = project.TestContainerManager.GetTestContainerByID(id);
                if (DBObjectBase.IsNullOrEmpty(container)) return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                if (!PlanningStructureService.CanArchive(project, user, container)) return JsonForbidden();
                targets = PlanningStructureService.GetArchiveTargets(project, user, container);
            }
            else if (itemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var plan = project.TestPlanManager.GetTestPlanByID(id);
                if (DBObjectBase.IsNullOrEmpty(plan)) return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                if (!PlanningStructureService.CanArchive(project, user, plan)) return JsonForbidden();
                targets = PlanningStructureService.GetArchiveTargets(project, user);
            }
            else
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);

            // Each target is sent as its id and its TitleIntelligent text, which is the shape the
            // archive dialog lists.
            return Json(new
            {
                IsSuccess = true,
                Items = targets.Select(x => new PerformedTestsArchiveTargetViewModel { Id = x.ID, Text = x.TitleIntelligent }).ToList()
            });
        });

        /// <summary>
        /// The archive folder is resolved before the item, so a bad archive id is reported even
        /// when the item kind is invalid.
        /// </summary>
        [HttpPost("archive")]
        [Produces("application/json")]
        public IActionResult Archive([FromBody] PerformedTestsArchiveRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (request == null) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);

            var archive = project.TestContainerManager.GetTestContainerByID(request.ArchiveId);
            if (DBObjectBase.IsNullOrEmpty(archive)) return JsonError(WebUiRes.UiTheTargetTestFolderWasNotFound_68343EC4);
            TestPlanningStructureCode code;
            if (request.ItemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                var container = project.TestContainerManager.GetTestContainerByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(container)) return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                code = PlanningStructureService.Archive(project, user, container, archive).Code;
            }
            else if (request.ItemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var plan = project.TestPlanManager.GetTestPlanByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(plan)) return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                code = PlanningStructureService.Archive(project, user, plan, archive).Code;
            }
            else
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
            // Only Succeeded counts as success here. Unlike Move, an Unchanged code goes to
            // PlanningStructureFailure.
            return code == TestPlanningStructureCode.Succeeded ? JsonSuccess(WebUiRes.UiArchive_3D46DFDC) : PlanningStructureFailure(code);
        });

        /// <summary>
        /// The tree as the user sees it on the page, as an Excel workbook (path, designation, type, status, progress, details).
        /// </summary>
        [HttpGet("export/tree")]
        public IActionResult ExportTreeExcel() => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // The tree items are built for this project and user, and the column headers follow.
            var items = new PerformedTestsTreeViewModelHelper(project, user, false, null, null).CreateTreeItems();
            // Path, Type and Progress are fixed English headers, while Designation, State and
            // Details come from the localized resources. The file name is the area title plus
            // ".xlsx".
            var labels = new PerformedTestsTreeCsvExportLabels("Path", WebUiRes.UiDesignation_362B481D, "Type", WebUiRes.UiState_96366425, "Progress", WebUiRes.UiDetails_7DCF41A4);
            return File(PerformedTestsTreeCsvExportHelper.CreateXlsx(items, labels), ExcelExportContentType,
                PerformedTestsTreeViewModelHelper.GetAreaTitle(project) + ".xlsx");
        });

        /// <summary>
        /// The dashboard dialog's exports: its result rows (ExportDashboardExcel) or, with summary and result
        /// distribution, the whole dashboard (ExportDashboardWorkbook).
        /// </summary>
        [HttpGet("dashboard/export/xlsx")]
        public IActionResult ExportDashboardExcel([FromQuery] string itemKind, [FromQuery] int itemId) => ExportDashboard(itemKind, itemId, false);

        [HttpGet("dashboard/export/workbook")]
        public IActionResult ExportDashboardWorkbook([FromQuery] string itemKind, [FromQuery] int itemId) => ExportDashboard(itemKind, itemId, true);

        /// <summary>
        /// The complete flag is passed on unchanged to the Excel helper; it is the only difference
        /// between the two dashboard exports.
        /// </summary>
        private IActionResult ExportDashboard(string itemKind, int itemId, bool complete) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            var model = new PerformedTestsDashboardViewModelHelper(project, user).CreateDashboard(itemKind, itemId);
            // An item kind or id for which the helper builds no dashboard returns a plain 404, not
            // a JSON error, because the caller expects a file.
            if (model == null) return NotFound();
            var labels = new PerformedTestsDashboardCsvExportLabels(WebUiRes.UiDashboard_D3951D86, WebUiRes.UiName_0B8FEC79, WebUiRes.UiValue_7A3EA124,
                "Result distribution", "Result", "Count", "%", "Results", "Date", WebUiRes.UiEnvironment_BDF4469D, "Path", "Test case", "Variant",
                "Description", "Bug tracker ID", "Duration", "Tester");
            // The file is named after the dashboard's title.
            return File(PerformedTestsDashboardExcelExportHelper.CreateXlsx(model, labels, complete), ExcelExportContentType, model.Title + ".xlsx");
        });
    }
}
