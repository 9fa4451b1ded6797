/*
 * Declares the view models the project user-management pages show and the request objects those
 * pages send back. They cover per-user bug tracker settings, MCP API keys, per-user project
 * settings, user activation and passwords, dynamic attributes, user groups and their members, and
 * LDAP import configurations. Secrets only go one way: the view models expose Has...Password
 * flags, while the save requests carry a password with a Change...Password flag beside it. The
 * LDAP edit, save and browse types form an inheritance chain, so a field added to the edit model
 * also appears in both requests.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

/// <summary>
/// Holds the user's own project id and advanced settings next to separate effective ones. The type
/// does not link the two, so code that fills this model must set each pair itself.
/// </summary>
public sealed class ProjectUserBugTrackerConfigurationViewModel
{
    public int UserId { get; set; }
    public string UserName { get; set; } = string.Empty;
    public int BugTrackerProjectId { get; set; }
    public int BugTrackerEffectiveProjectId { get; set; }
    public string BugTrackerSummaryText { get; set; } = string.Empty;
    public string BugTrackerUserName { get; set; } = string.Empty;
    /// <summary>
    /// Only whether a password is stored is exposed. No property here holds a bug tracker password,
    /// so none reaches the page through this model.
    /// </summary>
    public bool HasBugTrackerPassword { get; set; }
    public string BugTrackerAuthorUserName { get; set; } = string.Empty;
    public bool HasBugTrackerAuthorPassword { get; set; }
    public List<Areas.Project.ViewModels.TestLibrary.TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerAdvancedSettings { get; set; } = new();
    public List<Areas.Project.ViewModels.TestLibrary.TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerEffectiveAdvancedSettings { get; set; } = new();
    public List<string> BugTrackerSupportedAdvancedSettingNames { get; set; } = new();
}

public sealed class ProjectUserBugTrackerConfigurationSaveRequest
{
    public int UserId { get; set; }
    public int BugTrackerProjectId { get; set; }
    public string? BugTrackerUserName { get; set; }
    public string? BugTrackerPassword { get; set; }
    /// <summary>
    /// Each password is paired with its own Change flag. The page model never holds the stored
    /// password, so this flag is the request's only way to mark BugTrackerPassword as a deliberate
    /// new value rather than an empty field.
    /// </summary>
    public bool ChangeBugTrackerPassword { get; set; }
    public string? BugTrackerAuthorUserName { get; set; }
    public string? BugTrackerAuthorPassword { get; set; }
    public bool ChangeBugTrackerAuthorPassword { get; set; }
    public List<Areas.Project.ViewModels.TestLibrary.TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerAdvancedSettings { get; set; } = new();
}

public sealed class ProjectUserBugTrackerConfigurationListValuesRequest
{
    public int UserId { get; set; }
    public int BugTrackerProjectId { get; set; }
    public string? SettingKey { get; set; }
    public List<Areas.Project.ViewModels.TestLibrary.TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerAdvancedSettings { get; set; } = new();

    // The names the user controller reads these values by.
    public int ProjectId => BugTrackerProjectId;
    /// <summary>
    /// These aliases are read-only and have no backing fields, so they return whatever
    /// BugTrackerProjectId and SettingKey hold at the moment they are read.
    /// </summary>
    public string? FieldName => SettingKey;
    /// <summary>
    /// Returns the same list instance as BugTrackerAdvancedSettings rather than a copy, so adding
    /// an item through either name changes both.
    /// </summary>
    public List<Areas.Project.ViewModels.TestLibrary.TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings => BugTrackerAdvancedSettings;
}

public sealed class ProjectUserCreateMcpApiKeyRequest
{
    public int UserId { get; set; }
    public string? Label { get; set; }
    /// <summary>
    /// Nullable, so a key can be asked for with no expiry. The Utc suffix is the only hint of the
    /// time zone, because DateTime itself does not enforce a Kind.
    /// </summary>
    public DateTime? ExpiresAtUtc { get; set; }
}

public sealed class ProjectUserMcpApiKeyMutationRequest
{
    public int UserId { get; set; }
    /// <summary>
    /// Key ids are strings, unlike the int user id, and may be null.
    /// </summary>
    public string? KeyId { get; set; }
}

/// <summary>
/// Describes either one user or several: UserId and UserName cover a single user, and UserIds,
/// IsMultiUser and SelectedUserCount cover a selection. SelectedUserCount is not computed from
/// UserIds.Count, so the two are set separately.
/// </summary>
public sealed class ProjectUserProjectSettingsViewModel
{
    public int UserId { get; set; }
    public List<int> UserIds { get; set; } = new();
    public string UserName { get; set; } = string.Empty;
    public bool IsMultiUser { get; set; }
    public int SelectedUserCount { get; set; }
    public bool CanChangePassword { get; set; }
    public List<ProjectUserProjectSettingItemViewModel> Settings { get; set; } = new();
}

public sealed class ProjectUserProjectSettingsLoadRequest
{
    public List<int> UserIds { get; set; } = new();
}

/// <summary>
/// Carries both UserId and UserIds, like the view model. Each setting is a key with a plain bool,
/// and a key listed twice in Settings is not merged here.
/// </summary>
public sealed class ProjectUserProjectSettingsSaveRequest
{
    public int UserId { get; set; }
    public List<int> UserIds { get; set; } = new();
    public List<ProjectUserProjectSettingSaveValue> Settings { get; set; } = new();
}

public sealed class ProjectUserProjectSettingSaveValue
{
    public string Key { get; set; } = string.Empty;
    public bool Value { get; set; }
}

public sealed class ProjectUserSetActiveRequest
{
    public int Id { get; set; }
    public bool IsActive { get; set; }
}

public sealed class ProjectUserSetPasswordRequest
{
    public int Id { get; set; }
    public string? NewPassword { get; set; }
}

public sealed class ProjectUserDynamicAttributeSaveValue
{
    public int Id { get; set; }
    public string? Value { get; set; }
}

/// <summary>
/// Name, UICategoryName, Role, RoleCaption, Source and AdditionalCssClass have no initializer, so
/// they start as null even though their types are non-nullable. Only ImportConfigurationId and
/// InformationItems start non-null.
/// </summary>
public sealed class ProjectUserGroupInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string UICategoryName { get; set; }
    public string Role { get; set; }
    public string RoleCaption { get; set; }
    public bool IsActive { get; set; }
    public bool IsLdapGroup { get; set; }
    public string ImportConfigurationId { get; set; } = string.Empty;
    public int UsersCount { get; set; }
    public string Source { get; set; }
    public string AdditionalCssClass { get; set; }
    public List<ProjectUserGroupInformationItemViewModel> InformationItems { get; set; } = new();
    /// <summary>
    /// Computed on each read, so it is false for the initial empty list. It throws if
    /// InformationItems has been set to null.
    /// </summary>
    public bool HasInformationItems => InformationItems.Count > 0;
    public bool CanDelete { get; set; }
}

public sealed class ProjectUserGroupRoleOptionViewModel
{
    public string Value { get; set; }
    public string Text { get; set; }
}

/// <summary>
/// Every string property here has no initializer and starts as null until it is set.
/// </summary>
public sealed class ProjectUserGroupMemberInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string SamName { get; set; }
    public string EMail { get; set; }
    public string UICategoryName { get; set; }
    public bool IsActive { get; set; }
    public bool IsLdapUser { get; set; }
    public string Source { get; set; }
    public string AdditionalCssClass { get; set; }
    public bool CanRemove { get; set; }
    public bool CanDelete { get; set; }
}

public sealed class ProjectUserGroupSaveRequest
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string UICategoryName { get; set; }
    /// <summary>
    /// Role is a plain string here, while the LDAP role rules use the UserRole enum.
    /// </summary>
    public string Role { get; set; }
    public string? ImportConfigurationId { get; set; }
    /// <summary>
    /// Defaults to true, so a request whose IsActive is never assigned describes an active group.
    /// </summary>
    public bool IsActive { get; set; } = true;
}

public sealed class ProjectUserGroupMembersMutationRequest
{
    public int GroupId { get; set; }
    /// <summary>
    /// Starts as an empty list, so a request with no users carries zero ids rather than null.
    /// </summary>
    public List<int> UserIds { get; set; } = new();
}

/// <summary>
/// A summary shape: it holds counts of the selected groups and users instead of the id lists in the
/// edit model, and has no password field.
/// </summary>
public sealed class ProjectUserLdapImportConfigurationViewModel
{
    public string UniqueId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string LdapServer { get; set; } = string.Empty;
    public int LdapPort { get; set; }
    public string LdapBaseDN { get; set; } = string.Empty;
    public string GroupImportMode { get; set; } = string.Empty;
    public string UserImportMode { get; set; } = string.Empty;
    public string ImportToGroupRole { get; set; } = string.Empty;
    public int SelectedGroupCount { get; set; }
    public int SelectedUserCount { get; set; }
    public bool DefaultForNewUserIsActive { get; set; }
    public bool ConnectUsersWithGroups { get; set; }
    public bool DeactivateNotFoundUsers { get; set; }
    public bool DisconnectUsersFromNonMemberGroups { get; set; }
}
/// <summary>
/// Identifies a configuration by UniqueId alone. The id is nullable here, while the view models
/// default it to an empty string.
/// </summary>
public sealed class ProjectUserLdapImportRunRequest
{
    public string? UniqueId { get; set; }
}

/// <summary>
/// Has the same single nullable UniqueId as ProjectUserLdapImportRunRequest; the two types differ
/// only in name.
/// </summary>
public sealed class ProjectUserLdapImportConfigurationActionRequest
{
    public string? UniqueId { get; set; }
}

/// <summary>
/// Not sealed because the save request derives from it and the browse request derives from that, so
/// every field here is also a field of both requests. LdapPort and PagedResultsSize default to 0
/// and all strings to empty.
/// </summary>
public class ProjectUserLdapImportConfigurationEditViewModel
{
    public string UniqueId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string DirectoryType { get; set; } = string.Empty;
    public string AuthenticationType { get; set; } = string.Empty;
    public string LdapServer { get; set; } = string.Empty;
    public int LdapPort { get; set; }
    /// <summary>
    /// Only a flag for the stored LDAP password; the password itself is added by the derived save
    /// request.
    /// </summary>
    public bool HasLdapPassword { get; set; }
    public string LdapBaseDN { get; set; } = string.Empty;
    public string LdapAdditionalGroupDN { get; set; } = string.Empty;
    public string LdapAdditionalUserDN { get; set; } = string.Empty;
    public string LdapUserName { get; set; } = string.Empty;
    public bool UsePagedResults { get; set; }
    public int PagedResultsSize { get; set; }
    public bool UseADImpersonation { get; set; }
    public string ADImpersonationDomain { get; set; } = string.Empty;
    public bool ADAllowUnknownUsersToLogin { get; set; }
    public string ImportToUserUICategoryName { get; set; } = string.Empty;
    public string ImportToGroupUICategoryName { get; set; } = string.Empty;
    public string ImportToGroupRole { get; set; } = string.Empty;
    public bool DefaultForNewUserIsActive { get; set; }
    public bool DefaultForNewUserAllowImplicitWindowsUserLogin { get; set; }
    public string ImportGroupMode { get; set; } = string.Empty;
    public string ImportUserMode { get; set; } = string.Empty;
    public bool DeactivateNotFoundUsers { get; set; }
    public bool DisconnectUsersFromNonMemberGroups { get; set; }
    public bool ConnectUsersWithGroups { get; set; }
    public bool ConnectAndDisconnectOnlyNewlyImportedUsers { get; set; }
    /// <summary>
    /// Selections are string ids. The summary model's SelectedGroupCount and SelectedUserCount are
    /// separate ints and are not derived from these lists.
    /// </summary>
    public List<string> SelectedGroupIds { get; set; } = new();
    public List<string> SelectedUserIds { get; set; } = new();
    public string UserMembershipLookupKind { get; set; } = string.Empty;
    public string UserObjectClass { get; set; } = string.Empty;
    public string UserObjectFilter { get; set; } = string.Empty;
    public string UserNameAttribute { get; set; } = string.Empty;
    public string UserNameRdnAttribute { get; set; } = string.Empty;
    public string UserFirstNameAttribute { get; set; } = string.Empty;
    public string UserLastNameAttribute { get; set; } = string.Empty;
    public string UserDisplayNameAttribute { get; set; } = string.Empty;
    public string UserEMailAttribute { get; set; } = string.Empty;
    public string UserPasswordAttribute { get; set; } = string.Empty;
    public string GroupObjectClass { get; set; } = string.Empty;
    public string GroupObjectFilter { get; set; } = string.Empty;
    public string GroupNameAttribute { get; set; } = string.Empty;
    public string GroupDescriptionAttribute { get; set; } = string.Empty;
    public string GroupMembersAttribute { get; set; } = string.Empty;
    public string UserMembershipAttribute { get; set; } = string.Empty;
}

/// <summary>
/// Adds the secret on top of the edit fields. ChangeLdapPassword marks LdapPassword as a deliberate
/// new value, because the edit model never holds the stored one.
/// </summary>
public class ProjectUserLdapImportConfigurationSaveRequest : ProjectUserLdapImportConfigurationEditViewModel
{
    public string? LdapPassword { get; set; }
    public bool ChangeLdapPassword { get; set; }
}

/// <summary>
/// Has no members of its own, so a browse request carries exactly the save request's fields, the
/// LDAP password and its flag included.
/// </summary>
public sealed class ProjectUserLdapImportBrowseRequest : ProjectUserLdapImportConfigurationSaveRequest
{
}

/// <summary>
/// Holds a subset of the edit model's fields: directory type, authentication, impersonation and the
/// attribute mappings, without server, credentials, import modes or selections. The names match the
/// edit model one for one, so values can be copied field by field.
/// </summary>
public sealed class ProjectUserLdapDirectoryDefaultViewModel
{
    public string DirectoryType { get; set; } = string.Empty;
    public string AuthenticationType { get; set; } = string.Empty;
    public bool UseADImpersonation { get; set; }
    public string UserMembershipLookupKind { get; set; } = string.Empty;
    public string UserObjectClass { get; set; } = string.Empty;
    public string UserObjectFilter { get; set; } = string.Empty;
    public string UserNameAttribute { get; set; } = string.Empty;
    public string UserNameRdnAttribute { get; set; } = string.Empty;
    public string UserFirstNameAttribute { get; set; } = string.Empty;
    public string UserLastNameAttribute { get; set; } = string.Empty;
    public string UserDisplayNameAttribute { get; set; } = string.Empty;
    public string UserEMailAttribute { get; set; } = string.Empty;
    public string UserPasswordAttribute { get; set; } = string.Empty;
    public string GroupObjectClass { get; set; } = string.Empty;
    public string GroupObjectFilter { get; set; } = string.Empty;
    public string GroupNameAttribute { get; set; } = string.Empty;
    public string GroupDescriptionAttribute { get; set; } = string.Empty;
    public string GroupMembersAttribute { get; set; } = string.Empty;
    public string UserMembershipAttribute { get; set; } = string.Empty;
}
