/*
 * Saves and browses a project's LDAP import configurations and builds the option lists and
 * directory defaults that the configuration editor uses. Both POST actions run the same gate in
 * order: resolve the project and current user, require view and then manage permission, reject a
 * null body, parse the enum fields with TryReadLdapImportConfigurationRequestValues, then run an
 * action-specific validator. Save either creates a configuration or updates a locked existing one,
 * then stores the project settings. Browse applies the edited form to a temporary configuration,
 * queries the directory, and returns groups and users marked as imported or selected.
 */
using System.Security.Claims;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectUsersController : ProjectMvcBaseController {
    [HttpPost("ldap-import-configurations/save")]
    [Produces("application/json")]
    public IActionResult SaveLdapImportConfiguration([FromBody] ProjectUserLdapImportConfigurationSaveRequest request) =>
        this.DoCallExceptionWrapped<IActionResult>(() => {
            var project = this.GetCurrentProject();
            if (project is null)
                return ProjectNotFound();

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser is null)
                return UserNotFound();

            // Both permission checks return the same forbidden result, so the caller cannot tell
            // which one failed; the view check runs first and the manage check narrows it further.
            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            // Standard users may see the project user page, but LDAP configuration actions require manager permission.
            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            // A null request gets the not-found message rather than a validation error, so the
            // client shows the same text as for an unknown configuration.
            if (request is null)
                return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);

            // Parsing runs before validation, so an unparsable enum text is reported first; the
            // out values are used only after both checks have passed.
            string error = TryReadLdapImportConfigurationRequestValues(request, out DirectoryType ldapType, out System.DirectoryServices.AuthenticationTypes authenticationType, out UserMembershipLookupKind ldapUserMembershipLookupKind, out UserLdapImportMode importMode, out UserLdapImportMode deactivateUserMode, out UserRole defaultUserRole);
            if (!string.IsNullOrEmpty(error))
                return JsonError(error);

            error = ValidateLdapImportConfigurationSaveRequest(request);
            if (!string.IsNullOrEmpty(error))
                return JsonError(error);

            // An empty or whitespace UniqueId means create; any other value must match a stored
            // configuration, or the null check below ends the request with not-found.
            bool isNewConfiguration = string.IsNullOrWhiteSpace(request.UniqueId);
            UserLdapImportConfiguration? configuration = isNewConfiguration
                ? project.Settings.LdapImportConfigurations.FactoryNewConfiguration()
                : GetLdapImportConfiguration(project, request.UniqueId);

            if (configuration is null)
                return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);

            // The new configuration is added to the collection only after the request values are
            // applied, so an exception during apply leaves the collection unchanged.
            if (isNewConfiguration) {
                ApplyLdapImportConfigurationSaveRequest(
                    configuration,
                    request,
                    ldapType,
                    authenticationType,
                    ldapUserMembershipLookupKind,
                    importMode,
                    deactivateUserMode,
                    defaultUserRole);

                project.Settings.LdapImportConfigurations.Add(configuration);
            } else {
                // The lock is held through the apply step only; the using declaration releases it
                // at the end of this else block, before Store runs.
                using var lockConfiguration = project.LockManager.Lock(configuration);
                ApplyLdapImportConfigurationSaveRequest(
                    configuration,
                    request,
                    ldapType,
                    authenticationType,
                    ldapUserMembershipLookupKind,
                    importMode,
                    deactivateUserMode,
                    defaultUserRole);
            }

            // Store runs for both the create and the update path, persisting the whole project
            // settings object.
            project.Settings.Store();

            // The response carries both the summary model used for list rows and the editor model;
            // the editor model is built with passwordPresent set to false.
            return Json(new {
                success = true,
                message = WebUiRes.UiActiveDirectoryImportConfigurationSaved_Manual,
                configuration = CreateLdapImportConfigurationViewModel(configuration),
                editorConfiguration = CreateLdapImportConfigurationEditViewModel(configuration, passwordPresent: false)
            });
        });

    // Builds the summary message returned by directory import actions.
    private static string CreateLdapImportResultMessage(UserLdapImportResultInfo result) {
        // Seven labelled counts in fixed order, for example "New users: 4" followed by "Updated
        // users: 2", each taken straight from the result object.
        string[] parts = new[] {
            $"{WebUiRes.UiNewGroups_Manual}: {result.NewImportedGroupCount}",
            $"{WebUiRes.UiUpdatedGroups_Manual}: {result.UpdatedGroupCount}",
            $"{WebUiRes.UiNewUsers_Manual}: {result.NewImportedUserCount}",
            $"{WebUiRes.UiUpdatedUsers_Manual}: {result.UpdatedUserCount}",
            $"{WebUiRes.UiConnectedMemberships_Manual}: {result.ConnectUsersWithGroupCount}",
            $"{WebUiRes.UiDeactivatedUsers_Manual}: {result.DeactivateNotFoundUserCount}",
            $"{WebUiRes.UiDisconnectedMemberships_Manual}: {result.DisconnectUsersFromNonMemberGroupsCount}"
        };

        // The lines are joined with the server's newline, so the client receives one multi-line
        // string rather than an array.
        return string.Join(System.Environment.NewLine, parts);
    }

    // Loads LDAP groups/users for the modal selection.
    [HttpPost("ldap-import-configurations/browse")]
    [Produces("application/json")]
    public IActionResult BrowseLdapImportConfiguration([FromBody] ProjectUserLdapImportBrowseRequest request) =>
        this.DoCallExceptionWrapped<IActionResult>(() => {
            var project = this.GetCurrentProject();
            if (project is null)
                return ProjectNotFound();

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser is null)
                return UserNotFound();

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            // Browse queries the external directory, so it shares the same manager-only rule as import.
            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            if (request is null)
                return JsonError(WebUiRes.UiLdapImportConfigurationNotFound_Manual);

            // All enum values are parsed even though browsing only reads the directory, because
            // the shared apply step takes every value.
            string error = TryReadLdapImportConfigurationRequestValues(request, out DirectoryType ldapType, out System.DirectoryServices.AuthenticationTypes authenticationType, out UserMembershipLookupKind ldapUserMembershipLookupKind, out UserLdapImportMode importMode, out UserLdapImportMode deactivateUserMode, out UserRole defaultUserRole);
            if (!string.IsNullOrEmpty(error))
                return JsonError(error);

            // Browse uses its own validator, so it can accept a form that the save validator would
            // reject or the reverse.
            error = ValidateLdapImportConfigurationBrowseRequest(request);
            if (!string.IsNullOrEmpty(error))
                return JsonError(error);

            // Browse should query the form as edited; it must not modify or persist the configuration.
            UserLdapImportConfiguration browseConfiguration = project.Settings.LdapImportConfigurations.FactoryNewConfiguration();
            // The stored password is copied only when a matching configuration exists and
            // ChangeLdapPassword is false; otherwise the temporary configuration keeps whatever
            // the factory and apply step set. The copy happens before apply, so apply runs last.
            UserLdapImportConfiguration? storedConfiguration = GetLdapImportConfiguration(project, request.UniqueId);
            if (storedConfiguration is not null && !request.ChangeLdapPassword)
                browseConfiguration.LdapPassword = storedConfiguration.LdapPassword;

            ApplyLdapImportConfigurationSaveRequest(
                browseConfiguration,
                request,
                ldapType,
                authenticationType,
                ldapUserMembershipLookupKind,
                importMode,
                deactivateUserMode,
                defaultUserRole);

            // Identifiers are normalized and kept in case-insensitive sets, so a selected
            // "CN=Admins" still marks the item "cn=admins" as selected.
            var selectedGroupIds = NormalizeLdapIdentifierList(request.SelectedGroupIds)
                                    .ToHashSet(System.StringComparer.OrdinalIgnoreCase);
            var selectedUserIds = NormalizeLdapIdentifierList(request.SelectedUserIds)
                                   .ToHashSet(System.StringComparer.OrdinalIgnoreCase);

            // The directory controller is built from the temporary configuration, so the query
            // uses the edited connection values; the user import controller reads the project's
            // user manager to find already-imported entries.
            LdapImportController ldapImportController = new LdapImportController(browseConfiguration.LdapConfiguration);
            UserLdapImportController userImportController = new UserLdapImportController(project.UserManager);

            try {
                // The Cancelable callback returns CancelMode.None on every check, so the query is
                // not cancelled from here; a null result becomes an empty list. Ordinal sorting
                // puts uppercase first, so "Zeta" comes before "alpha".
                var groups = (ldapImportController.GetGroupInfos(new Cancelable(_ => CancelMode.None)) ?? System.Array.Empty<LdapGroupInfo>())
                    .OrderBy(group => group.ToString(), System.StringComparer.Ordinal)
                    .Select(group => CreateLdapImportBrowseItemViewModel(group, userImportController, selectedGroupIds))
                    .ToList();

                // Users are loaded after groups with the same cancel, null and sort handling; a
                // failure here discards the groups already loaded.
                var users = (ldapImportController.GetUserInfos(new Cancelable(_ => CancelMode.None)) ?? System.Array.Empty<LdapUserInfo>())
                    .OrderBy(user => user.ToString(), System.StringComparer.Ordinal)
                    .Select(user => CreateLdapImportBrowseItemViewModel(user, userImportController, selectedUserIds))
                    .ToList();

                // The count message fills slot 0 with the group count and slot 1 with the user
                // count, for example 3 and 12, using the current culture.
                return Json(new {
                    success = true,
                    message = string.Format(System.Globalization.CultureInfo.CurrentCulture, WebUiRes.UiLoaded0GroupsAnd1Users_Manual, groups.Count, users.Count),
                    groups,
                    users
                });
            } catch (System.Exception exception) {
                // Any exception from the directory queries or the item projection becomes a JSON
                // error carrying the exception message; failures before the try are left to the
                // outer wrapper.
                return JsonError(string.Format(System.Globalization.CultureInfo.CurrentCulture, WebUiRes.UiLdapDirectoryCouldNotBeLoaded0_Manual, exception.Message));
            }
        });

    // Lightweight browse DTOs only expose identifier, display text and flags needed for selection/import feedback.
    private static ProjectUserLdapImportBrowseItemViewModel CreateLdapImportBrowseItemViewModel(LdapGroupInfo group, UserLdapImportController userImportController, HashSet<string> selectedIdentifiers) {
        // PartialDN is both the identifier and the key matched against the selected set; a null
        // PartialDN becomes an empty string, which matches only an empty selected identifier.
        string identifier = group.PartialDN ?? string.Empty;
        // IsImported is true when the project already has a group whose source is this directory
        // group; DistinguishedName falls back to the identifier when FullDN is null.
        return new ProjectUserLdapImportBrowseItemViewModel {
            Identifier = identifier,
            Text = group.ToString(),
            Name = group.Name ?? string.Empty,
            Description = group.Description ?? string.Empty,
            DistinguishedName = group.FullDN ?? identifier,
            IsImported = userImportController.GetUserGroupBySource(group) is not null,
            IsSelected = selectedIdentifiers.Contains(identifier)
        };
    }

    // Same browse projection for LDAP users.
    private static ProjectUserLdapImportBrowseItemViewModel CreateLdapImportBrowseItemViewModel(LdapUserInfo user, UserLdapImportController userImportController, HashSet<string> selectedIdentifiers) {
        string identifier = user.PartialDN ?? string.Empty;
        // A lookup miss may come back as null or as User.NullElement, and both count as not
        // imported below.
        User importedUser = userImportController.GetUserBySource(user);
        // For users, Description holds DisplayNameIntelligent rather than a description attribute,
        // and EMail is filled, which the group projection leaves unset.
        return new ProjectUserLdapImportBrowseItemViewModel {
            Identifier = identifier,
            Text = user.ToString(),
            Name = user.Name ?? string.Empty,
            Description = user.DisplayNameIntelligent ?? string.Empty,
            EMail = user.EMail ?? string.Empty,
            DistinguishedName = user.FullDN ?? identifier,
            IsImported = importedUser is not null && !object.Equals(importedUser, Runtime.Code.BusinessLogic.UserManagement.User.NullElement),
            IsSelected = selectedIdentifiers.Contains(identifier)
        };
    }

    // Select options and LDAP defaults stay aligned with the enum values accepted by the save/browse parsers.
    private static List<ProjectUserOptionViewModel> CreateLdapDirectoryTypeOptions() =>
        DirectoryDefaultInformation.All
            .Select(information => new ProjectUserOptionViewModel {
                Value = ((BaseLdapConfiguration)information).DirectoryType.ToString(),
                Text = ((BaseLdapConfiguration)information).DirectoryType == DirectoryType.None ? string.Empty : information.Name
            })
            .ToList();

    /// <summary>
    /// One option is produced for each entry that Enum.GetValues returns; the value text comes from
    /// FormatAuthenticationType while the label is the raw enum name.
    /// </summary>
    private static List<ProjectUserOptionViewModel> CreateLdapAuthenticationTypeOptions() =>
        Enum.GetValues<System.DirectoryServices.AuthenticationTypes>()
            .Cast<System.DirectoryServices.AuthenticationTypes>()
            .Select(authenticationType => new ProjectUserOptionViewModel {
                Value = FormatAuthenticationType(authenticationType),
                Text = authenticationType.ToString()
            })
            .ToList();

    /// <summary>
    /// Distinct drops repeated values when several enum names share a number; Value is the declared
    /// name and the label comes from FormatLdapImportMode.
    /// </summary>
    private static List<ProjectUserOptionViewModel> CreateLdapImportModeOptions() =>
        Enum.GetValues<UserLdapImportMode>().Distinct()
            .Select(mode => new ProjectUserOptionViewModel {
                Value = mode.DeclaredName(),
                Text = FormatLdapImportMode(mode)
            })
            .ToList();

    /// <summary>
    /// The label is the enum description when one exists, otherwise the declared name, so every
    /// option has a non-empty label.
    /// </summary>
    private static List<ProjectUserOptionViewModel> CreateLdapMembershipLookupKindOptions() =>
        Enum.GetValues<UserMembershipLookupKind>().Distinct()
            .Select(kind => new ProjectUserOptionViewModel {
                Value = kind.DeclaredName(),
                Text = kind.GetEnumDescription(true) ?? kind.DeclaredName()
            })
            .ToList();

    /// <summary>
    /// One default entry per DirectoryDefaultInformation item, in the same order as the directory
    /// type options, which iterate the same sequence.
    /// </summary>
    private static List<ProjectUserLdapDirectoryDefaultViewModel> CreateLdapDirectoryDefaults() =>
        DirectoryDefaultInformation.All
            .Select(CreateLdapDirectoryDefaultViewModel)
            .ToList();

    /// <summary>
    /// Each option value is the configuration GUID in "D" format (hyphenated, no braces), matching
    /// the UniqueId that save and browse look up.
    /// </summary>
    private static List<ProjectUserOptionViewModel> CreateLdapImportConfigurationOptions(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project) {
        var options = new List<ProjectUserOptionViewModel>();
        foreach (UserLdapImportConfiguration configuration in project.Settings.LdapImportConfigurations) {
            options.Add(new ProjectUserOptionViewModel {
                Value = configuration.UniqueID.ToString("D"),
                Text = FormatLdapImportConfigurationOptionText(configuration)
            });
        }

        // Sorting happens after all options are built; OrderBy is stable, so configurations with
        // equal labels keep their collection order.
        return options.OrderBy(option => option.Text, System.StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// The label falls back from Name to LdapServer to the GUID, trimming the chosen text; a blank
    /// Name and a server of " ldap01 " yields "ldap01".
    /// </summary>
    private static string FormatLdapImportConfigurationOptionText(UserLdapImportConfiguration configuration) {
        if (!string.IsNullOrWhiteSpace(configuration.Name))
            return configuration.Name.Trim();

        if (!string.IsNullOrWhiteSpace(configuration.LdapServer))
            return configuration.LdapServer.Trim();

        return configuration.UniqueID.ToString("D");
    }

    /// <summary>
    /// Each field is read through a BaseLdapConfiguration cast; null strings become empty so the
    /// client always receives strings. AuthenticationType and UserMembershipLookupKind use the same
    /// formatting as the option lists, so a default matches an option value.
    /// </summary>
    private static ProjectUserLdapDirectoryDefaultViewModel CreateLdapDirectoryDefaultViewModel(DirectoryDefaultInformation information) =>
        new() {
            DirectoryType = ((BaseLdapConfiguration)information).DirectoryType.ToString(),
            AuthenticationType = FormatAuthenticationType(((BaseLdapConfiguration)information).AuthenticationType),
            UseADImpersonation = ((BaseLdapConfiguration)information).UseADImpersonation,
            UserMembershipLookupKind = ((BaseLdapConfiguration)information).UserMembershipLookupKind.DeclaredName(),
            UserObjectClass = ((BaseLdapConfiguration)information).UserObjectClass ?? string.Empty,
            UserObjectFilter = ((BaseLdapConfiguration)information).UserObjectFilter ?? string.Empty,
            UserNameAttribute = ((BaseLdapConfiguration)information).UserNameAttribute ?? string.Empty,
            UserNameRdnAttribute = ((BaseLdapConfiguration)information).UserNameRdnAttribute ?? string.Empty,
            UserFirstNameAttribute = ((BaseLdapConfiguration)information).UserFirstNameAttribute ?? string.Empty,
            UserLastNameAttribute = ((BaseLdapConfiguration)information).UserLastNameAttribute ?? string.Empty,
            UserDisplayNameAttribute = ((BaseLdapConfiguration)information).UserDisplayNameAttribute ?? string.Empty,
            UserEMailAttribute = ((BaseLdapConfiguration)information).UserEMailAttribute ?? string.Empty,
            UserPasswordAttribute = ((BaseLdapConfiguration)information).UserPasswordAttribute ?? string.Empty,
            GroupObjectClass = ((BaseLdapConfiguration)information).GroupObjectClass ?? string.Empty,
            GroupObjectFilter = ((BaseLdapConfiguration)information).GroupObjectFilter ?? string.Empty,
            GroupNameAttribute = ((BaseLdapConfiguration)information).GroupNameAttribute ?? string.Empty,
            GroupDescriptionAttribute = ((BaseLdapConfiguration)information).GroupDescriptionAttribute ?? string.Empty,
            GroupMembersAttribute = ((BaseLdapConfiguration)information).GroupMembersAttribute ?? string.Empty,
            UserMembershipAttribute = ((BaseLdapConfiguration)information).UserMembershipAttribute ?? string.Empty
        };
}
