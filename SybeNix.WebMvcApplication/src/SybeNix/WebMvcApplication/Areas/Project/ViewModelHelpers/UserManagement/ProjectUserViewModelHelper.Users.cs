/*
 * Maps users and groups to list rows, lists the selectable roles, and reads and writes a user's
 * bug-tracker settings through the grid provider of the host's bug-tracker module. The list rows
 * derive a source label from the LDAP flag and the import configuration. Their delete and remove
 * flags protect the current user, and for groups also imported or non-empty ones. The attribute
 * checks forward to the requirement detail helper. Value lists from the bug tracker are cleaned
 * and sorted before they reach the view.
 */
using System.ComponentModel;
using System.Reflection;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;

using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static partial class ProjectUserViewModelHelper
{
    /// <summary>
    /// The roles a group can carry, each once; roles hidden from selection are left out.
    /// </summary>
    public static List<ProjectUserGroupRoleOptionViewModel> CreateUserRoleOptions() =>
        Enum.GetValues<UserRole>()
            .Distinct()
            .Where(role => typeof(UserRole).GetField(role.ToString())?.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false)
            .Select(role => new ProjectUserGroupRoleOptionViewModel
            {
                Value = role.ToString(),
                Text = StringHelper.GetEnumDescription(role, true) ?? role.ToString()
            })
            .ToList();

    /// <summary>
    /// Object attributes are shown only when attributes and their tabs are enabled for the project.
    /// </summary>
    public static bool HasObjectAttributesSection(Project project) =>
        project.Settings.SettingsAttributeStyles.AttributesEnabled && project.Settings.SettingsAttributeStyles.AttributeTabsEnabled;

    /// <summary>
    /// This and the next member forward to the requirement detail helper, so object attributes of
    /// users follow the requirement rules.
    /// </summary>
    public static bool IsDirectUserObjectAttribute(IAttributeAware attributeAware, Attribute attribute) =>
        RequirementDetailViewModelHelper.IsDirectObjectAttribute(attributeAware, attribute);

    public static bool IsUserObjectAttributeStyleFieldAvailable(IAttributeAware attributeAware, AttributeStyleField field) =>
        RequirementDetailViewModelHelper.IsObjectAttributeStyleFieldAvailable(attributeAware, field);

    /// <summary>
    /// A LastLogin of DateTime.MinValue becomes null, so a user with no recorded login shows none.
    /// Null text fields become empty strings.
    /// </summary>
    public static ProjectUserInListViewModel ToInListViewModel(User user, User currentUser) =>
        new()
        {
            Id = user.ID,
            Name = user.NameIntelli,
            SamName = user.SamName ?? string.Empty,
            EMail = user.EMail ?? string.Empty,
            UICategoryName = user.UICategoryName ?? string.Empty,
            Roles = FormatRoles(user.Groups),
            IsActive = user.IsActive,
            AllowImplicitWindowsUserLogin = user.AllowImplicitWindowsUserLogin,
            UserGroupIds = user.Groups.Select(group => group.ID).ToArray(),
            IsLdapUser = user.IsLdapUser,
            Source = Source(user.IsLdapUser, user.ImportConfigurationID),
            LastLogin = user.LastLogin > DateTime.MinValue ? user.LastLogin : null,
            IsCurrentUser = user.ID == currentUser.ID,
            // Nobody deletes the own account.
            CanDelete = user.ID != currentUser.ID
        };

    /// <summary>
    /// Inactive members get the "inactive" CSS class, so the view can style them apart.
    /// </summary>
    public static ProjectUserGroupMemberInListViewModel ToGroupMemberInListViewModel(this User user, int currentUserId) =>
        new()
        {
            Id = user.ID,
            Name = user.NameIntelli,
            SamName = user.SamName ?? string.Empty,
            EMail = user.EMail ?? string.Empty,
            UICategoryName = user.UICategoryName ?? string.Empty,
            IsActive = user.IsActive,
            IsLdapUser = user.IsLdapUser,
            Source = Source(user.IsLdapUser, user.ImportConfigurationID),
            AdditionalCssClass = user.IsActive ? string.Empty : "inactive",
            // The current user can neither be removed from a group nor deleted.
            CanRemove = user.ID != currentUserId,
            CanDelete = user.ID != currentUserId
        };

    /// <summary>
    /// An empty import configuration is sent as an empty string rather than an all-zero GUID. Role
    /// holds the enum name and RoleCaption the group's display name.
    /// </summary>
    public static ProjectUserGroupInListViewModel ToInListViewModel(this UserGroup group, User currentUser) =>
        new()
        {
            Id = group.ID,
            Name = group.Name,
            UICategoryName = group.UICategoryName ?? string.Empty,
            Role = group.Role.ToString(),
            RoleCaption = group.RoleName,
            IsActive = group.IsActive,
            IsLdapGroup = group.IsLdapGroup,
            ImportConfigurationId = group.ImportConfigurationID == Guid.Empty ? string.Empty : group.ImportConfigurationID.ToString(),
            UsersCount = group.Users.Count,
            Source = Source(group.IsLdapGroup, group.ImportConfigurationID),
            AdditionalCssClass = group.IsActive ? string.Empty : "inactive",
            // Imported groups are maintained by their import, and a group is deleted only once empty.
            CanDelete = !group.IsLdapGroup && group.ImportConfigurationID == Guid.Empty && !group.HasUsers
        };

    /// <summary>
    /// Shows the direct project ID and advanced settings next to the effective ones that the
    /// provider resolves. The supported setting names drop blanks and case-insensitive duplicates
    /// (the first spelling is kept), then are sorted by current culture ignoring case.
    /// </summary>
    public static ProjectUserBugTrackerConfigurationViewModel CreateBugTrackerConfigurationViewModel(User user)
    {
        // The provider is created once and serves every field below.
        var provider = UserProvider(user);
        return new ProjectUserBugTrackerConfigurationViewModel
        {
            UserId = user.ID,
            UserName = user.NameIntelli,
            BugTrackerProjectId = TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(user),
            BugTrackerEffectiveProjectId = provider.LookupBugTrackerProjectID(),
            BugTrackerSummaryText = TestLibraryDetailViewModelHelper.CreateBugTrackerSummaryText(provider),
            BugTrackerUserName = provider.BugTrackerUserName ?? string.Empty,
            HasBugTrackerPassword = !string.IsNullOrEmpty(provider.BugTrackerPassword),
            BugTrackerAuthorUserName = provider.BugTrackerAuthorUserName ?? string.Empty,
            HasBugTrackerAuthorPassword = !string.IsNullOrEmpty(provider.BugTrackerAuthorPassword),
            BugTrackerAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(user),
            BugTrackerEffectiveAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(provider),
            BugTrackerSupportedAdvancedSettingNames = (provider.BugTrackerAdvancedSettings?.SupportedAdvancedSettingNames ?? [])
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .ToList()
        };
    }

    /// <summary>
    /// Passwords are written only when the request asks for a change; the caller stores the user.
    /// </summary>
    public static void ApplyBugTrackerConfiguration(User user, ProjectUserBugTrackerConfigurationSaveRequest request)
    {
        // The project ID and the advanced settings go through the settings helper first, and a
        // null settings list is stored as empty. The user names are trimmed, and null becomes
        // empty.
        var provider = UserProvider(user);
        TestLibraryBugTrackerSettingsHelper.StoreConfiguration(user, request.BugTrackerProjectId, request.BugTrackerAdvancedSettings ?? []);
        provider.BugTrackerUserName = request.BugTrackerUserName?.Trim() ?? string.Empty;
        provider.BugTrackerAuthorUserName = request.BugTrackerAuthorUserName?.Trim() ?? string.Empty;
        // An unset flag leaves the stored password as it is, whatever the request holds. A set
        // flag with a null password stores an empty string. Passwords are not trimmed.
        if (request.ChangeBugTrackerPassword)
        {
            provider.BugTrackerPassword = request.BugTrackerPassword ?? string.Empty;
        }

        if (request.ChangeBugTrackerAuthorPassword)
        {
            provider.BugTrackerAuthorPassword = request.BugTrackerAuthorPassword ?? string.Empty;
        }
    }

    /// <summary>
    /// Entries with both name and value blank are dropped; value and name stand in for each other.
    /// </summary>
    public static TestLibraryBugTrackerConfigurationListValuesResponse CreateBugTrackerListValuesResponse(string message, bool success, DorbevanListItem[] values) =>
        new()
        {
            IsSuccess = success,
            Message = message,
            Values = (values ?? [])
                .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
                .Select(x =>
                {
                    // Each side falls back on the other when null: Value null and Name "Bug" give
                    // "Bug" for both. Only null falls back, so an empty Value with a Name stays
                    // empty.
                    string value = x.Value ?? x.Name ?? string.Empty;
                    string name = x.Name ?? value;
                    // Name keeps the plain name, while Value and Text both hold the combined
                    // string, which also sets the sort order.
                    string text = BugTrackerHelper.CombineAdvancedSettingValue(name, value);
                    return new TestLibraryBugTrackerConfigurationListValueViewModel { Name = name, Value = text, Text = text };
                })
                .OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
                .ToList()
        };

    /// <summary>
    /// The cast requires the module to return a UserPropertyGridProvider for a user; any other type
    /// throws InvalidCastException.
    /// </summary>
    private static UserPropertyGridProvider UserProvider(User user) =>
        (UserPropertyGridProvider)user.Project.Context.Host.BugTrackerModule.GetPropertyGridProvider(user);

    /// <summary>
    /// LDAP wins over an import: an LDAP user with an import configuration still gives "ldap". Only
    /// a non-empty GUID without LDAP gives "import".
    /// </summary>
    private static string Source(bool isLdap, Guid importConfigurationId) =>
        isLdap ? "ldap" : importConfigurationId != Guid.Empty ? "import" : "local";
}
