/*
 * Handles JSON endpoints that delete project users, set a user's password, and load or save
 * per-project user settings. It also holds static helpers that save or delete object attributes on
 * a user. Each action runs inside DoCallExceptionWrapped and repeats the same gate: current
 * project, then current user, then both the view and manage permission checks, answering with a
 * not-found or forbidden result before touching data. Multi-user requests drop non-positive and
 * duplicate ids. The attribute helpers return an empty string on success and a localized message
 * on the first failure, processing deletions before saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Users;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Controller for project users and user group lifecycle actions.
    /// </summary>
    public sealed partial class ProjectUsersController
    {
        /// <summary>
        /// Builds a failed list-values response that holds only the message, with IsSuccess set to
        /// false.
        /// </summary>
        private static TestLibraryBugTrackerConfigurationListValuesResponse CreateUserBugTrackerListValuesError(string message)
        {
            return new TestLibraryBugTrackerConfigurationListValuesResponse
            {
                IsSuccess = false,
                Message = message
            };
        }

        // The same error for a list-values request; the response carries no request values.
        private static TestLibraryBugTrackerConfigurationListValuesResponse CreateUserBugTrackerListValuesError(string message,
            SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement.ProjectUserBugTrackerConfigurationListValuesRequest? request)
            => CreateUserBugTrackerListValuesError(message);

        /// <summary>
        /// Deletes one or more users in a single call; the body may give a single Id, a list of
        /// Ids, or both.
        /// </summary>
        [HttpPost("delete")]
        [Produces("application/json")]
        public IActionResult DeleteUser([FromBody] ProjectUserDeleteRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                // Every action starts with the same gate: project, then current user, then both
                // permission checks; each failure returns before any user data is read or changed.
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(currentUser))
                {
                    return HttpForbiddenResult();
                }

                // Viewing rights alone are not enough; changing users also requires manage rights
                // on this project.
                if (!CanManageProjectUsers(project, currentUser))
                {
                    return HttpForbiddenResult();
                }

                // Merges Id and Ids into one array; a null body yields an empty array and ends in
                // the not-found error below.
                int[] requestedIds = request == null
                    ? Array.Empty<int>()
                    : new[] { request.Id }.Concat(request.Ids ?? Array.Empty<int>()).ToArray();

                // Example: Id 0 and Ids [5, 5, -1, 7] give [0, 5, 5, -1, 7], which becomes [5, 7]
                // after dropping non-positive ids and duplicates.
                requestedIds = requestedIds
                        .Where(id => id > 0)
                        .Distinct()
                        .ToArray();

                if (requestedIds.Length == 0)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                // Taken from the requested ids before deletion and returned as deletedCurrentUser,
                // so the response says whether the caller's own account was among them.
                bool didDeleteSelf = requestedIds.Contains(currentUser.ID);

                // All ids are passed to UserAccounts in one call; a failed result is turned into
                // the error response by ProjectUserAccountError.
                ProjectUserAccountMutationResult deleteResult = UserAccounts.DeleteManyFromWeb(project, currentUser, requestedIds);
                if (!deleteResult.IsSuccess)
                {
                    return ProjectUserAccountError(deleteResult);
                }

                var response = new { success = true, deletedCurrentUser = didDeleteSelf };
                return Json(response);
            });
        }

        /// <summary>
        /// Takes a user-update request and returns an empty string when there is nothing to do or
        /// all changes were stored, otherwise the first error message.
        /// </summary>
        internal static string SaveUserObjectAttributesIfRequested(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            ProjectUserUpdateBasicsRequest request)
        {
            // No attribute changes were requested, so the section setting is not checked and
            // nothing is touched.
            if (request.ObjectAttributes.Count <= 0 && request.DeletedObjectAttributeIds.Count <= 0)
            {
                return string.Empty;
            }

            // Changes are refused when the project has no object attributes section, even if the
            // request carries some.
            if (!ProjectUserViewModelHelper.HasObjectAttributesSection(project))
            {
                return WebUiRes.UiObjectAttributesAreDisabled_Manual;
            }

            return SaveUserObjectAttributes(project, attributeAware, request.ObjectAttributes, request.DeletedObjectAttributeIds);
        }

        /// <summary>
        /// Runs deletions before saves and stops at the first message; deletions and saves done
        /// before a failing item were already written and are not rolled back here.
        /// </summary>
        private static string SaveUserObjectAttributes(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            IReadOnlyCollection<ProjectUserObjectAttributeSaveValue> attributes,
            IReadOnlyCollection<int> deletedAttributeIds)
        {
            string deleteMessage = DeleteUserObjectAttributes(project, attributeAware, deletedAttributeIds);
            if (!string.IsNullOrEmpty(deleteMessage))
            {
                return deleteMessage;
            }

            // A null list is treated as empty.
            foreach (ProjectUserObjectAttributeSaveValue item in attributes ?? Array.Empty<ProjectUserObjectAttributeSaveValue>())
            {
                string saveMessage = SaveUserObjectAttribute(project, attributeAware, item);
                if (!string.IsNullOrEmpty(saveMessage))
                {
                    return saveMessage;
                }
            }

            return string.Empty;
        }

        private static string DeleteUserObjectAttributes(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            IReadOnlyCollection<int> deletedAttributeIds)
        {
            // Only positive, distinct ids are considered; each must belong directly to
            // attributeAware, otherwise the not-found message is returned and the remaining ids
            // are left untouched.
            foreach (int id in (deletedAttributeIds ?? Array.Empty<int>()).Where(id => id > 0).Distinct())
            {
                Runtime.Code.BusinessLogic.Attributes.Attribute attribute = project.AttributeManager.GetAttributeByID(id);
                if (!ProjectUserViewModelHelper.IsDirectUserObjectAttribute(attributeAware, attribute))
                {
                    return WebUiRes.UiObjectAttributeWasNotFound_Manual;
                }

                attribute.Delete();
            }

            return string.Empty;
        }

        /// <summary>
        /// Saves one requested attribute: an Id above zero edits an existing one, while zero or
        /// less creates a new one, optionally bound to a style field.
        /// </summary>
        private static string SaveUserObjectAttribute(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            ProjectUserObjectAttributeSaveValue item)
        {
            // The name is trimmed before the check, so a name of only spaces counts as missing.
            string name = item.Name?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(name))
            {
                return WebUiRes.UiTheNameIsRequired_727D7228;
            }

            // Existing attributes are looked up among the cumulated effective attributes, which
            // can include ones that are not direct user attributes; that case is handled further
            // down.
            Runtime.Code.BusinessLogic.Attributes.Attribute? attribute = item.Id > 0
                ? FindUserObjectAttribute(attributeAware, item.Id)
                : CreateUserObjectAttribute(project, attributeAware, item);
            if (attribute == null)
            {
                // Example: Id 0 with an AttributeStyleFieldId of 3 that is not available gives the
                // style-field message; Id 12 that is not found gives the not-found message.
                return item.Id <= 0 && item.AttributeStyleFieldId > 0
                    ? WebUiRes.UiObjectAttributeStyleFieldIsNotAvailable_Manual
                    : WebUiRes.UiObjectAttributeWasNotFound_Manual;
            }

            // For existing attributes the name is fixed; the trimmed stored name must equal the
            // trimmed request name exactly, case included.
            if (item.Id > 0 && !string.Equals(attribute.Name?.Trim(), name, StringComparison.Ordinal))
            {
                return WebUiRes.UiObjectAttributeNameCannotBeChanged_Manual;
            }

            // An attribute that is not a direct user attribute is not edited in place: unchanged
            // content stores nothing, and changed content is stored as a clone.
            if (!ProjectUserViewModelHelper.IsDirectUserObjectAttribute(attributeAware, attribute))
            {
                if (HasSameUserObjectAttributeContent(attribute, item))
                {
                    return string.Empty;
                }

                // The clone's ID and UniqueID are reset before it is assigned to attributeAware
                // and stored below.
                attribute = (Runtime.Code.BusinessLogic.Attributes.Attribute)attribute.Clone();
                attribute.ResetID();
                attribute.ResetUniqueID();
            }

            // Parent is set on every path, tying new and cloned attributes to attributeAware; a
            // blank category falls back to the default category name.
            attribute.Parent = attributeAware;
            attribute.UICategoryName = NormalizeUserObjectAttributeCategoryName(item.CategoryName);
            attribute.Name = name;
            // The value is trimmed, and a null value is stored as an empty string.
            attribute.Value = item.Value?.Trim() ?? string.Empty;
            attribute.Entail = item.Entail;
            attribute.Store();

            return string.Empty;
        }

        /// <summary>
        /// Returns a fresh attribute, or null when the requested style field is not available for
        /// attributeAware; with a style field id the attribute is bound to that field and seeded
        /// with its expanded default value.
        /// </summary>
        private static Runtime.Code.BusinessLogic.Attributes.Attribute? CreateUserObjectAttribute(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            ProjectUserObjectAttributeSaveValue item)
        {
            Runtime.Code.BusinessLogic.Attributes.Attribute attribute = project.AttributeManager.CreateNewAttribute();
            if (item.AttributeStyleFieldId <= 0)
            {
                return attribute;
            }

            Runtime.Code.BusinessLogic.Attributes.AttributeStyleField? field =
                FindAvailableUserObjectAttributeStyleField(attributeAware, item.AttributeStyleFieldId);
            if (field == null)
            {
                return null;
            }

            attribute.AttributeStyleField = field;
            // SaveUserObjectAttribute later assigns the trimmed request value, replacing this
            // default.
            attribute.Value = field.FieldInfo.DefaultValueExpanded;
            return attribute;
        }

        private static Runtime.Code.BusinessLogic.Attributes.AttributeStyleField? FindAvailableUserObjectAttributeStyleField(
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            int attributeStyleFieldId)
        {
            // Searches the effective default attribute style of attributeAware; a missing style or
            // an empty field list yields null.
            Runtime.Code.BusinessLogic.Attributes.AttributeStyle? style = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
            Runtime.Code.BusinessLogic.Attributes.AttributeStyleFieldCollection? fields = style?.Fields;
            if (fields == null || fields.Count <= 0)
            {
                return null;
            }

            // The id must match, and the helper must report the field as available for this
            // element; otherwise the result is null.
            return fields
                .Cast<Runtime.Code.BusinessLogic.Attributes.AttributeStyleField>()
                .FirstOrDefault(field =>
                    field.ID == attributeStyleFieldId
                    && ProjectUserViewModelHelper.IsUserObjectAttributeStyleFieldAvailable(attributeAware, field));
        }

        private static Runtime.Code.BusinessLogic.Attributes.Attribute? FindUserObjectAttribute(
            Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware,
            int id)
        {
            // Searches the cumulated effective attributes, not only direct ones, and returns null
            // when no attribute has the id.
            return attributeAware.CumulatedEffectiveAttributes
                .Cast<Runtime.Code.BusinessLogic.Attributes.Attribute>()
                .FirstOrDefault(attribute => attribute.ID == id);
        }

        private static bool HasSameUserObjectAttributeContent(
            Runtime.Code.BusinessLogic.Attributes.Attribute attribute,
            ProjectUserObjectAttributeSaveValue item)
        {
            // Compares the normalized category, the trimmed value and Entail; the name is not
            // compared because the caller has already required it to match.
            return
                string.Equals(attribute.UICategoryName, NormalizeUserObjectAttributeCategoryName(item.CategoryName), StringComparison.Ordinal)
                && string.Equals(attribute.Value?.Trim() ?? string.Empty, item.Value?.Trim() ?? string.Empty, StringComparison.Ordinal)
                && attribute.Entail == item.Entail;
        }

        private static string NormalizeUserObjectAttributeCategoryName(string value)
        {
            string normalized = value?.Trim() ?? string.Empty;
            // Example: null or "  " becomes Attribute.DefaultUICategoryName, and " Team " becomes
            // "Team".
            return string.IsNullOrWhiteSpace(normalized)
                ? Runtime.Code.BusinessLogic.Attributes.Attribute.DefaultUICategoryName
                : normalized;
        }

        /// <summary>
        /// Sets a new password for one user, named by the Id in the body.
        /// </summary>
        [HttpPost("set-password")]
        [Produces("application/json")]
        public IActionResult SetPassword([FromBody] ProjectUserSetPasswordRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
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

                if (request == null || request.Id <= 0)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                User user = project.UserManager.GetUserByID(request.Id);
                // Users that are IsNull or IsEmpty count as missing, the same as a null lookup.
                if (user == null || user.IsNull || user.IsEmpty)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                // Users who cannot change their password are refused before the password itself is
                // checked.
                if (!user.CanChangePassword())
                {
                    return JsonError(GlobalRes.CannotChangePassword);
                }

                string password = ProjectUserPasswordHelper.NormalizePassword(request.NewPassword);
                // CheckLength returns a message when the normalized password breaks the project's
                // length rule, and null when it passes.
                string? lengthMessage = ProjectUserPasswordHelper.CheckLength(project, password);
                if (lengthMessage != null)
                {
                    return JsonError(lengthMessage);
                }

                UserManagementPasswordComplexityController complexityController =
                    new UserManagementPasswordComplexityController(project);
                if (!complexityController.DoesFulfillPasswordComplexity(password, out string? serverErrorMessage))
                {
                    // If the complexity check gives no message, the generic too-short message is
                    // used.
                    return JsonError(serverErrorMessage ?? Resources.AccountRes.PasswordTooShort);
                }

                // The password is stored before the local password change is synced through the
                // Windows client user management processor.
                user.Password = password;
                user.Store();
                new WindowsClientUserManagementProcessor(WindowsClientAuthenticationManager).SyncChangedLocalPassword(project, user);

                var response = new { success = true };
                return Json(response);
            });
        }

        /// <summary>
        /// Returns the project settings view model for one user given in the route; an id of zero
        /// or less is rejected before any lookup.
        /// </summary>
        [HttpGet("user-settings/{id:int}")]
        [Produces("application/json")]
        public IActionResult LoadUserProjectSettings([FromRoute] int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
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

                if (id <= 0)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                User user = project.UserManager.GetUserByID(id);
                if (user == null || user.IsNull || user.IsEmpty)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                var response = new
                {
                    success = true,
                    settings = ProjectUserViewModelHelper.CreateProjectSettingsViewModel(user)
                };

                return Json(response);
            });
        }

        /// <summary>
        /// Loads the combined settings view model for several users; a null body passes null ids,
        /// which resolve to no users and the not-found error.
        /// </summary>
        [HttpPost("user-settings/load")]
        [Produces("application/json")]
        public IActionResult LoadUserProjectSettingsForUsers([FromBody] ProjectUserProjectSettingsLoadRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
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

                List<User> users = ResolveProjectSettingsUsers(project, request?.UserIds);
                if (users.Count <= 0)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                var response = new
                {
                    success = true,
                    settings = ProjectUserViewModelHelper.CreateProjectSettingsViewModel(users)
                };

                return Json(response);
            });
        }

        /// <summary>
        /// Saves the same settings to one or more users and returns the settings view model rebuilt
        /// from those users.
        /// </summary>
        [HttpPost("user-settings")]
        [Produces("application/json")]
        public IActionResult SaveUserProjectSettings([FromBody] ProjectUserProjectSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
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

                if (request == null)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                // UserIds wins when it has entries; otherwise the single UserId is used, and a
                // UserId of zero or less resolves to no users.
                List<User> users = ResolveProjectSettingsUsers(
                    project,
                    request.UserIds.Count > 0 ? request.UserIds : new List<int> { request.UserId });

                if (users.Count <= 0)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                // Each user is stored right after its settings are applied, so users handled
                // before a failing one are already stored.
                foreach (User user in users)
                {
                    ProjectUserViewModelHelper.ApplyProjectSettings(user, request.Settings);
                    user.Store();
                }

                var response = new
                {
                    success = true,
                    settings = ProjectUserViewModelHelper.CreateProjectSettingsViewModel(users)
                };

                return Json(response);
            });
        }

        /// <summary>
        /// Resolves ids to users on an all-or-nothing basis: if any positive id does not map to a
        /// real user, the result is empty.
        /// </summary>
        private static List<User> ResolveProjectSettingsUsers(
            Runtime.Code.BusinessLogic.Projects.Project project,
            IEnumerable<int>? userIds)
        {
            // Non-positive ids are dropped silently, so [0, 4] with user 4 present still returns
            // one user.
            int[] uniqueUserIds = (userIds ?? Array.Empty<int>())
                .Where(id => id > 0)
                .Distinct()
                .ToArray();

            if (uniqueUserIds.Length == 0)
            {
                return new List<User>();
            }

            List<User> users = uniqueUserIds
                .Select(id => project.UserManager.GetUserByID(id))
                .Where(user => user != null && !user.IsNull && !user.IsEmpty)
                .Select(user => user!)
                .ToList();

            // Example: ids [4, 4, 9] become [4, 9]; if user 9 is missing, only one user resolves,
            // 1 differs from 2, and an empty list is returned.
            if (users.Count != uniqueUserIds.Length)
            {
                return new List<User>();
            }

            return users;
        }
    }
}
