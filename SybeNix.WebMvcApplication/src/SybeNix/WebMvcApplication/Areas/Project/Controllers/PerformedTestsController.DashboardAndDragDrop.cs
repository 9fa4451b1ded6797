/*
 * Serves two JSON endpoints for the Performed tests tree: dashboard data for the selected item,
 * and drag/drop moves of planning items. Both actions first resolve the current project and user
 * and stop early with a not-found result if either is missing. A drop inside an item is handed to
 * PastePerformedTestsItem in "cut" mode. A drop before or after an item is routed by kind: folders
 * and plans go to PlanningStructureService.MoveAround and its result code becomes a JSON reply,
 * while planned units and cases are checked here, given their new context, inserted into the
 * target's sibling list and renumbered.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// JSON actions for the Performed tests dashboard and tree drag/drop.
    /// </summary>
    public sealed partial class PerformedTestsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Dashboard JSON requested for the current tree selection.
        /// </summary>
        [HttpGet, Route("dashboard"), Produces("application/json")]
        public IActionResult Dashboard([FromQuery] string itemKind, [FromQuery] int itemId)
        {
            // The whole body runs as a lambda passed to DoCallExceptionWrapped, and each early
            // return inside it becomes the action's result.
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // itemKind and itemId go to the helper without checks. A missing itemId query
                // value binds as 0, so the helper decides which pairs yield a dashboard.
                PerformedTestsDashboardViewModelHelper viewModelHelper
                    = new PerformedTestsDashboardViewModelHelper(project, user);

                PerformedTestsDashboardViewModel viewModel
                    = viewModelHelper.CreateDashboard(itemKind, itemId);

                // A null model from the helper means there is no dashboard for this kind and id.
                // The client still gets a JSON body with Success false and a message, so it can
                // branch on Success rather than on the HTTP status.
                if (viewModel == null)
                {
                    return Json(new
                    {
                        Success = false,
                        Message = WebUiRes.UiTheDashboardIsNotAvailableForThisItem_965D571C
                    });
                }

                return Json(new
                {
                    Success = true,
                    Model = viewModel
                });
            });
        }

        // ---------------------------------------------------------------------
        // Tree drag/drop
        // ---------------------------------------------------------------------

        /// <summary>
        /// Drops one planning tree item around the drop target.
        /// </summary>
        [HttpPost, Route("drag-drop"), Produces("application/json")]
        public IActionResult DragDrop([FromBody] PerformedTestsDragDropRequest request)
        {
            // Checks run in a fixed order: project, user, root view right, the user's drag/drop
            // setting, then the request body. A user without rights therefore gets a forbidden
            // reply even for a malformed request.
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // Every drag/drop needs view access to the test plan root before any item-specific
                // check runs.
                if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                if (!user.ProjectSettings.CanDragDropInMainTree)
                {
                    return JsonForbidden();
                }

                // A body that fails to bind gives a null request. A null request and any id of
                // zero or less all get the same "item not found" error, so the handlers below can
                // assume positive ids.
                if (request == null
                    || request.SourceId <= 0
                    || request.TargetId <= 0)
                {
                    return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);
                }

                // A drop onto an item reuses the paste path with "cut", so the kind pairing and
                // any same-id case are left to PastePerformedTestsItem. Only drops between items
                // reach the around handler.
                if (request.DropInsideItem)
                {
                    return PastePerformedTestsItem(
                        project,
                        user,
                        request.SourceId,
                        request.SourceItemKind,
                        request.TargetId,
                        request.TargetItemKind,
                        "cut");
                }

                return DropPerformedTestsItemAroundTarget(project, user, request);
            });
        }

        /// <summary>
        /// Moves one planning tree item to the visible drop position around its target item.
        /// </summary>
        private IActionResult DropPerformedTestsItemAroundTarget(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            PerformedTestsDragDropRequest request)
        {
            // Around-drops only reorder among items of one kind, so differing kinds are rejected
            // before anything else. The comparison ignores case, so "Plan" and "plan" count as
            // equal.
            if (!string.Equals(
                    request.SourceItemKind,
                    request.TargetItemKind,
                    System.StringComparison.OrdinalIgnoreCase))
            {
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
            }

            // Dropping an item next to itself reports success without loading or storing anything.
            if (request.SourceId == request.TargetId)
            {
                return JsonSuccess(WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC);
            }

            // Around dropping is kind-specific:
            // - containers and plans use TestPlanningStructureService;
            // - planned units/cases are reordered manually after their source and target were checked.
            if (string.Equals(
                    request.SourceItemKind,
                    "container",
                    System.StringComparison.OrdinalIgnoreCase))
            {
                return DropTestContainerAroundTarget(
                    project,
                    user,
                    request.SourceId,
                    request.TargetId,
                    request.InsertAfter);
            }

            if (string.Equals(
                    request.SourceItemKind,
                    "plan",
                    System.StringComparison.OrdinalIgnoreCase))
            {
                return DropTestPlanAroundTarget(
                    project,
                    user,
                    request.SourceId,
                    request.TargetId,
                    request.InsertAfter);
            }

            if (string.Equals(
                    request.SourceItemKind,
                    "planned-unit",
                    System.StringComparison.OrdinalIgnoreCase))
            {
                return DropPlannedTestUnitAroundTarget(
                    project,
                    user,
                    request.SourceId,
                    request.TargetId,
                    request.InsertAfter);
            }

            if (string.Equals(
                    request.SourceItemKind,
                    "planned-case",
                    System.StringComparison.OrdinalIgnoreCase))
            {
                return DropPlannedTestCaseAroundTarget(
                    project,
                    user,
                    request.SourceId,
                    request.TargetId,
                    request.InsertAfter);
            }

            // Any kind other than the four handled above ends here, including a null kind on both
            // sides, since string.Equals treats two nulls as equal.
            return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
        }

        /// <summary>
        /// Inserts a moved item into the sibling list relative to its target and renumbers the list.
        /// </summary>
        private static void StoreDroppedItemOrder<T>(
            List<T> siblingsWithoutSource,
            T source,
            T target,
            bool insertAfter)
            where T : DBObjectBase, VelbeLio.IOrderPosition
        {
            // The list passed in must already exclude the source, so the target index refers to
            // the final positions. Example: siblings A, B, C with target B give index 1. With
            // insertAfter the source goes to index 2, giving A, B, S, C. Without insertAfter it
            // goes to index 1, giving A, S, B, C.
            int targetIndex = siblingsWithoutSource.FindIndex(x => x.ID == target.ID);
            if (targetIndex < 0)
            {
                // If the target is not in the list, nothing is inserted or renumbered for this
                // list, and the caller carries on regardless.
                return;
            }

            int insertIndex = insertAfter ? targetIndex + 1 : targetIndex;
            siblingsWithoutSource.Insert(insertIndex, source);
            StoreOrderPositions(siblingsWithoutSource);
        }

        /// <summary>
        /// Moves a planned test unit around another planned test unit.
        /// </summary>
        private IActionResult DropPlannedTestUnitAroundTarget(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            int sourceId,
            int targetId,
            bool insertAfter)
        {
            // The source is checked for existence, view right and drag right before the target is
            // loaded. A missing or hidden source therefore fails first.
            PlannedTestUnit source = project.TestRunManager.GetPlannedTestUnitByID(sourceId);
            if (DBObjectBase.IsNullOrEmpty(source))
            {
                return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);
            }

            if (!CanViewPlannedTestUnit(project, user, source))
            {
                return JsonForbidden();
            }

            if (!new PlannedTestUnitUserActionsController(project, user)
                    .CanDragPlannedTestUnit(source))
            {
                return JsonForbidden();
            }

            PlannedTestUnit target = project.TestRunManager.GetPlannedTestUnitByID(targetId);
            if (DBObjectBase.IsNullOrEmpty(target))
            {
                return JsonError(WebUiRes.UiTheTargetPlannedTestUnitWasNotFound_F607DA54);
            }

            if (!CanViewPlannedTestUnit(project, user, target))
            {
                return JsonForbidden();
            }

            // The target's parent and run decide where the source lands. The target's plan must
            // exist, because every branch below and GetDropSiblingPlannedTestUnits use it.
            PlannedTestUnit newParent = target.Parent;
            Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan newTestPlan = target.TestPlan;
            if (DBObjectBase.IsNullOrEmpty(newTestPlan))
            {
                return JsonError(WebUiRes.UiTheTargetTestPlanWasNotFound_AC1626E1);
            }

            Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun newTestRun = target.TestRun;

            // A null result means the drop is allowed. The out values of
            // TryResolvePlannedUnitPasteParent are discarded, since only its permission verdict is
            // used here.
            IActionResult authorizationResult = null;
            // If the target has neither a parent nor a run, it is a template root of the plan, so
            // the source is authorised as if pasted into the plan's template.
            if (DBObjectBase.IsNullOrEmpty(newParent)
                && DBObjectBase.IsNullOrEmpty(newTestRun))
            {
                authorizationResult = TryResolvePlannedUnitPasteParent(
                    project,
                    user,
                    "template",
                    newTestPlan.ID,
                    out _,
                    out _);
            }
            else if (DBObjectBase.IsNullOrEmpty(newParent))
            {
                // If the target is a run root, no parent can be resolved. The source must already
                // be a root of the same run, so a unit cannot join a run's roots by dragging.
                if (!IsSamePlannedUnitRunRoot(source, target))
                {
                    return JsonForbidden();
                }
            }
            else
            {
                // Otherwise the target's parent unit is authorised as the paste parent.
                authorizationResult = TryResolvePlannedUnitPasteParent(
                    project,
                    user,
                    "planned-unit",
                    newParent.ID,
                    out _,
                    out _);
            }

            if (authorizationResult != null)
            {
                return authorizationResult;
            }

            // newParent may be empty here when the target is a root; the check is given that value
            // as it is.
            if (WouldMovePlannedUnitIntoItself(source, newParent))
            {
                return JsonError(WebUiRes.UiAPlannedTestUnitCannotBeMovedBelow_EDB86EB4);
            }

            // Template and run roots have separate sibling lists, so preserve both relationships:
            // remove the source from its old scope and insert it around the drop target in the new one.
            List<PlannedTestUnit> oldSiblings = GetSiblingPlannedTestUnits(source)
                .Where(x => x.ID != source.ID)
                .ToList();

            // This call must come after the old siblings are read and before the new ones are.
            // Otherwise the old list would describe the source's new place rather than the one it
            // is leaving.
            StorePlannedTestUnitTreeContext(source, newTestPlan, newTestRun);

            List<PlannedTestUnit> newSiblings = GetDropSiblingPlannedTestUnits(target)
                .Where(x => x.ID != source.ID)
                .ToList();

            // The check compares id sequences in order, with the source removed from both. A move
            // within one parent gives equal lists, A, B, C and A, B, C, so the old list is not
            // renumbered again. Two empty lists also compare equal, which leaves nothing to
            // renumber anyway.
            bool sameScope = oldSiblings.Select(x => x.ID).SequenceEqual(newSiblings.Select(x => x.ID));
            StoreDroppedItemOrder(newSiblings, source, target, insertAfter);
            // Renumbering the old scope closes the gap left by the source; within one scope the new
            // order is already stored.
            if (!sameScope)
                StoreOrderPositions(oldSiblings);

            return JsonSuccess(WebUiRes.UiThePlannedTestUnitOrderWasChanged_37281173);
        }

        /// <summary>
        /// Moves a planned test case around another planned test case.
        /// </summary>
        private IActionResult DropPlannedTestCaseAroundTarget(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            int sourceId,
            int targetId,
            bool insertAfter)
        {
            // Follows the same order as the unit drop: the source's existence, view right and drag
            // right are checked before the target is loaded.
            PlannedTestCase source = project.TestRunManager.GetPlannedTestCaseByID(sourceId);
            if (DBObjectBase.IsNullOrEmpty(source))
            {
                return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
            }

            if (!CanViewPlannedTestCase(project, user, source))
            {
                return JsonForbidden();
            }

            if (!new PlannedTestCaseUserActionsController(project, user)
                    .CanDragPlannedTestCase(source))
            {
                return JsonForbidden();
            }

            PlannedTestCase target = project.TestRunManager.GetPlannedTestCaseByID(targetId);
            if (DBObjectBase.IsNullOrEmpty(target))
            {
                return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
            }

            if (!CanViewPlannedTestCase(project, user, target))
            {
                return JsonForbidden();
            }

            // A case always lands in the target's planned unit. There is no run-root or template
            // branch as there is for units.
            PlannedTestUnit newPlannedTestUnit = target.PlannedTestUnit;
            if (DBObjectBase.IsNullOrEmpty(newPlannedTestUnit))
            {
                return JsonError(WebUiRes.UiTheTargetPlannedTestUnitWasNotFound_F607DA54);
            }

            // The out value is discarded. A non-null result is the ready-made reply when the user
            // may not paste into that unit.
            IActionResult authorizationResult = TryResolvePlannedCasePasteParent(
                project,
                user,
                "planned-unit",
                newPlannedTestUnit.ID,
                out _);

            if (authorizationResult != null)
            {
                return authorizationResult;
            }

            // The old list is taken before StorePlannedTestCaseContext so that it still comes from
            // the unit the source is leaving.
            List<PlannedTestCase> oldSiblings = GetSiblingPlannedTestCases(source)
                .Where(x => x.ID != source.ID)
                .ToList();

            StorePlannedTestCaseContext(source, newPlannedTestUnit, null);

            // The new list comes from the target's unit rather than from the source, because the
            // source's context has just been changed.
            List<PlannedTestCase> newSiblings = GetSiblingPlannedTestCases(newPlannedTestUnit)
                .Where(x => x.ID != source.ID)
                .ToList();

            bool sameScope = oldSiblings.Select(x => x.ID).SequenceEqual(newSiblings.Select(x => x.ID));
            StoreDroppedItemOrder(newSiblings, source, target, insertAfter);
            // The old unit's list is renumbered when the source left it; within one unit the new
            // order is already stored.
            if (!sameScope)
                StoreOrderPositions(oldSiblings);

            return JsonSuccess(WebUiRes.UiThePlannedTestCaseOrderWasChanged_9BB6670B);
        }

        /// <summary>
        /// Picks the sibling list that holds the target, in this order: its parent's children, then
        /// its run's root units, then the plan's template roots. Each list is sorted with the
        /// items' own default comparison. The caller has already checked that target.TestPlan
        /// exists before this is used.
        /// </summary>
        private static List<PlannedTestUnit> GetDropSiblingPlannedTestUnits(PlannedTestUnit target)
        {
            PlannedTestUnit targetParent = target.Parent;
            if (!DBObjectBase.IsNullOrEmpty(targetParent))
            {
                return targetParent
                    .GetChildPlannedTestUnits(false)
                    .OrderBy(x => x)
                    .ToList();
            }

            TestRun targetTestRun = target.TestRun;
            if (!DBObjectBase.IsNullOrEmpty(targetTestRun))
            {
                return targetTestRun
                    .GetRootPlannedTestUnits()
                    .OrderBy(x => x)
                    .ToList();
            }

            return target.TestPlan.TemplateRootPlannedTestUnits
                .OrderBy(x => x)
                .ToList();
        }

        /// <summary>
        /// Returns true only when the source is itself a root, both units belong to a run, and both
        /// runs have the same id. Example: source and target are roots of run 7, so true. A source
        /// nested under a parent, or a source that is only a template root, gives false.
        /// </summary>
        private static bool IsSamePlannedUnitRunRoot(
            PlannedTestUnit source,
            PlannedTestUnit target)
        {
            if (!DBObjectBase.IsNullOrEmpty(source.Parent))
            {
                return false;
            }

            if (DBObjectBase.IsNullOrEmpty(source.TestRun)
                || DBObjectBase.IsNullOrEmpty(target.TestRun))
            {
                return false;
            }

            return source.TestRun.ID == target.TestRun.ID;
        }

        /// <summary>
        /// Moves a test folder around another test folder.
        /// </summary>
        private IActionResult DropTestContainerAroundTarget(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            int sourceId,
            int targetId,
            bool insertAfter)
        {
            // Unlike the planned-item handlers, no view or drag check appears before MoveAround,
            // which receives the user along with both items.
            TestContainer source = project.TestContainerManager.GetTestContainerByID(sourceId);
            if (DBObjectBase.IsNullOrEmpty(source))
            {
                return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
            }

            TestContainer target = project.TestContainerManager.GetTestContainerByID(targetId);
            if (DBObjectBase.IsNullOrEmpty(target))
            {
                return JsonError(WebUiRes.UiTheTargetTestFolderWasNotFound_68343EC4);
            }

            TestPlanningStructureResult<TestContainer> result =
                PlanningStructureService.MoveAround(project, user, source, target, insertAfter);

            // Only InvalidTarget gets a folder-specific message. Every other failure code is
            // turned into a reply by PlanningStructureFailure.
            switch (result.Code)
            {
                case TestPlanningStructureCode.Succeeded:
                    return JsonSuccess(WebUiRes.UiTheTestFolderOrderWasChanged_03B14A08);

                case TestPlanningStructureCode.InvalidTarget:
                    return JsonError(WebUiRes.UiATestFolderCannotBeMovedBelowItself_02B6A1FD);

                default:
                    return PlanningStructureFailure(result.Code);
            }
        }

        /// <summary>
        /// Moves a test plan around another test plan.
        /// </summary>
        private IActionResult DropTestPlanAroundTarget(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            int sourceId,
            int targetId,
            bool insertAfter)
        {
            // Both a missing source and a missing target return the same "test plan not found"
            // message.
            TestPlan source = project.TestPlanManager.GetTestPlanByID(sourceId);
            if (DBObjectBase.IsNullOrEmpty(source))
            {
                return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
            }

            TestPlan target = project.TestPlanManager.GetTestPlanByID(targetId);
            if (DBObjectBase.IsNullOrEmpty(target))
            {
                return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
            }

            TestPlanningStructureResult<TestPlan> result =
                PlanningStructureService.MoveAround(project, user, source, target, insertAfter);

            // Every non-success code, InvalidTarget included, goes through the shared
            // PlanningStructureFailure reply. Plans therefore have no separate "below itself"
            // message.
            if (result.Code != TestPlanningStructureCode.Succeeded)
            {
                return PlanningStructureFailure(result.Code);
            }

            return JsonSuccess(WebUiRes.UiTheTestPlanOrderWasChanged_5DE48459);
        }
    }
}
