/*
 * Serves JSON endpoints that edit a project user's basic account data and that user's bug tracker
 * settings. Each action runs inside DoCallExceptionWrapped and first walks one guard chain:
 * current project, current user, view and then manage permission, and, where an id is given, a
 * valid target user. It returns a not-found, forbidden or JSON error at the first failure.
 * UpdateBasics sends new and plain local users through UserAccounts.SaveLocalFromWeb and edits
 * other users in place before storing them. The bug tracker actions also need an enabled,
 * configurable module, and the lookups merge project, user and request advanced settings before
 * querying the tracker's API.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BugTrackerApi.Common.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Resources;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Database;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Users;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Localization;

using DorbevanValue = BugTrackerApi.Common.Objects.DorbevanListItem;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers {
    public sealed partial class ProjectUsersController : ProjectMvcBaseController {
        #region Methods
        /// <summary>
        /// Creates or edits a project user from a JSON body and answers with the user's list-row
        /// view model. An Id of zero or less means create. New users and existing local users whose
        /// ImportConfigurationID is empty are saved by UserAccounts.SaveLocalFromWeb. Every other
        /// existing user, meaning an LDAP user or one tied to an import configuration, is validated
        /// and changed field by field here. In both paths group memberships, dynamic attributes and
        /// object attributes are written after the user itself.
        /// </summary>
        [HttpPost("update-basics")]
        [Produces("application/json")]
        public IActionResult UpdateBasics([FromBody] ProjectUserUpdateBasicsRequest request) {
            // The wrapper receives the whole body, so any exception thrown by the steps below is
            // handled in one place instead of escaping the action.
            return this.DoCallExceptionWrapped(() => {
                                                   Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                                                   if(project == null) {
                                                       return this.ProjectNotFound();
                                                   }

                                                   User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                                                   if(currentUser == null) {
                                                       return this.UserNotFound();
                                                   }

                                                   // Both permission checks must pass. Viewing is
                                                   // checked first, so a user without view rights is
                                                   // refused before the project-specific management
                                                   // check is reached.
                                                   if(!this.CanViewProjectUsers(currentUser)) {
                                                       return this.HttpForbiddenResult();
                                                   }

                                                   if(!this.CanManageProjectUsers(project, currentUser)) {
                                                       return this.HttpForbiddenResult();
                                                   }

                                                   // A missing body is reported with the same not-found
                                                   // message as an unknown user id.
                                                   if(request == null) {
                                                       return this.JsonError(WebResources.UserNotFound);
                                                   }

                                                   // Example: Id 0 or -1 creates a user and skips the
                                                   // lookup. Id 42 loads user 42 and fails with
                                                   // not-found if the manager returns null or a user
                                                   // flagged IsNull or IsEmpty.
                                                   bool createsNew = request.Id <= 0;
                                                   User targetUser = createsNew ? null : project.UserManager.GetUserByID(request.Id);
                                                   if(!createsNew && (targetUser == null || targetUser.IsNull || targetUser.IsEmpty)) {
                                                       return this.JsonError(WebResources.UserNotFound);
                                                   }

                                                   // The local path ends with a return in every case,
                                                   // so the code after this block only handles an
                                                   // existing user that is an LDAP user or has a
                                                   // non-empty ImportConfigurationID. For an update the
                                                   // existing ID is passed, and 0 tells
                                                   // SaveLocalFromWeb to create.
                                                   if(createsNew || (targetUser != null && !targetUser.IsLdapUser && targetUser.ImportConfigurationID == Guid.Empty)) {
                                                       ProjectUserAccountMutationResult userAccountResult = UserAccounts.SaveLocalFromWeb(project, currentUser, createsNew ? 0 : targetUser.ID, request.SamName, request.Name, request.EMail, request.UICategoryName, request.IsActive, request.AllowImplicitWindowsUserLogin, request.NewPassword);
                                                       if(!userAccountResult.IsSuccess) {
                                                           return this.ProjectUserAccountError(userAccountResult);
                                                       }

                                                       User savedLocalUser = userAccountResult.User;
                                                       // Only an update with a non-blank new password
                                                       // triggers the password sync. A newly created
                                                       // account and an update without a password skip it.
                                                       if(!createsNew && !string.IsNullOrWhiteSpace(request.NewPassword)) {
                                                           WindowsClientUserManagementProcessor windowsClientUserManagementProcessor = new WindowsClientUserManagementProcessor(this.CurrentDatabase);
                                                           windowsClientUserManagementProcessor.SyncChangedLocalPassword(project, savedLocalUser);
                                                       }
                                                       // These calls use the user returned by the save, so
                                                       // a new account's memberships and attributes attach
                                                       // to the freshly saved record.
                                                       this.UpdateUserGroupMemberships(project, savedLocalUser, request.UserGroupIds);
                                                       this.SaveUserDynamicAttributes(savedLocalUser, request.DynamicAttributes);
                                                       // An object-attribute failure returns an error after
                                                       // the account, groups and dynamic attributes have
                                                       // already been written by the calls above.
                                                       string objectAttributeSaveError = this.SaveUserObjectAttributesIfRequested(project, savedLocalUser, request);
                                                       if(!string.IsNullOrEmpty(objectAttributeSaveError)) {
                                                           return this.JsonError(objectAttributeSaveError);
                                                       }

                                                       return this.Json(new {
                                                                                IsSuccess = true,
                                                                                Item = ProjectUserViewModelHelper.ToInListViewModel(savedLocalUser, currentUser)
                                                                            });
                                                   }

                                                   // For an LDAP target the stored SamName is used and
                                                   // the submitted one is ignored; otherwise the
                                                   // submitted name, normalized, is the one checked.
                                                   User targetLdapUser = targetUser;
                                                   bool targetUserIsLdap = !createsNew && targetLdapUser.IsLdapUser;
                                                   string submittedSamName = ProjectUserBasicsHelper.NormalizeText(request.SamName);
                                                   string samName = targetUserIsLdap ? ProjectUserBasicsHelper.NormalizeText(targetLdapUser.SamName) : submittedSamName;
                                                   // Name validation is mandatory for LDAP and new
                                                   // users. For other users a blank name skips it, and
                                                   // that blank name later leaves the stored SamName
                                                   // unchanged.
                                                   if(targetUserIsLdap || createsNew || !string.IsNullOrWhiteSpace(samName)) {
                                                       if(!UserController.IsValidUserName(samName)) {
                                                           return this.JsonError(WebUiRes.UiTheUserNameIsInvalid_Manual);
                                                       }

                                                       // Uniqueness is case-insensitive and excludes the
                                                       // target itself, so re-saving a user under its own
                                                       // name, or with only its casing changed, does not
                                                       // count as a clash.
                                                       if(project.UserManager.GetAllUsers().Any(user => user.ID != targetUser.ID && string.Equals(user.SamName, samName, StringComparison.OrdinalIgnoreCase))) {
                                                           return this.JsonError(WebUiRes.UiTheUserNameIsAlreadyInUse_Manual);
                                                       }

                                                       // Because the comparison ignores case, the current
                                                       // user may still change the casing of their own name
                                                       // but not its letters.
                                                       if(!targetUserIsLdap && !createsNew && targetUser.ID == currentUser.ID && !string.Equals(targetUser.SamName, samName, StringComparison.OrdinalIgnoreCase)) {
                                                           return this.JsonError(WebUiRes.UiTheCurrentUserCannotChangeTheirOwnUserName_Manual);
                                                       }
                                                   }

                                                   // An empty address passes this check, so clearing
                                                   // the e-mail is allowed.
                                                   string eMail = ProjectUserBasicsHelper.NormalizeText(request.EMail);
                                                   if(!ProjectUserBasicsHelper.IsValidEmailOrEmpty(eMail)) {
                                                       return this.JsonError(WebUiRes.UiTheEMailAddressIsInvalid_13E42224);
                                                   }

                                                   // Password rules apply only to non-LDAP users and
                                                   // only when a password is required (new user) or
                                                   // supplied. Length is checked before complexity, so
                                                   // a too-short password reports the length message.
                                                   // If the complexity check fails without a message,
                                                   // AccountRes.PasswordTooShort is shown instead.
                                                   string newPassword = ProjectUserPasswordHelper.NormalizePassword(request.NewPassword);
                                                   if(!targetUserIsLdap && (createsNew || newPassword.Length > 0)) {
                                                       string passwordLengthError = ProjectUserPasswordHelper.CheckLength(project, newPassword);
                                                       if(passwordLengthError != null) {
                                                           return this.JsonError(passwordLengthError);
                                                       }

                                                       string passwordComplexityError;
                                                       if(!new UserManagementPasswordComplexityController(project).DoesFulfillPasswordComplexity(newPassword, out passwordComplexityError)) {
                                                           return this.JsonError(passwordComplexityError ?? AccountRes.PasswordTooShort);
                                                       }
                                                   }

                                                   // Users may not deactivate their own account.
                                                   // Sending IsActive false for the signed-in user's id
                                                   // is rejected before any field is assigned.
                                                   if(targetUser.ID == currentUser.ID && !request.IsActive) {
                                                       return this.JsonError(WebUiRes.UiTheCurrentUserCannotDeactivateTheirOwnAccount_342400EF);
                                                   }

                                                   // The license check runs only when the save would
                                                   // add an active seat: creating a user, or switching
                                                   // an inactive user to active. A null result from
                                                   // ValidateCanAddOrActivateProjectUser fails the
                                                   // pattern match, so only a non-empty message blocks
                                                   // the save.
                                                   if((createsNew || (!targetUser.IsActive && request.IsActive)) && this.ValidateCanAddOrActivateProjectUser() is string validationError && validationError.Length > 0) {
                                                       return this.JsonError(validationError);
                                                   }

                                                   // LDAP users keep their directory name, and a
                                                   // non-LDAP user's SamName is replaced only by a
                                                   // non-blank value.
                                                   if(!targetUserIsLdap) {
                                                       if(createsNew) {
                                                           targetUser.SamName = samName;
                                                       } else if(!string.IsNullOrWhiteSpace(samName)) {
                                                           targetUser.SamName = samName;
                                                       }
                                                   }
                                                   // Apart from the import configuration check below,
                                                   // every validation has already run before these
                                                   // assignments.
                                                   targetUser.Name = ProjectUserBasicsHelper.NormalizeText(request.Name);
                                                   targetUser.EMail = eMail;
                                                   targetUser.UICategoryName = ProjectUserBasicsHelper.NormalizeText(request.UICategoryName);
                                                   targetUser.IsActive = request.IsActive;
                                                   targetUser.AllowImplicitWindowsUserLogin = request.AllowImplicitWindowsUserLogin;
                                                   // A null ImportConfigurationId leaves the user's
                                                   // configuration as it is. Otherwise
                                                   // ResolveLdapImportConfigurationId decides: a blank
                                                   // value clears it to Guid.Empty, a parsable GUID
                                                   // selects that configuration, and an unparsable
                                                   // string falls back to the current ID.
                                                   if(targetUserIsLdap && request.ImportConfigurationId != null) {
                                                       Guid importConfigurationId = ResolveLdapImportConfigurationId(request.ImportConfigurationId, targetUser.ImportConfigurationID);
                                                       // Only a changed, non-empty ID must exist in the
                                                       // project's LDAP import configurations. Clearing to
                                                       // Guid.Empty or keeping the current ID passes
                                                       // without a lookup.
                                                       if(importConfigurationId != Guid.Empty && importConfigurationId != targetUser.ImportConfigurationID && project.Settings.LdapImportConfigurations.GetByUniqueID(importConfigurationId) == null) {
                                                           return this.JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);
                                                       }

                                                       targetUser.ImportConfigurationID = importConfigurationId;
                                                   }

                                                   // This is the same condition as the password
                                                   // validation above, so only a password that passed
                                                   // those checks is assigned.
                                                   if(!targetUserIsLdap && (createsNew || newPassword.Length > 0)) {
                                                       targetUser.Password = newPassword;
                                                   }

                                                   // The user is stored before groups and attributes so
                                                   // those updates work on the saved record. An
                                                   // object-attribute error below is returned after
                                                   // this store has run.
                                                   targetUser.Store();

                                                   this.UpdateUserGroupMemberships(project, targetUser, request.UserGroupIds);
                                                   this.SaveUserDynamicAttributes(targetUser, request.DynamicAttributes);
                                                   string objectAttributeSaveError2 = this.SaveUserObjectAttributesIfRequested(project, targetUser, request);
                                                   if(!string.IsNullOrEmpty(objectAttributeSaveError2)) {
                                   return this.JsonError(objectAttributeSaveError2);
                                               }

                                               return this.Json(new {
                                                                        IsSuccess = true,
                                                                        Item = ProjectUserViewModelHelper.ToInListViewModel(targetUser, currentUser)
                                                                    });
                                           });
        }

        /// <summary>
        /// Maps the request's import configuration text to a GUID, with fallbackId being the user's
        /// current one. Example: null returns fallbackId, and text that is blank after
        /// NormalizeText returns Guid.Empty. A well-formed GUID returns that GUID. "abc" fails
        /// Guid.TryParse and returns fallbackId, so malformed input keeps the existing
        /// configuration without an error.
        /// </summary>
        private static Guid ResolveLdapImportConfigurationId(string importConfigurationId, Guid fallbackId) { if(importConfigurationId == null) { return fallbackId; } string normalizedImportConfigurationId = ProjectUserBasicsHelper.NormalizeText(importConfigurationId); if(string.IsNullOrWhiteSpace(normalizedImportConfigurationId)) { return Guid.Empty; } Guid parsedImportConfigurationId; return Guid.TryParse(normalizedImportConfigurationId, out parsedImportConfigurationId) ? parsedImportConfigurationId : fallbackId; }

        /// <summary>
        /// Returns null while another licensed user still fits, and otherwise a localized message
        /// naming the maximum. Example: with a maximum of 10, an in-use count of 9 returns null and
        /// a count of 10 returns the message, since the comparison is strictly less than.
        /// </summary>
        private string ValidateCanAddOrActivateProjectUser() {
            WindowsClientLicensingProcessor licensingProcessor = new WindowsClientLicensingProcessor(this.CurrentDatabase);
            int maxUsableLicenseCount = licensingProcessor.GetMaxUsableLicenseCount();
            if(licensingProcessor.GetCurrentlyInUseLicenseCount() < maxUsableLicenseCount) {
                return null;
            }

            return string.Format(CultureInfo.CurrentCulture, AdminRes.LicensesExceeded, maxUsableLicenseCount);
        }

        /// <summary>
        /// Returns the stored bug tracker settings of the user given in the route. It first runs
        /// the shared guard chain, then checks that the module is enabled and that it can configure
        /// that user.
        /// </summary>
        [HttpGet("bugtracker/{id:int}")]
        [Produces("application/json")]
        public IActionResult LoadUserBugTrackerConfiguration([FromRoute] int id) {
            return this.DoCallExceptionWrapped(() => {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if(project == null) {
                    return this.ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if(currentUser == null) {
                    return this.UserNotFound();
                }

                if(!this.CanViewProjectUsers(currentUser)) {
                    return this.HttpForbiddenResult();
                }

                if(!this.CanManageProjectUsers(project, currentUser)) {
                    return this.HttpForbiddenResult();
                }

                // Ids of zero or less are rejected before any lookup.
                if(id <= 0) {
                    return this.JsonError(WebResources.UserNotFound);
                }

                User targetUser = project.UserManager.GetUserByID(id);
                if(targetUser == null || targetUser.IsNull || targetUser.IsEmpty) {
                    return this.JsonError(WebResources.UserNotFound);
                }

                BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;
                // A null module fails the type test and short-circuits the condition, so IsEnabled
                // is only read on a module that implements IBugTrackerModule.
                if(!(bugTracker is IBugTrackerModule viewModel) || !bugTracker.IsEnabled) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
                }

                // Users the module reports as not configurable get an error instead of settings.
                if(!viewModel.IsConfigurable(targetUser)) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                return this.Json(new {
                        IsSuccess = true,
                        Item = ProjectUserViewModelHelper.CreateBugTrackerConfigurationViewModel(targetUser)
                    });
            });
        }

        /// <summary>
        /// Applies the posted bug tracker settings to the target user and stores the user. It
        /// answers with the settings view model rebuilt from the updated user object.
        /// </summary>
        [HttpPost("bugtracker")]
        [Produces("application/json")]
        public IActionResult SaveUserBugTrackerConfiguration([FromBody] ProjectUserBugTrackerConfigurationSaveRequest request) {
            return this.DoCallExceptionWrapped(() => {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if(project == null) {
                    return this.ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if(currentUser == null) {
                    return this.UserNotFound();
                }

                if(!this.CanViewProjectUsers(currentUser)) {
                    return this.HttpForbiddenResult();
                }

                if(!this.CanManageProjectUsers(project, currentUser)) {
                    return this.HttpForbiddenResult();
                }

                // A null body and a non-positive UserId both end in the not-found message.
                if(request == null || request.UserId <= 0) {
                    return this.JsonError(WebResources.UserNotFound);
                }

                User targetUser = project.UserManager.GetUserByID(request.UserId);
                if(targetUser == null || targetUser.IsNull || targetUser.IsEmpty) {
                    return this.JsonError(WebResources.UserNotFound);
                }

                BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;
                if(!(bugTracker is IBugTrackerModule viewModel) || !bugTracker.IsEnabled) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
                }

                if(!viewModel.IsConfigurable(targetUser)) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                // The settings are applied only after every guard has passed, so a rejected
                // request leaves the user untouched.
                ProjectUserViewModelHelper.ApplyBugTrackerConfiguration(targetUser, request);
                targetUser.Store();

                return this.Json(new {
                        IsSuccess = true,
                        Item = ProjectUserViewModelHelper.CreateBugTrackerConfigurationViewModel(targetUser)
                    });
            });
        }

        /// <summary>
        /// Lists the bug tracker projects the target user could choose from, querying the tracker's
        /// API with merged advanced settings. Failures past the guards come back as a projects
        /// response with IsSuccess false rather than as a generic JSON error, so the client reads
        /// one response shape.
        /// </summary>
        [HttpPost("bugtracker/projects")]
        [Produces("application/json")]
        public IActionResult LoadUserBugTrackerConfigurationProjects([FromBody] ProjectUserBugTrackerConfigurationSaveRequest request) {
            return this.DoCallExceptionWrapped(() => {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if(project == null) {
                    return this.ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if(currentUser == null) {
                    return this.UserNotFound();
                }

                User targetUser;
                BugTrackerPropertyGridProviderBase userProvider;
                ProjectPropertyGridProvider projectProvider;
                // A null request gives user id 0, which the helper rejects as not found. A
                // non-null result is the ready response for the first failed guard, and null means
                // all three out values are set.
                IActionResult contextResult = this.TryGetUserBugTrackerConfigurationContext(project, currentUser, request?.UserId ?? 0, out targetUser, out userProvider, out projectProvider);
                if(contextResult != null) {
                    return contextResult;
                }

                // An unusable project provider returns a failed projects response naming the
                // user's providing context, without calling the API.
                if(!projectProvider.IsUsable) {
                    return this.Json(CreateUserBugTrackerProjectsError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, targetUser.ProvidingContextInfo)));
                }

                // Both the settings merge and the API call sit inside this try. Their exceptions
                // become a failed response carrying the exception message instead of reaching
                // DoCallExceptionWrapped.
                try {
                    Dictionary<string, string> advancedSettings = CreateUserBugTrackerAdvancedSettings(projectProvider, userProvider, request?.BugTrackerAdvancedSettings ?? new List<TestLibraryBugTrackerAdvancedSettingViewModel>());
                    DorbevanProject[] projects = projectProvider.BugTrackerApi.GetProjects(new BugTrackerApi.Common.Params.ProjectsInformation {
                            AdvancedSettings = advancedSettings
                        }).Infos;

                    // Entries whose ValueAsInt is zero or negative are dropped. The display name
                    // falls back from Name to Value to an empty string, and the list is sorted
                    // case-insensitively by current culture. Example: (5,"beta"), (0,"none") and
                    // (3, null Name with Value "Alpha") give Alpha(3), then beta(5). A null Infos
                    // array yields an empty list.
                    List<TestLibraryBugTrackerImportProjectViewModel> projectOptions = projects?
                            .Where(x => x.ValueAsInt > 0)
                            .Select(x => new TestLibraryBugTrackerImportProjectViewModel {
                                    ProjectId = x.ValueAsInt,
                                    ProjectName = x.Name ?? x.Value ?? string.Empty
                                })
                            .OrderBy(x => x.ProjectName, StringComparer.CurrentCultureIgnoreCase)
                            .ToList() ?? new List<TestLibraryBugTrackerImportProjectViewModel>();

                    return this.Json(new TestLibraryBugTrackerImportProjectsResponseViewModel {
                            IsSuccess = true,
                            Projects = projectOptions
                        });
                } catch(Exception ex) {
                    return this.Json(CreateUserBugTrackerProjectsError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Loads the selectable values of one bug tracker field for the target user, using the
        /// project id and field name from the body. It repeats the guard chain inline rather than
        /// through TryGetUserBugTrackerConfigurationContext, in the same order and with the same
        /// messages.
        /// </summary>
        [HttpPost("bugtracker/list-values")]
        [Produces("application/json")]
        public IActionResult LoadUserBugTrackerConfigurationListValues([FromBody] ProjectUserBugTrackerConfigurationListValuesRequest request) {
            return this.DoCallExceptionWrapped(() => {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if(project == null) {
                    return this.ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if(currentUser == null) {
                    return this.UserNotFound();
                }

                if(!this.CanViewProjectUsers(currentUser)) {
                    return this.HttpForbiddenResult();
                }

                if(!this.CanManageProjectUsers(project, currentUser)) {
                    return this.HttpForbiddenResult();
                }

                if(request == null || request.UserId <= 0) {
                    return this.JsonError(WebResources.UserNotFound);
                }

                User targetUser = project.UserManager.GetUserByID(request.UserId);
                if(targetUser == null || targetUser.IsNull || targetUser.IsEmpty) {
                    return this.JsonError(WebResources.UserNotFound);
                }

                BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;
                if(!(bugTracker is IBugTrackerModule viewModel) || !bugTracker.IsEnabled) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
                }

                if(!viewModel.IsConfigurable(targetUser)) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                // The project-level provider must be a ProjectPropertyGridProvider, since its
                // usability flag and BugTrackerApi are used below.
                if(!(viewModel.GetPropertyGridProvider(project) is ProjectPropertyGridProvider projectProvider)) {
                    return this.JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                // As in the projects lookup, an unusable provider yields a failed list-values
                // response built with the request, not a JSON error.
                if(!projectProvider.IsUsable) {
                    return this.Json(CreateUserBugTrackerListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, targetUser.ProvidingContextInfo), request));
                }

                BugTrackerPropertyGridProviderBase userProvider = viewModel.GetPropertyGridProvider(targetUser);
                // Unlike the projects action, this merge runs outside the try, so an exception
                // from it is left to DoCallExceptionWrapped.
                Dictionary<string, string> advancedSettings = CreateUserBugTrackerAdvancedSettings(projectProvider, userProvider, request?.AdvancedSettings ?? new List<TestLibraryBugTrackerAdvancedSettingViewModel>());

                try {
                    // A missing ProjectId is sent as 0 and a missing FieldName as null. Exceptions
                    // from the API call become a failed list-values response with the exception
                    // message.
                    DorbevanValue[] values = projectProvider.BugTrackerApi.GetValues(request?.ProjectId ?? 0, request?.FieldName, advancedSettings).Values;
                    return this.Json(ProjectUserViewModelHelper.CreateBugTrackerListValuesResponse(message: null, success: true, values: values));
                } catch(Exception ex) {
                    return this.Json(CreateUserBugTrackerListValuesError(ex.Message, request));
                }
            });
        }

        /// <summary>
        /// Runs the shared guard chain for the bug tracker lookups and hands back the target user
        /// and both property grid providers. It returns the response for the first failed check, or
        /// null on success. The out values are cleared first, and targetUser may already be set
        /// when a later check fails.
        /// </summary>
        private IActionResult TryGetUserBugTrackerConfigurationContext(Runtime.Code.BusinessLogic.Projects.Project project, User currentUser, int userId, out User targetUser, out BugTrackerPropertyGridProviderBase userProvider, out ProjectPropertyGridProvider projectProvider) {
            targetUser = null;
            userProvider = null;
            projectProvider = null;

            if(!this.CanViewProjectUsers(currentUser)) {
                return this.HttpForbiddenResult();
            }

            if(!this.CanManageProjectUsers(project, currentUser)) {
                return this.HttpForbiddenResult();
            }

            if(userId <= 0) {
                return this.JsonError(WebResources.UserNotFound);
            }

            targetUser = project.UserManager.GetUserByID(userId);
            if(targetUser == null || targetUser.IsNull || targetUser.IsEmpty) {
                return this.JsonError(WebResources.UserNotFound);
            }

            BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;
            if(!(bugTracker is IBugTrackerModule viewModel) || !bugTracker.IsEnabled) {
                return this.JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
            }

            if(!viewModel.IsConfigurable(targetUser)) {
                return this.JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            if(!(viewModel.GetPropertyGridProvider(project) is ProjectPropertyGridProvider provider)) {
                return this.JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            projectProvider = provider;
            // The user-level provider comes from the same module, this time asked with the target
            // user instead of the project.
            userProvider = viewModel.GetPropertyGridProvider(targetUser);
            return null;
        }

        /// <summary>
        /// Builds the advanced settings sent to the bug tracker in three layers, where later layers
        /// win: the project's settings, then the user's effective settings, then the request's
        /// normalized settings. Keys are compared ignoring case. Example: project "Timeout"="30",
        /// user "timeout"="60" and request "TIMEOUT"="90" give one entry under the first-seen key
        /// "Timeout" with value "90".
        /// </summary>
        private static Dictionary<string, string> CreateUserBugTrackerAdvancedSettings(ProjectPropertyGridProvider projectProvider, BugTrackerPropertyGridProviderBase userProvider, IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel> requestAdvancedSettings) {
            // ToDictionary throws if the project settings contain two keys that differ only in
            // case, because the comparer treats them as the same key.
            Dictionary<string, string> advancedSettings = projectProvider.LookupBugTrackerAdvancedSettings().ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
            // Indexer assignment overwrites or adds, so user settings replace project values
            // without duplicate-key errors.
            foreach(TestLibraryBugTrackerAdvancedSettingViewModel setting in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(userProvider)) {
                advancedSettings[setting.Key] = setting.Value;
            }
            // Request values are applied last, so anything the client posts overrides both stored
            // layers for this one call.
            foreach(KeyValuePair<string, string> setting in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(requestAdvancedSettings)) {
                advancedSettings[setting.Key] = setting.Value;
            }
            return advancedSettings;
        }

        /// <summary>
        /// Builds the failed projects response: only IsSuccess and Message are set, and Projects is
        /// left unset.
        /// </summary>
        private static TestLibraryBugTrackerImportProjectsResponseViewModel CreateUserBugTrackerProjectsError(string message) {
            return new TestLibraryBugTrackerImportProjectsResponseViewModel {
                    IsSuccess = false,
                    Message = message
                };
        }
        #endregion
    }
}
