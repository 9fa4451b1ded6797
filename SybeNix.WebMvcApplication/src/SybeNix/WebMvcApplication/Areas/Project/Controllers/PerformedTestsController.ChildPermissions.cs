/*
 * Both endpoints share one resolution step: current project, user, the test-plan root view right,
 * the requested item and the right to edit its permissions. A folder's visible subfolders and
 * plans are then walked depth-first, and each one's direct permissions are collected. The preview
 * only counts and lists that result, while the removal deletes each collected permission and
 * answers with the item's refreshed permission JSON.
 */
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Removing the direct permissions of the folders and plans below a folder (the basics dialog's "Remove child
    /// permissions"): a preview of what would go, then the removal through the permission service's delete.
    /// </summary>
    partial class PerformedTestsController
    {
        /// <summary>
        /// The totals still cover every target. Example: 73 targets give TargetCount 73, 50 listed
        /// rows and IsTruncated true.
        /// </summary>
        private const int RemoveChildPermissionsPreviewLimit = 50;

        [HttpPost("permission/remove-child/preview")]
        [Produces("application/json")]
        public IActionResult PreviewRemoveChildPermissions([FromBody] PerformedTestsPermissionRemoveChildRequest? request)
            => DoCallExceptionWrapped(() =>
            {
                // A null list always comes with error set, which the null-forgiving return relies
                // on.
                var targets = ResolveChildPermissionTargets(request, out var project, out var user, out var error);
                if (targets == null) return error!;
                var response = new PerformedTestsPermissionRemoveChildPreviewResponse
                {
                    IsSuccess = true,
                    TargetCount = targets.Count,
                    PermissionCount = targets.Sum(x => x.Permissions.Count),
                    IsTruncated = targets.Count > RemoveChildPermissionsPreviewLimit
                };
                // The walk produces only folder and plan kinds, so any kind other than the folder
                // kind gets the plan caption.
                response.Targets = targets.Take(RemoveChildPermissionsPreviewLimit).Select(x => new PerformedTestsPermissionRemoveChildPreviewTargetViewModel
                {
                    ItemKind = x.Kind,
                    ItemId = x.Item.ID,
                    TypeCaption = x.Kind == ProjectObjectPermissionService.TestContainerKind ? WebUiRes.UiFolder_A6922C2C : WebUiRes.UiTestPlan_2AC5E22B,
                    Title = x.Title,
                    PermissionCount = x.Permissions.Count
                }).ToList();
                return Json(response);
            });

        [HttpPost("permission/remove-child")]
        [Produces("application/json")]
        public IActionResult RemoveChildPermissions([FromBody] PerformedTestsPermissionRemoveChildRequest? request)
            => DoCallExceptionWrapped(() =>
            {
                var targets = ResolveChildPermissionTargets(request, out var project, out var user, out var error);
                if (targets == null) return error!;
                var service = new ProjectObjectPermissionService();
                int removed = 0;
                foreach (var target in targets)
                    foreach (var permission in target.Permissions)
                    {
                        // Deletion goes target by target in walk order. The first failed delete
                        // returns its error at once, and the remaining permissions are not
                        // attempted.
                        var result = service.Delete(project!, user!, target.Kind, target.Item.ID, permission.ID);
                        if (!result.IsSuccess) return ProjectObjectPermissionError(result.Code, WebUiRes.UiTheItemWasNotFound_F120834D);
                        removed++;
                    }
                // The item is read again after the deletions so the returned JSON shows its
                // current permissions. Resolution already found it, hence the null-forgiving
                // operator.
                var item = GetPermittablePerformedTestsItem(project!, user!, request!.ItemKind, request.Id)!;
                // The message ends with the number of deleted permissions, for example ": 7".
                return CreatePerformedTestsPermissionsJson(project!, user!, item, $"{WebUiRes.UiRemoveChildPermissions_27ACD3D5}: {removed}");
            });

        /// <summary>
        /// Permissions holds the item's direct entries as they were when the targets were resolved.
        /// </summary>
        private sealed record ChildPermissionTarget(string Kind, IPermittableObject Item, string Title, List<ObjectPermission> Permissions);

        /// <summary>
        /// The folders and plans below the request's item that the user sees and that hold direct permissions; null
        /// (with the answer in error) where the item is not found or the user may not edit its permissions.
        /// </summary>
        private List<ChildPermissionTarget>? ResolveChildPermissionTargets(PerformedTestsPermissionRemoveChildRequest? request,
            out Runtime.Code.BusinessLogic.Projects.Project? project, out User? user, out IActionResult? error)
        {
            user = null;
            error = null;
            project = GetCurrentProject();
            if (project == null) { error = ProjectNotFound(); return null; }
            user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) { error = UserNotFound(); return null; }
            // The root right is checked before the item lookup, so a user without it gets
            // forbidden even for an unknown ID.
            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) { error = JsonForbidden(); return null; }
            // An ID of zero or below skips the lookup and is reported as not found.
            var item = request == null || request.Id <= 0 ? null : GetPermittablePerformedTestsItem(project, user, request.ItemKind, request.Id);
            if (item == null) { error = JsonError(WebUiRes.UiTheItemWasNotFound_F120834D); return null; }
            if (!new PermissionUserActionsController(project, user).CanEditPermissions(item)) { error = JsonForbidden(); return null; }

            var targets = new List<ChildPermissionTarget>();
            // Only a folder is walked. Any other item gives an empty list, so the preview shows
            // zero and the removal deletes nothing.
            if (item is TestContainer container) AddChildPermissionTargets(project, user, container, targets);
            return targets;
        }

        private static void AddChildPermissionTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestContainer container, List<ChildPermissionTarget> targets)
        {
            // At each level, subfolders come before plans, each sorted by the items' own
            // comparison. Each folder is followed directly by its descendants.
            foreach (TestContainer child in container.ChildTestContainers.OrderBy(x => x))
            {
                // A folder the user may not view is skipped together with its whole subtree, even
                // where deeper items are visible.
                if (!CanViewTestContainer(project, user, child)) continue;
                AddChildPermissionTarget(ProjectObjectPermissionService.TestContainerKind, child, child.TitleIntelligent, targets);
                AddChildPermissionTargets(project, user, child, targets);
            }
            foreach (TestPlan plan in container.ChildTestPlans.OrderBy(x => x))
                if (CanViewTestPlan(project, user, plan))
                    AddChildPermissionTarget(ProjectObjectPermissionService.TestPlanKind, plan, plan.TitleIntelligent, targets);
        }

        private static void AddChildPermissionTarget(string kind, IPermittableObject item, string? title, List<ChildPermissionTarget> targets)
        {
            // Only entries whose object ID and type (case-insensitive) match the item itself are
            // kept, and a null set counts as empty.
            var direct = (item.CumulatedEffectivePermissions ?? new ObjectPermissionCollection())
                .Where(x => x.ObjectID == item.ID && string.Equals(x.ObjectType, item.Type, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // Items without direct permissions are left out of both counts and list. A missing
            // title becomes an empty string.
            if (direct.Count > 0) targets.Add(new ChildPermissionTarget(kind, item, title ?? string.Empty, direct));
        }
    }
}
