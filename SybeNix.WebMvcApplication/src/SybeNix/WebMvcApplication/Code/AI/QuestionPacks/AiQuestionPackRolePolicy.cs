/*
 * Decides which AI question pack definitions a user may see or run. Filter collects the roles of
 * the user's active groups and passes them to FilterByRoles. FilterByRoles gives admin roles every
 * definition and otherwise maps roles to audiences. CanRun puts one definition through Filter.
 */
using RuntimeWebMain.AI.QuestionPacks;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.QuestionPacks;

public static class AiQuestionPackRolePolicy
{
    public static IReadOnlyList<AiQuestionPackDefinition> Filter(
        IEnumerable<AiQuestionPackDefinition> definitions,
        User? user)
    {
        ArgumentNullException.ThrowIfNull(definitions);
        ArgumentNullException.ThrowIfNull(user);

        // Roles from inactive groups are dropped. A user whose groups are all inactive gets an
        // empty set, and later no packs.
        HashSet<UserRole> roles = user.Groups
            .Cast<UserGroup>()
            .Where(group => group.IsActive)
            .Select(group => group.Role)
            .ToHashSet();

        return FilterByRoles(definitions, roles);
    }

    public static IReadOnlyList<AiQuestionPackDefinition> FilterByRoles(
        IEnumerable<AiQuestionPackDefinition> definitions,
        IReadOnlySet<UserRole> roles)
    {
        ArgumentNullException.ThrowIfNull(definitions);
        ArgumentNullException.ThrowIfNull(roles);

        if (roles.Contains(UserRole.TechnicalAdmin) || roles.Contains(UserRole.Admin))
        {
            return definitions.ToArray();
        }

        HashSet<AiQuestionPackAudience> audiences = [];
        if (roles.Contains(UserRole.DeveloperOrLead))
        {
            audiences.Add(AiQuestionPackAudience.Developer);
        }

        if (roles.Contains(UserRole.Tester))
        {
            audiences.Add(AiQuestionPackAudience.Tester);
        }

        if (roles.Contains(UserRole.ProjectManager))
        {
            audiences.Add(AiQuestionPackAudience.ProjectManager);
        }

        // A definition is kept if it lists at least one granted audience. For example, a Tester
        // sees a pack for Developer and Tester, but not a pack only for ProjectManager.
        return definitions
            .Where(definition => definition.Audiences.Any(audiences.Contains))
            .ToArray();
    }

    /// <summary>
    /// A null user throws here rather than yielding false.
    /// </summary>
    public static bool CanRun(AiQuestionPackDefinition definition, User? user) =>
        Filter([definition], user).Count == 1;
}
