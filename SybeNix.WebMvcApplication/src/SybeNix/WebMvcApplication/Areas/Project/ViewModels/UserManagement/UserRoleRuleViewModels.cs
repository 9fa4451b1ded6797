/*
 * Holds the form for editing the LDAP role rules of one import configuration, and a page model
 * that wraps the form with the configuration name, an optional snapshot and preview, and error or
 * info text. LdapRoleRuleInput converts between an editable row and UserLdapRoleRule.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

public sealed class LdapRoleRuleInput
{
    public Guid Id { get; set; }
    public bool Enabled { get; set; }
    public string AttributeName { get; set; } = "";
    public string EqualsValue { get; set; } = "";
    public UserRole Role { get; set; } = UserRole.Executor;
    public string GroupName { get; set; } = "";

    /// <summary>
    /// Passes the six values by position. AttributeName, EqualsValue and GroupName are all strings,
    /// so a change in the constructor's parameter order would swap them without a compile error.
    /// From copies the same six values back.
    /// </summary>
    public UserLdapRoleRule ToRule()
        => new(Id, Enabled, AttributeName, EqualsValue, Role, GroupName);

    public static LdapRoleRuleInput From(UserLdapRoleRule rule)
        => new()
        {
            Id = rule.Id,
            Enabled = rule.Enabled,
            AttributeName = rule.AttributeName,
            EqualsValue = rule.EqualsValue,
            Role = rule.Role,
            GroupName = rule.GroupName
        };
}

public sealed class LdapRoleRulesForm
{
    public Guid ConfigurationId { get; set; }
    public string Revision { get; set; } = "";
    public List<LdapRoleRuleInput> Rules { get; set; } = [];
}

public sealed class LdapRoleRulesViewModel
{
    public LdapRoleRulesForm Form { get; set; } = new();
    public string ConfigurationName { get; set; } = "";
    public UserLdapRoleRuleSnapshot? Snapshot { get; set; }
    public UserLdapRoleRulePreview? Preview { get; set; }
    public string? Error { get; set; }
    public string? Message { get; set; }
}
