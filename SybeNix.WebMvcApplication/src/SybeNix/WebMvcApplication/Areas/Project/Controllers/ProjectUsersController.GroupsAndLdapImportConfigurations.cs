/*
 * Serves the JSON endpoints a project's user-management screens call to work on user groups and on
 * LDAP import configurations. Every action runs inside DoCallExceptionWrapped and resolves the
 * current project first, then the signed-in user through that project's UserManager, and returns
 * early with an error result if either is missing. Group changes go to UserGroups, whose result
 * codes ProjectUserGroupError turns into HTTP or JSON errors. LDAP actions need both view and
 * manage rights, look up a configuration by unique id, and write changes back through
 * project.Settings.Store.
 */
using System;
using System.Globalization;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class ProjectUsersController : ProjectMvcBaseController
    {
        /// <summary>
        /// Adds the users in request.UserIds to one group and returns the refreshed group row. This
        /// action makes no permission check of its own; a refusal from UserGroups.AddMembers comes
        /// back as ProjectUserGroupCode.Denied, which ProjectUserGroupError maps to a forbidden
        /// result.
        /// </summary>
        [HttpPost("groups/members/add")]
        [Produces("application/json")]
        public IActionResult AddGroupMembers(
            [FromBody] ProjectUserGroupMembersMutationRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // The user is looked up in the project's own UserManager, so the project has to be
                // resolved first; a signed-in id unknown to this project gives UserNotFound.
                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // A missing body or a group id of zero or less is rejected before UserGroups is
                // called, with the same message as an unknown group.
                if (request == null || request.GroupId <= 0)
                {
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                }

                var result = UserGroups.AddMembers(project, currentUser, request.GroupId, request.UserIds);
                if (!result.IsSuccess)
                {
                    // InvalidInput is handled here and not passed to ProjectUserGroupError,
                    // because that helper's InvalidInput arms report a bad group name or role. For
                    // a member change the message asks the caller to select at least one user
                    // instead.
                    return result.Code == ProjectUserGroupCode.InvalidInput
                        ? JsonError(WebUiRes.UiSelectAtLeastOneUser_Manual)
                        : ProjectUserGroupError(result.Code);
                }

                return Json(new
                {
                    success = true,
                    group = result.Group!.ToInListViewModel(currentUser),
                });
            });
        }

        /// <summary>
        /// Mirrors AddGroupMembers but calls UserGroups.RemoveMembers. CurrentUserProtected is one
        /// of the codes it can surface, and it maps to the message that the current user cannot be
        /// removed from a group.
        /// </summary>
        [HttpPost("groups/members/remove")]
        [Produces("application/json")]
        public IActionResult RemoveGroupMembers(
            [FromBody] ProjectUserGroupMembersMutationRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (request == null || request.GroupId <= 0)
                {
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                }

                var result = UserGroups.RemoveMembers(project, currentUser, request.GroupId, request.UserIds);
                if (!result.IsSuccess)
                {
                    return result.Code == ProjectUserGroupCode.InvalidInput
                        ? JsonError(WebUiRes.UiSelectAtLeastOneUser_Manual)
                        : ProjectUserGroupError(result.Code);
                }

                return Json(new
                {
                    success = true,
                    group = result.Group!.ToInListViewModel(currentUser),
                    membershipChanged = false,
                });
            });
        }

        /// <summary>
        /// Answers both GET and POST so the grid can send its load options either way. The whole
        /// group list is built into view models in memory, and DataSourceLoader then applies the
        /// grid's filtering, sorting and paging to that list.
        /// </summary>
        [HttpGet("groups/load")]
        [HttpPost("groups/load")]
        [Produces("application/json")]
        public IActionResult LoadGroups(DataSourceLoadOptions loadOption)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // Reading groups needs only the view right; changing them is checked inside
                // UserGroups.
                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                var viewModels = project.UserManager
                    .GetAllUserGroups()
                    .Select(group => group.ToInListViewModel(currentUser))
                    .ToList();

                return Json(DataSourceLoader.Load(viewModels, loadOption));
            });
        }

        [HttpPost("groups/save")]
        [Produces("application/json")]
        public IActionResult SaveGroup(
            [FromBody] ProjectUserGroupSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                }

                // Id, name, UI category, role and active flag go to UserGroups.Save unchanged;
                // this action does no checks on those fields itself.
                var result = UserGroups.Save(project, currentUser, request.Id,
                    request.Name, request.UICategoryName, request.Role, request.IsActive);
                if (!result.IsSuccess)
                {
                    // The requested name is passed along so an InvalidInput result can be told
                    // apart. For example, a name of "  " gives the name-required message, while
                    // "Editors" with InvalidInput gives the invalid-role message.
                    return ProjectUserGroupError(result.Code, request.Name);
                }

                return Json(new
                {
                    success = true,
                    group = result.Group!.ToInListViewModel(currentUser),
                });
            });
        }

        /// <summary>
        /// Deletes one or more groups in a single call by merging the single Id with the optional
        /// Ids list.
        /// </summary>
        [HttpPost("groups/delete")]
        [Produces("application/json")]
        public IActionResult DeleteGroup(
            [FromBody] ProjectUserGroupDeleteRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // The single Id is always put first, even when Ids is filled, so Id must be
                // positive in every request. For example, Id 3 with Ids [3, 5] gives [3, 3, 5],
                // passes the check, and becomes [3, 5] after Distinct. Id 0 with Ids [5] is
                // rejected. A null body gives an empty array.
                var ids = request == null
                    ? Array.Empty<int>()
                    : new[] { request.Id }.Concat(request.Ids ?? Array.Empty<int>()).ToArray();
                if (ids.Any(id => id <= 0))
                {
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                }

                // Duplicates are removed only after validation. The empty check that follows can
                // only be hit by a null body, because any other body adds at least the single Id.
                ids = ids.Distinct().ToArray();
                if (ids.Length == 0)
                {
                    return JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
                }

                // All ids go to UserGroups.DeleteMany in one call, and one failure code is
                // reported for the whole batch. A group that still has users gives GroupHasUsers,
                // and an external group gives ExternalGroupReadOnly.
                var result = UserGroups.DeleteMany(project, currentUser, ids);
                if (!result.IsSuccess)
                {
                    return ProjectUserGroupError(result.Code);
                }

                return Json(new { success = true });
            });
        }

        /// <summary>
        /// Maps a failed ProjectUserGroupCode to a response. Only Denied becomes an HTTP forbidden
        /// result; every other code becomes a JSON error message. Switch arms are tried in order,
        /// so the guarded InvalidInput arm has to come before the unguarded one, or the
        /// name-required message could never be chosen. Codes with no arm, including unknown
        /// values, fall back to the group-not-found message. requestedName matters only for
        /// InvalidInput.
        /// </summary>
        private IActionResult ProjectUserGroupError(ProjectUserGroupCode code, string? requestedName = null)
        {
            return code switch
            {
                ProjectUserGroupCode.Denied => HttpForbiddenResult(),
                ProjectUserGroupCode.GroupNotFound => JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9),
                ProjectUserGroupCode.UserNotFound =>
                    JsonError(ProjectAiChatLocalization.ProjectUserNotFound),
                ProjectUserGroupCode.ExternalGroupReadOnly =>
                    JsonError(ProjectAiChatLocalization.ExternalUserGroupReadOnly),
                ProjectUserGroupCode.GroupHasUsers =>
                    JsonError(WebUiRes.UiTheUserGroupCannotBeDeletedBecauseItStillHasUsers_Manual),
                ProjectUserGroupCode.CurrentUserProtected =>
                    JsonError(WebUiRes.UiTheCurrentUserCannotBeRemovedFromAUserGroup_Manual),
                ProjectUserGroupCode.InvalidInput when string.IsNullOrWhiteSpace(requestedName) =>
                    JsonError(WebUiRes.UiTheUserGroupNameIsRequired_Manual),
                ProjectUserGroupCode.InvalidInput =>
                    JsonError(WebUiRes.UiTheUserGroupRoleIsInvalid_Manual),
                _ => JsonError(WebUiRes.UiTheUserGroupWasNotFound_9211BEE9),
            };
        }

        /// <summary>
        /// Lists the project's LDAP import configurations for the grid. Like LoadGroups it accepts
        /// GET and POST and lets DataSourceLoader page and filter the in-memory list.
        /// </summary>
        [HttpGet("ldap-import-configurations/load")]
        [HttpPost("ldap-import-configurations/load")]
        [Produces("application/json")]
        public IActionResult LoadLdapImportConfigurations(DataSourceLoadOptions loadOption)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // Both checks return the same forbidden result, so a caller cannot tell which
                // right is missing. Manage is checked against the project as well as the user,
                // while view is checked against the user alone.
                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                if (!CanManageProjectUsers(project, currentUser))
                {
                    return HttpForbiddenResult();
                }

                var viewModels = project.Settings.LdapImportConfigurations
                    .Select(CreateLdapImportConfigurationViewModel)
                    .ToList();

                return Json(DataSourceLoader.Load(viewModels, loadOption));
            });
        }

        /// <summary>
        /// Runs one import configuration right away, within the request, and returns a summary
        /// message built from the import result.
        /// </summary>
        [HttpPost("ldap-import-configurations/run")]
        [Produces("application/json")]
        public IActionResult RunLdapImportConfiguration(
            [FromBody] ProjectUserLdapImportRunRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                if (!CanManageProjectUsers(project, currentUser))
                {
                    return HttpForbiddenResult();
                }

                // A null body passes a null unique id, so a missing request and an unknown id both
                // end up as configuration-not-found.
                var configuration = GetLdapImportConfiguration(project, request?.UniqueId);
                if (configuration == null)
                {
                    return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);
                }

                // The Cancelable given to the importer always answers Continue, so nothing in this
                // request can stop the import early. It runs until ImportFromLdap returns or
                // throws.
                var importInfo = new UserLdapImportController(project.UserManager)
                    .ImportFromLdap(configuration, new Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable(_ => CancelMode.Continue));
                // Project caches are cleared only after the import has finished. An exception from
                // the import skips this step and the success response.
                project.ClearAllCaches(true);

                return Json(new
                {
                    success = true,
                    message = CreateLdapImportResultMessage(importInfo),
                });
            });
        }

        /// <summary>
        /// Copies a configuration, renames the copy with the localized copy-of format, adds it to
        /// the project settings and saves.
        /// </summary>
        [HttpPost("ldap-import-configurations/clone")]
        [Produces("application/json")]
        public IActionResult CloneLdapImportConfiguration(
            [FromBody] ProjectUserLdapImportConfigurationActionRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                if (!CanManageProjectUsers(project, currentUser))
                {
                    return HttpForbiddenResult();
                }

                var configuration = GetLdapImportConfiguration(project, request?.UniqueId);
                if (configuration == null)
                {
                    return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);
                }

                // Clone's result is cast straight to UserLdapImportConfiguration, so the copy must
                // be of that type or the cast throws.
                var clone = (UserLdapImportConfiguration)configuration.Clone();
                // The original name is inserted into the localized copy-of format using the
                // current UI culture. The copy gets no other change here, so any uniqueness of the
                // name is not checked.
                clone.Name = string.Format(
                    CultureInfo.CurrentCulture,
                    WebUiRes.UiCopyOfFormat_Manual,
                    clone.Name);

                // The copy is added to the in-memory settings first and then saved with Store. The
                // response includes the copy's view model so the caller gets the new row directly.
                project.Settings.LdapImportConfigurations.Add(clone);
                project.Settings.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiActiveDirectoryImportConfigurationCopied_Manual,
                    configuration = CreateLdapImportConfigurationViewModel(clone),
                });
            });
        }

        /// <summary>
        /// Deletes one LDAP import configuration and saves the settings.
        /// </summary>
        [HttpPost("ldap-import-configurations/delete")]
        [Produces("application/json")]
        public IActionResult DeleteLdapImportConfiguration(
            [FromBody] ProjectUserLdapImportConfigurationActionRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                if (!CanManageProjectUsers(project, currentUser))
                {
                    return HttpForbiddenResult();
                }

                var configuration = GetLdapImportConfiguration(project, request?.UniqueId);
                if (configuration == null)
                {
                    return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);
                }

                // The configuration is locked through the project's LockManager while Delete runs.
                // The using block releases the lock even if Delete throws.
                using (project.LockManager.Lock(configuration))
                {
                    configuration.Delete();
                }

                // Settings are saved only after the lock has been released. If Delete throws,
                // Store is never reached.
                project.Settings.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiActiveDirectoryImportConfigurationDeleted_Manual,
                });
            });
        }

        /// <summary>
        /// Provides the data for the edit form. A missing or whitespace-only uniqueId means a new
        /// configuration, and any other value must match an existing one.
        /// </summary>
        [HttpGet("ldap-import-configurations/edit")]
        [Produces("application/json")]
        public IActionResult LoadLdapImportConfigurationForEdit([FromQuery] string? uniqueId)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                if (!CanManageProjectUsers(project, currentUser))
                {
                    return HttpForbiddenResult();
                }

                // isNew is decided from the raw query value and passed on to the edit view model,
                // so the form knows whether it is creating or editing.
                var isNew = string.IsNullOrWhiteSpace(uniqueId);
                var configuration = isNew
                    ? CreateNewLdapImportConfiguration(project)
                    : GetLdapImportConfiguration(project, uniqueId);

                // For a new configuration this check depends on what
                // CreateNewLdapImportConfiguration returns. For an existing one, an unknown id
                // gives the configuration-not-found error.
                if (configuration == null)
                {
                    return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);
                }

                return Json(new
                {
                    success = true,
                    configuration = CreateLdapImportConfigurationEditViewModel(configuration, isNew),
                });
            });
        }
    }
}
