using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Core.Data;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;

/// <summary>
/// Returned to the client after the import has been executed.
/// </summary>
public sealed class UserLdapImportResultInfo
{
	// ReSharper disable once UnusedMember.Global
	public int NewImportedGroupCount { get; internal set; }

	// ReSharper disable once UnusedMember.Global
	public int UpdatedGroupCount { get; internal set; }
	public int NewImportedUserCount { get; internal set; }
	public int UpdatedUserCount { get; internal set; }
	public int DeactivateNotFoundUserCount { get; internal set; }
	public int DisconnectUsersFromNonMemberGroupsCount { get; internal set; }
	public int ConnectUsersWithGroupCount { get; internal set; }
}

/// <summary>Evaluates Application ingestion rules against User LDAP import attributes.</summary>
public static class UserLdapRoleRuleEvaluator
{
	public const int MaximumRules = 50;

	public static void Validate(IReadOnlyList<UserLdapRoleRule>? rules)
	{
		// Rejects a null list, more than 50 rules, any null entry, or repeated Ids, because later
		// lookups by rule Id rely on one rule per Id. An empty list passes.
		if ((rules == null) || (rules.Count > MaximumRules) || rules.Any(static r => r == null) || rules.Select(static r => r.Id).Distinct().Count() != rules.Count)
			throw new UserLdapRoleRuleException("InvalidRules");

		foreach (UserLdapRoleRule rule in rules)
		{
			// Each rule needs a non-empty Id, an attribute name of at most 100 characters that
			// starts with a letter and holds only letters, digits and hyphens, a non-blank value
			// of at most 1000 characters and a non-blank group name of at most 200 characters. Its
			// role must be a defined value other than None.
			if ((rule.Id == Guid.Empty) || string.IsNullOrWhiteSpace(rule.AttributeName) || (rule.AttributeName.Length > 100) ||
			    !Regex.IsMatch(rule.AttributeName, @"^[a-zA-Z][a-zA-Z0-9-]*$", RegexOptions.CultureInvariant) ||
			    string.IsNullOrWhiteSpace(rule.EqualsValue) || (rule.EqualsValue.Length > 1000) || string.IsNullOrWhiteSpace(rule.GroupName) || (rule.GroupName.Length > 200) ||
			    !Enum.IsDefined(rule.Role) || rule.Role == UserRole.None)
				throw new UserLdapRoleRuleException("InvalidRule");
		}
	}

	/// <summary>
	/// The attribute name is compared ignoring case, but the value must match exactly and
	/// ordinally, so "Admin" does not match "admin". A disabled rule never matches. A rule also
	/// matches when any one of the attribute's several values is equal.
	/// </summary>
	public static bool Matches(UserLdapRoleRule rule, IReadOnlyDictionary<string, string[]> attributes) => rule.Enabled && attributes.Any(pair =>
		string.Equals(pair.Key, rule.AttributeName, StringComparison.OrdinalIgnoreCase) &&
		pair.Value.Any(value => string.Equals(value, rule.EqualsValue, StringComparison.Ordinal)));
}

/// <summary>Sanitized persisted LDAP ingestion rule.</summary>
public sealed record UserLdapRoleRule(Guid Id, bool Enabled, string AttributeName, string EqualsValue, UserRole Role, string GroupName);

/// <summary>Automatically created Application group target for an ingestion rule.</summary>
public sealed record UserLdapRoleRuleView(UserLdapRoleRule Rule, int? GroupId, bool Applied);

/// <summary>Concurrency snapshot sent to UI clients for optimistic saves.</summary>
public sealed record UserLdapRoleRuleSnapshot(Guid ConfigurationId, string Revision, IReadOnlyList<UserLdapRoleRuleView> Rules);

/// <summary>One internal user's preview of Application group changes.</summary>
public sealed record UserLdapRoleRuleUserPreview(int UserId, string DisplayName, IReadOnlyList<Guid> MatchingRuleIds, IReadOnlyList<int> GroupsToAdd, IReadOnlyList<int> GroupsToRemove);

/// <summary>Server-side preview returned from saved configuration and LDAP attributes.</summary>
public sealed record UserLdapRoleRulePreview(Guid ConfigurationId, string Revision, IReadOnlyList<UserLdapRoleRuleUserPreview> Users);

/// <summary>Validation error carrying an immutable code for localized client presentation.</summary>
public sealed class UserLdapRoleRuleException(string code) : InvalidOperationException(code)
{
	private static readonly System.Resources.ResourceManager Resources = new(
		"SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import.LdapRoleRuleResources",
		typeof(UserLdapRoleRuleException).Assembly);
	/// <summary>
	/// Falls back to the code itself when the resource has no entry for it, so a caller always gets
	/// non-null text.
	/// </summary>
	internal static string Text(string code) => Resources.GetString(code) ?? code;
	public string Code { get; } = code;
}
