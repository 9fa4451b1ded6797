using System;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;

/// <summary>
/// Speichert die nach dem LDAP-Import ermittelte Gruppenzuordnung einer Regel.
/// </summary>
internal sealed record UserLdapRoleRuleState(UserLdapRoleRule Rule, int? GroupId, Guid? GroupUniqueId, bool Applied);
