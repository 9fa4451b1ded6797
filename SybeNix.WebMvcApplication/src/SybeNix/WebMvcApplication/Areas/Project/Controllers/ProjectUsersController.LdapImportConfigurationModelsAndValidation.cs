/*
 * Converts LDAP import configurations between the stored configuration object and the list and
 * edit view models, checks posted edit forms, and writes accepted values back. An edit form is
 * filled from either an existing configuration found by id or a newly made one. A post is checked
 * for required text, its enum fields are parsed, and those parsed values are passed to the apply
 * step, which trims and copies everything onto the configuration. Port 389 and page size 1000 are
 * used as defaults whenever the stored or posted number is zero or negative. Two endpoints for
 * LDAP role rules hand their work to a shared render method.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectUsersController : ProjectMvcBaseController
{
	/// <summary>
	/// Builds the summary row for a list: the import modes become localized labels, and the
	/// selected groups and users are shown only as counts.
	/// </summary>
	private static ProjectUserLdapImportConfigurationViewModel CreateLdapImportConfigurationViewModel(UserLdapImportConfiguration configuration)
	{
		ProjectUserLdapImportConfigurationViewModel result = new ProjectUserLdapImportConfigurationViewModel
		{
			UniqueId = configuration.UniqueID.ToString()
		};
		result.Name = configuration.Name ?? string.Empty;
		result.LdapServer = configuration.LdapServer ?? string.Empty;
		result.LdapPort = configuration.LdapPort;
		result.LdapBaseDN = configuration.LdapBaseDN ?? string.Empty;
		result.GroupImportMode = FormatLdapImportMode(configuration.ImportGroupMode);
		result.UserImportMode = FormatLdapImportMode(configuration.ImportUserMode);
		result.SelectedGroupCount = configuration.SelectedGroupIDs.Count;
		result.SelectedUserCount = configuration.SelectedUserIDs.Count;
		ProjectUserLdapImportConfigurationViewModel viewModel = result;
		// If GetEnumDescription returns null, the plain enum name is used, so the role column is
		// never null.
		viewModel.ImportToGroupRole = StringHelper.GetEnumDescription(configuration.ImportToGroupRole, true) ?? configuration.ImportToGroupRole.ToString();
		result.DefaultForNewUserIsActive = configuration.DefaultForNewUserIsActive;
		result.ConnectUsersWithGroups = configuration.ConnectUsersWithGroups;
		result.DeactivateNotFoundUsers = configuration.DeactivateNotFoundUsers;
		result.DisconnectUsersFromNonMemberGroups = configuration.DisconnectUsersFromNonMemberGroups;
		return result;
	}

	/// <summary>
	/// Builds the edit form. For a new configuration the UniqueId is left empty. The stored
	/// password is never copied into the model; HasLdapPassword only reports that one exists,
	/// either from the stored value or from passwordPresent. A port or page size of zero or less is
	/// shown as 389 or 1000. The id lists are copied with ToList, so changes to the form lists do
	/// not touch the configuration.
	/// </summary>
	private static ProjectUserLdapImportConfigurationEditViewModel CreateLdapImportConfigurationEditViewModel(UserLdapImportConfiguration configuration, bool isNewConfiguration = false, bool passwordPresent = false)
	{
		return new ProjectUserLdapImportConfigurationEditViewModel
		{
			UniqueId = (isNewConfiguration ? string.Empty : configuration.UniqueID.ToString()),
			Name = (configuration.Name ?? string.Empty),
			DirectoryType = configuration.DirectoryType.ToString(),
			AuthenticationType = FormatAuthenticationType(configuration.AuthenticationType),
			LdapServer = (configuration.LdapServer ?? string.Empty),
			LdapPort = ((configuration.LdapPort <= 0) ? 389 : configuration.LdapPort),
			LdapBaseDN = (configuration.LdapBaseDN ?? string.Empty),
			LdapAdditionalGroupDN = (configuration.LdapAdditionalGroupDN ?? string.Empty),
			LdapAdditionalUserDN = (configuration.LdapAdditionalUserDN ?? string.Empty),
			LdapUserName = (configuration.LdapUserName ?? string.Empty),
			HasLdapPassword = passwordPresent || !string.IsNullOrEmpty(configuration.LdapPassword),
			UsePagedResults = configuration.UsePagedResults,
			PagedResultsSize = ((configuration.PagedResultsSize <= 0) ? 1000 : configuration.PagedResultsSize),
			UseADImpersonation = configuration.UseADImpersonation,
			ADImpersonationDomain = (configuration.ADImpersonationDomain ?? string.Empty),
			ADAllowUnknownUsersToLogin = configuration.ADAllowUnknownUsersToLogin,
			DefaultForNewUserIsActive = configuration.DefaultForNewUserIsActive,
			DefaultForNewUserAllowImplicitWindowsUserLogin = configuration.DefaultForNewUserAllowImplicitWindowsUserLogin,
			DeactivateNotFoundUsers = configuration.DeactivateNotFoundUsers,
			DisconnectUsersFromNonMemberGroups = configuration.DisconnectUsersFromNonMemberGroups,
			ConnectUsersWithGroups = configuration.ConnectUsersWithGroups,
			ConnectAndDisconnectOnlyNewlyImportedUsers = configuration.ConnectAndDisconnectOnlyNewlyImportedUsers,
			ImportToUserUICategoryName = (configuration.ImportToUserUICategoryName ?? string.Empty),
			ImportToGroupUICategoryName = (configuration.ImportToGroupUICategoryName ?? string.Empty),
			ImportToGroupRole = configuration.ImportToGroupRole.ToString(),
			ImportGroupMode = configuration.ImportGroupMode.DeclaredName(),
			ImportUserMode = configuration.ImportUserMode.DeclaredName(),
			SelectedGroupIds = configuration.SelectedGroupIDs.ToList(),
			SelectedUserIds = configuration.SelectedUserIDs.ToList(),
			UserMembershipLookupKind = configuration.UserMembershipLookupKind.DeclaredName(),
			UserObjectClass = (configuration.UserObjectClass ?? string.Empty),
			UserObjectFilter = (configuration.UserObjectFilter ?? string.Empty),
			UserNameAttribute = (configuration.UserNameAttribute ?? string.Empty),
			UserNameRdnAttribute = (configuration.UserNameRdnAttribute ?? string.Empty),
			UserFirstNameAttribute = (configuration.UserFirstNameAttribute ?? string.Empty),
			UserLastNameAttribute = (configuration.UserLastNameAttribute ?? string.Empty),
			UserDisplayNameAttribute = (configuration.UserDisplayNameAttribute ?? string.Empty),
			UserEMailAttribute = (configuration.UserEMailAttribute ?? string.Empty),
			UserPasswordAttribute = (configuration.UserPasswordAttribute ?? string.Empty),
			GroupObjectClass = (configuration.GroupObjectClass ?? string.Empty),
			GroupObjectFilter = (configuration.GroupObjectFilter ?? string.Empty),
			GroupNameAttribute = (configuration.GroupNameAttribute ?? string.Empty),
			GroupDescriptionAttribute = (configuration.GroupDescriptionAttribute ?? string.Empty),
			GroupMembersAttribute = (configuration.GroupMembersAttribute ?? string.Empty),
			UserMembershipAttribute = (configuration.UserMembershipAttribute ?? string.Empty)
		};
	}

	/// <summary>
	/// Starts from the collection's factory, then sets the port, page size and group role, so a new
	/// form opens with these values.
	/// </summary>
	private static UserLdapImportConfiguration CreateNewLdapImportConfiguration(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
	{
		UserLdapImportConfiguration result = project.Settings.LdapImportConfigurations.FactoryNewConfiguration();
		result.LdapPort = 389;
		result.PagedResultsSize = 1000;
		// Users imported through a new configuration get the Admin group role unless the form
		// changes it.
		result.ImportToGroupRole = UserRole.Admin;
		return result;
	}

	/// <summary>
	/// Maps each known import mode to its localized label. Any other value falls back to
	/// DeclaredName, so an unmapped mode still shows text.
	/// </summary>
	private static string FormatLdapImportMode(UserLdapImportMode mode)
	{
		return mode switch
		{
			UserLdapImportMode.All => WebUiRes.UiImportAll_Manual,
			UserLdapImportMode.IncludeSelected => WebUiRes.UiImportSelectedOnly_Manual,
			UserLdapImportMode.ExcludeSelected => WebUiRes.UiImportExceptSelected_Manual,
			UserLdapImportMode.None => WebUiRes.UiImportNone_Manual,
			_ => mode.DeclaredName(),
		};
	}

	/// <summary>
	/// Returns null when the id text is null, empty or not a valid Guid, without touching the
	/// collection. Otherwise the result is whatever GetByUniqueID returns for that id.
	/// </summary>
	private static UserLdapImportConfiguration? GetLdapImportConfiguration(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string? uniqueIdText)
	{
		if (!Guid.TryParse(uniqueIdText, out var uniqueId))
		{
			return null;
		}

		return project.Settings.LdapImportConfigurations.GetByUniqueID(uniqueId);
	}

	/// <summary>
	/// Writes the flags value as an invariant decimal number, so combined flags survive the round
	/// trip. For example, flags 1 and 64 become "65".
	/// </summary>
	private static string FormatAuthenticationType(System.DirectoryServices.AuthenticationTypes authenticationType)
	{
		return ((int)authenticationType).ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Tries the invariant integer form first, which matches FormatAuthenticationType. The cast
	/// keeps the number as it is, combined flags included. If that fails, enum names are tried with
	/// exact case, such as "Secure" or "Secure, Signing". Null fails both parses.
	/// </summary>
	private static bool TryParseAuthenticationType(string? value, out System.DirectoryServices.AuthenticationTypes authenticationType)
	{
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var numericValue))
		{
			authenticationType = (System.DirectoryServices.AuthenticationTypes)numericValue;
			return true;
		}

		return Enum.TryParse(value, ignoreCase: false, out authenticationType);
	}

	/// <summary>
	/// Returns a localized error message, or null when every value parsed. The out values are set
	/// to default first, so each one is assigned on every return path. The parses stop at the first
	/// failure, and any later outputs keep their defaults. The caller must use the outputs only
	/// when the result is null.
	/// </summary>
	private static string? TryReadLdapImportConfigurationRequestValues(
		ProjectUserLdapImportConfigurationEditViewModel request,
		out DirectoryType directoryType,
		out System.DirectoryServices.AuthenticationTypes authenticationType,
		out UserMembershipLookupKind userMembershipLookupKind,
		out UserLdapImportMode importGroupMode,
		out UserLdapImportMode importUserMode,
		out UserRole importToGroupRole)
	{
		authenticationType = default;
		userMembershipLookupKind = default;
		importGroupMode = default;
		importUserMode = default;
		importToGroupRole = default;
		// directoryType is not pre-set because TryParse always assigns it. Parsing to NotSet gets
		// its own message instead of the generic one.
		if (!Enum.TryParse(request.DirectoryType, ignoreCase: false, out directoryType) || directoryType == DirectoryType.NotSet)
		{
			return WebUiRes.UiSelectADirectoryTypeForTheActiveDirectoryImport_Manual;
		}

		if (!TryParseAuthenticationType(request.AuthenticationType, out authenticationType))
		{
			return WebUiRes.UiFillAllRequiredActiveDirectoryImportFields_Manual;
		}

		// Names must match exactly in case, so the enum strings sent to the form have to come back
		// unchanged.
		if (!Enum.TryParse(request.UserMembershipLookupKind, ignoreCase: false, out userMembershipLookupKind)
			|| !Enum.TryParse(request.ImportGroupMode, ignoreCase: false, out importGroupMode)
			|| !Enum.TryParse(request.ImportUserMode, ignoreCase: false, out importUserMode)
			|| !Enum.TryParse(request.ImportToGroupRole, ignoreCase: false, out importToGroupRole))
		{
			return WebUiRes.UiFillAllRequiredActiveDirectoryImportFields_Manual;
		}

		return null;
	}

	/// <summary>
	/// Saving requires a name, while browsing does not. Otherwise the two requests go through the
	/// same checks.
	/// </summary>
	private static string? ValidateLdapImportConfigurationSaveRequest(ProjectUserLdapImportConfigurationSaveRequest request)
	{
		return ValidateLdapImportConfigurationRequest(request, requireName: true);
	}

	private static string? ValidateLdapImportConfigurationBrowseRequest(ProjectUserLdapImportBrowseRequest request)
	{
		return ValidateLdapImportConfigurationRequest(request, requireName: false);
	}

	private static string? ValidateLdapImportConfigurationRequest(ProjectUserLdapImportConfigurationEditViewModel request, bool requireName)
	{
		// Whitespace-only text counts as missing. The additional DNs, bind user name,
		// impersonation domain and category names are not checked here, so they may be blank.
		bool missingRequiredFields =
			(requireName && string.IsNullOrWhiteSpace(request.Name))
			|| string.IsNullOrWhiteSpace(request.LdapServer)
			|| string.IsNullOrWhiteSpace(request.LdapBaseDN)
			|| string.IsNullOrWhiteSpace(request.UserObjectClass)
			|| string.IsNullOrWhiteSpace(request.UserObjectFilter)
			|| string.IsNullOrWhiteSpace(request.UserNameAttribute)
			|| string.IsNullOrWhiteSpace(request.UserNameRdnAttribute)
			|| string.IsNullOrWhiteSpace(request.UserFirstNameAttribute)
			|| string.IsNullOrWhiteSpace(request.UserLastNameAttribute)
			|| string.IsNullOrWhiteSpace(request.UserDisplayNameAttribute)
			|| string.IsNullOrWhiteSpace(request.UserEMailAttribute)
			|| string.IsNullOrWhiteSpace(request.UserPasswordAttribute)
			|| string.IsNullOrWhiteSpace(request.GroupObjectClass)
			|| string.IsNullOrWhiteSpace(request.GroupObjectFilter)
			|| string.IsNullOrWhiteSpace(request.GroupNameAttribute)
			|| string.IsNullOrWhiteSpace(request.GroupDescriptionAttribute)
			|| string.IsNullOrWhiteSpace(request.GroupMembersAttribute)
			|| string.IsNullOrWhiteSpace(request.UserMembershipAttribute);
		if (missingRequiredFields)
		{
			return WebUiRes.UiFillAllRequiredActiveDirectoryImportFields_Manual;
		}

		// The directory type is compared as its exact enum name, so an Active Directory request
		// that uses impersonation must also give a domain.
		bool impersonationDomainMissing = request.DirectoryType == DirectoryType.ActiveDirectory.ToString() && request.UseADImpersonation && string.IsNullOrWhiteSpace(request.ADImpersonationDomain);
		if (impersonationDomainMissing)
		{
			return WebUiRes.UiTheActiveDirectoryImpersonationDomainIsRequired_Manual;
		}

		return null;
	}

	/// <summary>
	/// Copies a posted form onto the configuration, trimming text fields and turning null text into
	/// an empty string. The enum values come in already parsed from
	/// TryReadLdapImportConfigurationRequestValues, not read again from the request.
	/// </summary>
	private static void ApplyLdapImportConfigurationSaveRequest(
		UserLdapImportConfiguration configuration,
		ProjectUserLdapImportConfigurationSaveRequest request,
		DirectoryType directoryType,
		System.DirectoryServices.AuthenticationTypes authenticationType,
		UserMembershipLookupKind userMembershipLookupKind,
		UserLdapImportMode importGroupMode,
		UserLdapImportMode importUserMode,
		UserRole importToGroupRole)
	{
		configuration.Name = TrimText(request.Name);
		configuration.DirectoryType = directoryType;
		configuration.AuthenticationType = authenticationType;
		configuration.LdapServer = TrimText(request.LdapServer);
		configuration.LdapPort = ((request.LdapPort <= 0) ? 389 : request.LdapPort);
		configuration.LdapBaseDN = TrimText(request.LdapBaseDN);
		configuration.LdapAdditionalGroupDN = TrimText(request.LdapAdditionalGroupDN);
		configuration.LdapAdditionalUserDN = TrimText(request.LdapAdditionalUserDN);
		configuration.LdapUserName = TrimText(request.LdapUserName);
		// The edit form never holds the current password, so it is overwritten only when
		// ChangeLdapPassword is set; otherwise the stored one is kept. An empty posted password
		// clears it. The password is not trimmed.
		if (request.ChangeLdapPassword)
		{
			configuration.LdapPassword = request.LdapPassword ?? string.Empty;
		}

		configuration.UsePagedResults = request.UsePagedResults;
		configuration.PagedResultsSize = ((request.PagedResultsSize <= 0) ? 1000 : request.PagedResultsSize);
		// Impersonation is turned off for every directory type except Active Directory, whatever
		// the form says. The domain text is still stored.
		configuration.UseADImpersonation = directoryType == DirectoryType.ActiveDirectory && request.UseADImpersonation;
		configuration.ADImpersonationDomain = TrimText(request.ADImpersonationDomain);
		configuration.ADAllowUnknownUsersToLogin = request.ADAllowUnknownUsersToLogin;
		configuration.DefaultForNewUserIsActive = request.DefaultForNewUserIsActive;
		configuration.DefaultForNewUserAllowImplicitWindowsUserLogin = request.DefaultForNewUserAllowImplicitWindowsUserLogin;
		configuration.DeactivateNotFoundUsers = request.DeactivateNotFoundUsers;
		configuration.DisconnectUsersFromNonMemberGroups = request.DisconnectUsersFromNonMemberGroups;
		configuration.ConnectUsersWithGroups = request.ConnectUsersWithGroups;
		configuration.ConnectAndDisconnectOnlyNewlyImportedUsers = request.ConnectAndDisconnectOnlyNewlyImportedUsers;
		configuration.ImportToUserUICategoryName = TrimText(request.ImportToUserUICategoryName);
		configuration.ImportToGroupUICategoryName = TrimText(request.ImportToGroupUICategoryName);
		configuration.ImportToGroupRole = importToGroupRole;
		configuration.ImportGroupMode = importGroupMode;
		configuration.ImportUserMode = importUserMode;
		configuration.UserMembershipLookupKind = userMembershipLookupKind;
		// The selected id lists are cleared and refilled in place, so the configuration keeps the
		// same list objects.
		configuration.SelectedGroupIDs.Clear();
		configuration.SelectedGroupIDs.AddRange(NormalizeLdapIdentifierList(request.SelectedGroupIds));
		configuration.SelectedUserIDs.Clear();
		configuration.SelectedUserIDs.AddRange(NormalizeLdapIdentifierList(request.SelectedUserIds));
		configuration.UserObjectClass = TrimText(request.UserObjectClass);
		configuration.UserObjectFilter = TrimText(request.UserObjectFilter);
		configuration.UserNameAttribute = TrimText(request.UserNameAttribute);
		configuration.UserNameRdnAttribute = TrimText(request.UserNameRdnAttribute);
		configuration.UserFirstNameAttribute = TrimText(request.UserFirstNameAttribute);
		configuration.UserLastNameAttribute = TrimText(request.UserLastNameAttribute);
		configuration.UserDisplayNameAttribute = TrimText(request.UserDisplayNameAttribute);
		configuration.UserEMailAttribute = TrimText(request.UserEMailAttribute);
		configuration.UserPasswordAttribute = TrimText(request.UserPasswordAttribute);
		configuration.GroupObjectClass = TrimText(request.GroupObjectClass);
		configuration.GroupObjectFilter = TrimText(request.GroupObjectFilter);
		configuration.GroupNameAttribute = TrimText(request.GroupNameAttribute);
		configuration.GroupDescriptionAttribute = TrimText(request.GroupDescriptionAttribute);
		configuration.GroupMembersAttribute = TrimText(request.GroupMembersAttribute);
		configuration.UserMembershipAttribute = TrimText(request.UserMembershipAttribute);
	}

	/// <summary>
	/// Treats a null list as empty. Each entry is trimmed and blank entries are dropped; entries
	/// that differ only in case count as duplicates, and the first one seen is kept. For example,
	/// [" cn=A ", "CN=a", ""] becomes ["cn=A"].
	/// </summary>
	private static List<string> NormalizeLdapIdentifierList(IEnumerable<string> values)
	{
		return (values ?? Array.Empty<string>()).Select(TrimText).Where((string value) => !string.IsNullOrWhiteSpace(value)).Distinct(StringComparer.OrdinalIgnoreCase)
			.ToList();
	}

	/// <summary>
	/// Null becomes an empty string, so the stored text fields are never null after a save.
	/// </summary>
	private static string TrimText(string? value)
	{
		return value?.Trim() ?? string.Empty;
	}

	/// <summary>
	/// Shows the role rules for one configuration using the "load" operation and no entry to
	/// remove. Responses are never cached or stored.
	/// </summary>
	[HttpGet("ldap-role-rules")]
	[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
	public async Task<IActionResult> LdapRoleRules(Guid configurationId)
	{
		IActionResult result = await RenderLdapRoleRules(new LdapRoleRulesForm { ConfigurationId = configurationId }, "load", null);
		return result;
	}

	/// <summary>
	/// Handles every form post for role rules. The operation defaults to "save", and removeId is
	/// passed through for remove operations. The request body is limited to 1 MiB and needs a valid
	/// antiforgery token.
	/// </summary>
	[HttpPost("ldap-role-rules")]
	[ValidateAntiForgeryToken]
	[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
	[RequestSizeLimit(1048576L)]
	public async Task<IActionResult> SaveLdapRoleRules(LdapRoleRulesForm form, string operation = "save", Guid? removeId = null)
	{
		IActionResult result = await RenderLdapRoleRules(form, operation, removeId);
		return result;
	}
}
