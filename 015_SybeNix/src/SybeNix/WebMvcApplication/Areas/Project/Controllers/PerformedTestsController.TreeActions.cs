#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The tree's toolbar actions the page's scripts post: paste, move up and down, and the tree's and the dashboard's Excel exports.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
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

            bool up = request.Direction == PerformedTestsItemMoveRequest.UpDirection;
            if (!up && request.Direction != PerformedTestsItemMoveRequest.DownDirection) return JsonError(WebUiRes.UiTheActionCouldNotBeCompleted_51910132);

            List<int> siblingIds;
            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedUnitKind)
            {
                PlannedTestUnit unit = project.TestRunManager.GetPlannedTestUnitByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(unit)) return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);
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

            int index = siblingIds.IndexOf(request.Id);
            int targetIndex = up ? index - 1 : index + 1;
            if (index < 0 || targetIndex < 0 || targetIndex >= siblingIds.Count)
                return JsonSuccess(WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC);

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
        /// The tree as the user sees it on the page, as an Excel workbook (path, designation, type, status, progress, details).
        /// </summary>
        [HttpGet("export/tree")]
        public IActionResult ExportTreeExcel() => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            var items = new PerformedTestsTreeViewModelHelper(project, user, false, null, null).CreateTreeItems();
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

        private IActionResult ExportDashboard(string itemKind, int itemId, bool complete) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            var model = new PerformedTestsDashboardViewModelHelper(project, user).CreateDashboard(itemKind, itemId);
            if (model == null) return NotFound();
            var labels = new PerformedTestsDashboardCsvExportLabels(WebUiRes.UiDashboard_D3951D86, WebUiRes.UiName_0B8FEC79, WebUiRes.UiValue_7A3EA124,
                "Result distribution", "Result", "Count", "%", "Results", "Date", WebUiRes.UiEnvironment_BDF4469D, "Path", "Test case", "Variant",
                "Description", "Bug tracker ID", "Duration", "Tester");
            return File(PerformedTestsDashboardExcelExportHelper.CreateXlsx(model, labels, complete), ExcelExportContentType, model.Title + ".xlsx");
        });
    }
}
