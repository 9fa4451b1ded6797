/*
 * Serves the performed-tests page: Index builds the page model and the tree, LibraryItems returns
 * the data of the library-add dialog, and Delete removes a planned unit or case. Each action runs
 * inside DoCallExceptionWrapped and first resolves the project and the current user, answering not
 * found when either is missing. Index turns the resultStatusIds query into a result filter and
 * gives it to the tree helper, which supplies both the filter items and the tree items the view
 * receives.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The performed-tests page (the home page's and the views' "Index" link), the library items its library-add dialog
    /// offers, and removing planned units and cases from its tree.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        [HttpGet("")]
        public IActionResult Index([FromQuery] int[]? resultStatusIds = null) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // The result filter (the page's resultStatusIds query) offers the project's results to users who may filter;
            // an id that is no result of the project is an invalid selection, which shows no run content.
            bool canFilter = PerformedTestsTreeViewModelHelper.CanUseTreeFilters(project, user);
            // Users who may not filter get no options and an empty selection, so any ids in the
            // query are ignored.
            var results = canFilter ? project.TestResultManager.GetAllTestResults().ToList() : [];
            int[] selected = canFilter ? resultStatusIds ?? [] : [];
            // Example: project results 1 and 2 with the query [2, 5] mark the selection invalid,
            // because 5 is not one of them.
            var resultFilter = new ResultStatusFilter { ResultDefinitionIds = selected, HasInvalidSelection = selected.Except(results.Select(x => x.ID)).Any() };
            var tree = new PerformedTestsTreeViewModelHelper(project, user, false, resultFilter, null);
            var model = new PerformedTestsIndexViewModel
            {
                ProjectUniqueId = project.UniqueID.ToString(),
                ProjectName = project.Name,
                AreaTitle = PerformedTestsTreeViewModelHelper.GetAreaTitle(project),
                TreeFilters = tree.CreateTreeFilterItems(),
                CanUseTreeFilters = PerformedTestsTreeViewModelHelper.CanUseTreeFilters(project, user),
                CanPasteToRoot = project.Settings.TestContainersEnabled && new RootNodeTreeController(project, user).CanViewTestPlanRoot(),
                CanCreateRootTestContainer = PlanningStructureService.CanCreateContainer(project, user, null!),
                CanCreateRootTestPlan = PlanningStructureService.CanCreatePlan(project, user, null!),
                CanDragDropInMainTree = user.ProjectSettings.CanDragDropInMainTree,
                CanMultiSelectInMainTree = user.ProjectSettings.CanMultiSelectInMainTree,
                CanExportRootReportData = true,
                ResultStatusOptions = results.Select(x => new PerformedTestsResultStatusOption { Id = x.ID, Text = x.TitleIntelligent }).ToList(),
                SelectedResultStatusIds = resultFilter.ResultDefinitionIds,
                HasInvalidResultStatusSelection = resultFilter.HasInvalidSelection,
                CanOpenLibraryMaintenanceResults = Code.BusinessLogic.LibraryMaintenance.LibraryMaintenanceAccess.For(project, user).Results,
            };
            // The first filter item marked current gives the id; when none is current the id is an
            // empty string.
            model.CurrentTreeFilterObjectId = model.TreeFilters.FirstOrDefault(x => x.IsCurrent)?.ObjectId ?? string.Empty;
            // Runs after the model is built, because it writes the user's editor heights onto it.
            PerformedTestsEditorHeightPreferences.Apply(project, user, model);
            // The tree items reach the view through ViewData, not through the model.
            ViewData["TreeItems"] = tree.CreateTreeItems();
            return View(model);
        });

        [HttpGet("library-items")]
        public IActionResult LibraryItems(string targetKind, int targetId, string? query = null, int offset = 0) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // A null context, when the service cannot build one for the target, answers 404.
            var context = new PlannedTestLibraryAddService().CreateContext(project, user, targetKind, targetId, query, offset);
            return context == null ? NotFound() : Json(context);
        });

        /// <summary>
        /// Removes a planned unit or case, as far as the user may delete it (a plan with runs only with the project's
        /// late add and remove setting).
        /// </summary>
        [HttpPost("delete")]
        public IActionResult Delete([FromBody] PerformedTestsItemActionRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // The helper returns null on success, and only then the plain success JSON is sent.
            return DeletePerformedTestsItem(project, user, request) ?? Json(new { IsSuccess = true });
        });

        /// <summary>
        /// Null once the planned unit or case is removed; otherwise the answer that refuses it.
        /// </summary>
        private IActionResult? DeletePerformedTestsItem(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, PerformedTestsItemActionRequest request)
        {
            // The kind must equal one of the tree's kind constants exactly; any other kind answers
            // 400.
            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedCaseKind)
            {
                PlannedTestCase plannedCase = project.TestRunManager.GetPlannedTestCaseByID(request.Id);
                // An item the user may not view answers 404, the same as a missing one; a visible
                // item the user may not delete answers 403.
                if (DBObjectBase.IsNullOrEmpty(plannedCase) || !CanViewPlannedTestCase(project, user, plannedCase)) return NotFound();
                if (!new PlannedTestCaseUserActionsController(project, user).CanDeletePlannedTestCase(plannedCase)) return Forbid();
                plannedCase.Delete();
            }
            else if (request.ItemKind == PerformedTestsTreeItemViewModel.PlannedUnitKind)
            {
                PlannedTestUnit plannedUnit = project.TestRunManager.GetPlannedTestUnitByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(plannedUnit) || !CanViewPlannedTestUnit(project, user, plannedUnit)) return NotFound();
                if (!new PlannedTestUnitUserActionsController(project, user).CanDeletePlannedTestUnit(plannedUnit)) return Forbid();
                plannedUnit.Delete();
            }
            else
                return BadRequest();
            return null;
        }
    }
}
