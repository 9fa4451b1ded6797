/*
 * Serves JSON endpoints for viewing and changing object permissions on performed-test containers
 * and plans. They can save or delete a permission, list the members of a permission's user group,
 * or paste copies of selected permissions onto a target item. Every action first resolves the
 * current project, then the current user, then requires that the user can view the test plan root.
 * Only then is the request body checked. Save and delete hand the work to
 * ProjectObjectPermissionService and turn its failure codes into responses through
 * ProjectObjectPermissionError. Members and paste resolve the item themselves and check
 * CanEditPermissions. Successful save, delete and paste all answer with the item's full permission
 * list from CreatePerformedTestsPermissionsJson.
 */
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Controller für die Anzeige ausgeführter Testreihen.
    /// </summary>
    partial class PerformedTestsController
    {

        /// <summary>
        /// Speichert eine direkte Berechtigung.
        /// </summary>
        [HttpPost("permission/save")]
        [Produces("application/json")]
        public IActionResult SavePermission([FromBody] PerformedTestsPermissionSaveRequest? request)
            => DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound();
                }

                // The root-view check comes before the body is checked, so a user without access
                // gets a forbidden response even when the request is null or malformed.
                if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                // Only the item id must be positive here; unlike delete, PermissionId is not
                // checked and is passed to the service as it arrives.
                if (request == null || request.Id <= 0)
                {
                    return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);
                }

                // Item kind, group, allowed permissions and entail are passed through unchecked,
                // and this action neither resolves the item nor calls CanEditPermissions itself,
                // so any such failure can only come back as result.Code.
                var result = new ProjectObjectPermissionService().Save(
                    project: project,
                    user: user,
                    itemKind: request.ItemKind,
                    itemId: request.Id,
                    permissionId: request.PermissionId,
                    userGroupId: request.UserGroupId,
                    allowedPermissions: request.AllowedPermissions,
                    entail: request.Entail);

                if (!result.IsSuccess)
                {
                    return ProjectObjectPermissionError(result.Code, WebUiRes.UiTheItemWasNotFound_F120834D);
                }

                // On success result.Target is dereferenced with the null-forgiving operator, so a
                // successful result must carry the target item; its refreshed permission list is
                // returned.
                return CreatePerformedTestsPermissionsJson(project, user, result.Target!);
            });


        /// <summary>
        /// Löscht eine direkte Berechtigung.
        /// </summary>
        [HttpPost("permission/delete")]
        [Produces("application/json")]
        public IActionResult DeletePermission([FromBody] PerformedTestsPermissionDeleteRequest? request)
            => DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound();
                }

                if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                // Delete needs both a positive item id and a positive permission id; if either is
                // missing, the caller gets the permission-not-found message.
                if (request == null || request.Id <= 0 || request.PermissionId <= 0)
                {
                    return JsonError(WebUiRes.UiThePermissionWasNotFound_7771E9BA);
                }

                var result = new ProjectObjectPermissionService().Delete(
                    project: project,
                    user: user,
                    itemKind: request.ItemKind,
                    itemId: request.Id,
                    permissionId: request.PermissionId);

                if (!result.IsSuccess)
                {
                    // The item-not-found text is handed over so that a TargetNotFound code reads
                    // as a missing item rather than a missing permission.
                    return ProjectObjectPermissionError(result.Code, WebUiRes.UiTheItemWasNotFound_F120834D);
                }

                return CreatePerformedTestsPermissionsJson(project, user, result.Target!);
            });

        /// <summary>
        /// Denied, PermissionTargetMismatch and InheritedDeleteNotAllowed become forbidden
        /// responses. TargetNotFound uses the text passed in by the caller, and the two group codes
        /// get their own messages. Any other code falls through to the permission-not-found
        /// message.
        /// </summary>
        private IActionResult ProjectObjectPermissionError(ProjectObjectPermissionCode code, string itemNotFound)
        {
            return code switch
            {
                ProjectObjectPermissionCode.Denied or
                ProjectObjectPermissionCode.PermissionTargetMismatch or
                ProjectObjectPermissionCode.InheritedDeleteNotAllowed => JsonForbidden(),

                ProjectObjectPermissionCode.TargetNotFound => JsonError(itemNotFound),
                ProjectObjectPermissionCode.GroupNotFound => JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9),
                ProjectObjectPermissionCode.DuplicateGroup => JsonError(WebUiRes.UiAPermissionForThisUserGroupAlreadyExists_AC9A45ED),

                _ => JsonError(WebUiRes.UiThePermissionWasNotFound_7771E9BA)
            };
        }


        /// <summary>
        /// Lädt die Benutzer einer Berechtigungs-Gruppe für den Popup.
        /// </summary>
        [HttpPost("permission/members")]
        [Produces("application/json")]
        public IActionResult LoadPermissionMembers([FromBody] PermissionMembersRequest? request)
            => DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound();
                }

                if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                if (request == null || request.Id <= 0 || request.PermissionId <= 0)
                {
                    return JsonError(WebUiRes.UiThePermissionWasNotFound_7771E9BA);
                }

                // A null ItemKind becomes an empty string, which matches neither "container" nor
                // "plan", so the lookup returns null and the request is answered as forbidden.
                var item = GetPermittablePerformedTestsItem(project, user, request.ItemKind ?? string.Empty, request.Id);

                // An unknown kind, a missing item and an item the user cannot view all come back
                // as null and are answered alike with forbidden.
                if (item == null)
                {
                    return JsonForbidden();
                }

                var actionController = new PermissionUserActionsController(project, user);

                if (!actionController.CanEditPermissions(item))
                {
                    return JsonForbidden();
                }

                // The permission is looked up across the whole project by id, so one that does not
                // pass CanUsePermissionForTarget for this item is refused just like a missing one.
                var permission = project.ObjectPermissionManager.GetObjectPermissionByID(request.PermissionId);

                if (permission == null || !ProjectObjectPermissionService.CanUsePermissionForTarget(item, permission))
                {
                    return JsonForbidden();
                }

                var userGroup = permission.UserGroup;

                if (userGroup == null)
                {
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                }

                // Members are sorted by category name and then by display name, and the caller's
                // user id is passed to each member's view model.
                var members = userGroup.Users
                    .OrderBy(x => x.UICategoryName)
                    .ThenBy(x => x.NameIntelli)
                    .Select(x => x.ToGroupMemberInListViewModel(user.ID))
                    .ToList();

                // The group name travels in the message field next to the member list in data.
                return Json(new
                {
                    success = true,
                    message = userGroup.Name ?? string.Empty,
                    data = members
                });
            });

        /// <summary>
        /// Überträgt selektierte Berechtigungen auf den aktuellen Testcontainer oder Testplan.
        /// </summary>
        [HttpPost("permission/paste")]
        [Produces("application/json")]
        public IActionResult PastePermissions([FromBody] PerformedTestsPermissionPasteRequest? request)
            => DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound();
                }

                if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                // A missing target id or an empty selection yields the no-permissions-selected
                // message before any lookup happens.
                if (request == null || request.Id <= 0 || request.PermissionIds.Count <= 0)
                {
                    return JsonError(WebUiRes.UiNoPermissionsWereSelected_3E643C89);
                }

                var targetItem = GetPermittablePerformedTestsItem(project, user, request.ItemKind ?? string.Empty, request.Id);

                if (targetItem == null)
                {
                    return JsonForbidden();
                }

                var targetActionController = new PermissionUserActionsController(project, user);

                if (!targetActionController.CanEditPermissions(targetItem))
                {
                    return JsonForbidden();
                }

                // Group ids already effective on the target seed the duplicate check, so no copy
                // is made for a group that is already in this set.
                var existingGroupIds = (targetItem.CumulatedEffectivePermissions ?? new ObjectPermissionCollection())
                    .Select(x => x.UserGroupID)
                    .ToHashSet();

                // Every distinct id in the loop ends up in exactly one of these two counters, and
                // both counts feed the summary message.
                var createdCount = 0;
                var skippedCount = 0;

                // Distinct drops repeated ids, so a selection of [5, 5, 7] is handled as two
                // entries and adds at most 2 to the counters.
                foreach (var permissionId in request.PermissionIds.Distinct())
                {
                    var sourcePermission = project.ObjectPermissionManager.GetObjectPermissionByID(permissionId);

                    if (sourcePermission == null)
                    {
                        skippedCount++;
                        continue;
                    }

                    if (existingGroupIds.Contains(sourcePermission.UserGroupID))
                    {
                        skippedCount++;
                        continue;
                    }

                    // The object the source permission belongs to must itself resolve and be
                    // visible to the user; permissions on anything other than test containers or
                    // test plans come back null.
                    var sourceItem = GetPermittablePerformedTestsItemByPermissionReference(
                        project,
                        user,
                        sourcePermission);

                    // Wenn wir die Quelle nicht mehr bearbeiten dürfen, übertragen wir sie bewusst auch nicht weiter.
                    if (sourceItem == null)
                    {
                        skippedCount++;
                        continue;
                    }

                    // The user needs edit rights on the source item as well as the target, so a
                    // permission cannot be copied from an item the user could only view.
                    if (!targetActionController.CanEditPermissions(sourceItem))
                    {
                        skippedCount++;
                        continue;
                    }

                    // The clone's ids are reset so that the stored copy does not keep the identity
                    // of the source permission.
                    var permission = (ObjectPermission)sourcePermission.Clone();

                    permission.ResetID();
                    permission.ResetUniqueID();

                    // Fachlich wird auf das eingegebene Ziel gespeichert,
                    // nicht auf das Ursprungsobjekt des Clone-Quellwerts.
                    permission.Object = targetItem;

                    // Entail darf nur gesetzt sein, wenn auch ein Kind existieren kann.
                    permission.Entail = targetItem.AllowEntail && sourcePermission.Entail;

                    // Each copy is stored inside the loop, so an exception part way through leaves
                    // the earlier copies already stored.
                    permission.Store();

                    // Recording the new group id means that when two selected permissions share a
                    // group, only the first is pasted and the second is counted as skipped.
                    existingGroupIds.Add(permission.UserGroupID);
                    createdCount++;
                }

                // The message is built from both counts; the list returned with it is the target's
                // permissions after all copies were stored.
                var message = CreatePerformedTestsPermissionPasteMessage(createdCount, skippedCount);

                return CreatePerformedTestsPermissionsJson(project, user, targetItem, message);
            });

        /// <summary>
        /// The client's kind string is matched case-insensitively against "container" or "plan".
        /// Any other kind returns null, as does a missing or empty record or one the user cannot
        /// view.
        /// </summary>
        private static IPermittableObject? GetPermittablePerformedTestsItem(Runtime.Code.BusinessLogic.Projects.Project project, User user, string itemKind, int id)
        {
            if (string.Equals(itemKind, "container", StringComparison.OrdinalIgnoreCase))
            {
                var item = project.TestContainerManager.GetTestContainerByID(id);

                if (DBObjectBase.IsNullOrEmpty(item))
                {
                    return null;
                }

                if (!CanViewTestContainer(project, user, item))
                {
                    return null;
                }

                return item;
            }

            if (string.Equals(itemKind, "plan", StringComparison.OrdinalIgnoreCase))
            {
                var item = project.TestPlanManager.GetTestPlanByID(id);

                if (DBObjectBase.IsNullOrEmpty(item))
                {
                    return null;
                }

                if (!CanViewTestPlan(project, user, item))
                {
                    return null;
                }

                return item;
            }

            return null;
        }


        /// <summary>
        /// The same lookup, but driven by a stored permission: ObjectType is compared with
        /// "TestContainers" and "TestPlans" rather than the client-side kind names, and ObjectID
        /// selects the record.
        /// </summary>
        private static IPermittableObject? GetPermittablePerformedTestsItemByPermissionReference(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            ObjectPermission permission)
        {
            if (string.Equals(permission.ObjectType, "TestContainers", StringComparison.OrdinalIgnoreCase))
            {
                var item = project.TestContainerManager.GetTestContainerByID(permission.ObjectID);

                if (DBObjectBase.IsNullOrEmpty(item))
                {
                    return null;
                }

                if (!CanViewTestContainer(project, user, item))
                {
                    return null;
                }

                return item;
            }

            if (string.Equals(permission.ObjectType, "TestPlans", StringComparison.OrdinalIgnoreCase))
            {
                var item = project.TestPlanManager.GetTestPlanByID(permission.ObjectID);

                if (DBObjectBase.IsNullOrEmpty(item))
                {
                    return null;
                }

                if (!CanViewTestPlan(project, user, item))
                {
                    return null;
                }

                return item;
            }

            return null;
        }

        /// <summary>
        /// Wraps the item's permission rows in a success envelope; a null message is sent as an
        /// empty string.
        /// </summary>
        private JsonResult CreatePerformedTestsPermissionsJson(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            IPermittableObject item,
            string? message = null)
        {
            var data = CreatePerformedTestsPermissionModels(project, user, item);

            return Json(new
            {
                success = true,
                message = message ?? string.Empty,
                data
            });
        }

        /// <summary>
        /// The edit right is worked out once for the item and applied to every row; rows are sorted
        /// by group category and then by group name.
        /// </summary>
        private static List<PerformedTestsPermissionViewModel> CreatePerformedTestsPermissionModels(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            IPermittableObject item)
        {
            var actionController = new PermissionUserActionsController(project, user);
            var canEditPermissions = actionController.CanEditPermissions(item);

            return (item.CumulatedEffectivePermissions ?? new ObjectPermissionCollection())
                .OrderBy(x => x.UserGroupUICategoryName)
                .ThenBy(x => x.UserGroupName)
                .Select(x => CreatePerformedTestsPermissionModel(item, x, canEditPermissions))
                .ToList();
        }

        private static PerformedTestsPermissionViewModel CreatePerformedTestsPermissionModel(
            IPermittableObject item,
            ObjectPermission permission,
            bool canEditPermissions)
        {
            // A permission is direct only when it is stored on this exact item, with the same id
            // and the same type compared case-insensitively. Any other entry in the cumulated list
            // is shown as inherited.
            var isDirect =
                permission.ObjectID == item.ID &&
                string.Equals(permission.ObjectType, item.Type, StringComparison.OrdinalIgnoreCase);

            // Inherited rows can still be edited when the user has edit rights, but only direct
            // rows can be deleted.
            return new PerformedTestsPermissionViewModel
            {
                PermissionId = permission.ID,
                UserGroupId = permission.UserGroupID,
                UserGroupName = permission.UserGroupName ?? string.Empty,
                UserGroupCategoryName = permission.UserGroupUICategoryName ?? string.Empty,
                AllowedPermissions = (int)permission.AllowedPermissions,
                AllowedPermissionsText = permission.DisplayAllowedPermissions ?? string.Empty,
                Entail = permission.Entail,
                IsInherited = !isDirect,
                SourceText = isDirect ? WebUiRes.UiDirect_7FD39342 : WebUiRes.UiInherited_D4104297,
                CanEdit = canEditPermissions,
                CanDelete = canEditPermissions && isDirect
            };
        }

    }
}
