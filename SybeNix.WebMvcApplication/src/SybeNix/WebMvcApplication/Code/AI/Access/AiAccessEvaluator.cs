/*
 * Decides, in a fixed order, whether a project user may use an AI action. The order is context and
 * active-user checks, the installation switch, installation login-name rules, the project switch,
 * and then project rules matched by user, active group or group role. It ends with the project
 * default and then the installation default. Missing scope settings fall back to built-in
 * defaults, and within one scope a matching deny rule beats a matching allow. The gateway path
 * only checks the administrator flag and the installation switch, and it throws instead of
 * returning a decision.
 */
using System.Globalization;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Execution;

namespace SybeNix.WebMvcApplication.Code.AI.Access;

/// <summary>
/// Allowed decisions always carry the Allowed reason, while each denial carries the reason naming
/// the check that stopped evaluation.
/// </summary>
public sealed record AiAccessDecision(bool IsAllowed, AiAccessReason Reason)
{
    public static AiAccessDecision Allow() => new(true, AiAccessReason.Allowed);

    public static AiAccessDecision Deny(AiAccessReason reason) => new(false, reason);
}

/// <summary>
/// The references under which a project user is stored in AI records and access rules.
/// </summary>
public sealed record AiAccessSubject(string ProjectReference, string ProjectUserReference, string LoginName);

public static class AiAccessSubjectReferences
{
    /// <summary>
    /// The unique ID is preferred in hyphenated "D" form, and the numeric ID is used only when the
    /// Guid is empty; for example, an empty Guid with id 42 yields "42".
    /// </summary>
    public static string ForProjectObject(Guid uniqueId, int id) =>
        uniqueId != Guid.Empty ? uniqueId.ToString("D") : id.ToString(CultureInfo.InvariantCulture);
}

/// <summary>
/// Decides whether a project user may use an AI action: the installation scope first (switch,
/// login-name rules, default), then the project scope (switch, user, group and role rules,
/// default, where Inherit defers to the installation default).
/// </summary>
public sealed class AiAccessEvaluator(IAiAccessStore store) : IAiExecutionAccessAuthorizer
{
    /// <summary>
    /// The login name is passed through the store's LoginName normalization before EvaluateAsync
    /// compares it with installation rules.
    /// </summary>
    public static AiAccessSubject CreateSubject(Project project, User user) =>
        new(project.UniqueIDAsString,
            AiAccessSubjectReferences.ForProjectObject(user.UniqueID, user.ID),
            SqlCeAiAccessStore.NormalizeSubject(AiAccessSubjectKind.LoginName, user.SamName));

    public async Task<AiAccessDecision> EvaluateAsync(
        Project project,
        User user,
        AiAccessAction action,
        bool requireActiveUser = true,
        CancellationToken cancellationToken = default)
    {
        // Enum.IsDefined rejects integers cast to AiAccessAction that name no member.
        if (project == null || user == null || !Enum.IsDefined(action))
            return AiAccessDecision.Deny(AiAccessReason.InvalidContext);
        // Passing requireActiveUser as false skips this check.
        if (requireActiveUser && !user.IsActive)
            return AiAccessDecision.Deny(AiAccessReason.UserInactive);

        AiAccessSubject subject = CreateSubject(project, user);
        // A store with no installation row still evaluates, using InstallationDefault.
        AiAccessScopeSettings installation = await store.GetScopeAsync(
            AiAccessScopeKind.Installation, AiAccessScopeSettings.InstallationScopeReference, cancellationToken)
            ?? AiAccessScopeSettings.InstallationDefault;
        if (!installation.IsEnabled)
            return AiAccessDecision.Deny(AiAccessReason.GlobalDisabled);

        IReadOnlyList<AiAccessRule> globalRules = await store.ListRulesAsync(
            AiAccessScopeKind.Installation, AiAccessScopeSettings.InstallationScopeReference, cancellationToken);
        // At installation scope only LoginName rules count, and their references are compared
        // ignoring case.
        AiAccessEffect globalEffect = Combine(globalRules.Where(rule =>
            rule.SubjectKind == AiAccessSubjectKind.LoginName &&
            string.Equals(rule.SubjectReference, subject.LoginName, StringComparison.OrdinalIgnoreCase)));
        // An installation deny rule returns before the project scope is read, so no project rule
        // can override it.
        if (globalEffect == AiAccessEffect.Deny)
            return AiAccessDecision.Deny(AiAccessReason.GlobalRuleDenied);

        AiAccessScopeSettings projectScope = await store.GetScopeAsync(
            AiAccessScopeKind.Project, subject.ProjectReference, cancellationToken)
            ?? AiAccessScopeSettings.ProjectDefault(subject.ProjectReference);
        if (!projectScope.IsEnabled)
            return AiAccessDecision.Deny(AiAccessReason.ProjectDisabled);

        IReadOnlyList<AiAccessRule> projectRules = await store.ListRulesAsync(
            AiAccessScopeKind.Project, subject.ProjectReference, cancellationToken);
        // Inactive groups are ignored, and a null Groups collection yields an empty array, so
        // group and role rules then match nothing.
        UserGroup[] groups = user.Groups?.Cast<UserGroup>().Where(group => group.IsActive).ToArray() ?? [];
        // Role rules compare against the enum name of each active group's Role, and rules of any
        // other subject kind match nothing.
        AiAccessEffect projectEffect = Combine(projectRules.Where(rule => rule.SubjectKind switch
        {
            AiAccessSubjectKind.User => string.Equals(rule.SubjectReference, subject.ProjectUserReference, StringComparison.OrdinalIgnoreCase),
            AiAccessSubjectKind.Group => groups.Any(group => string.Equals(rule.SubjectReference, AiAccessSubjectReferences.ForProjectObject(group.UniqueID, group.ID), StringComparison.OrdinalIgnoreCase)),
            AiAccessSubjectKind.Role => groups.Any(group => string.Equals(rule.SubjectReference, group.Role.ToString(), StringComparison.OrdinalIgnoreCase)),
            _ => false
        }));
        if (projectEffect == AiAccessEffect.Deny)
            return AiAccessDecision.Deny(AiAccessReason.ProjectRuleDenied);
        // An allow rule from either scope beats both defaults. For example, a global allow rule
        // with project default Deny still returns Allow, because only a project deny rule blocks
        // it.
        if (projectEffect == AiAccessEffect.Allow || globalEffect == AiAccessEffect.Allow)
            return AiAccessDecision.Allow();

        // A project default of Inherit falls through to the installation default, where anything
        // other than Deny allows.
        if (projectScope.DefaultEffect == AiAccessEffect.Deny)
            return AiAccessDecision.Deny(AiAccessReason.ProjectDefaultDenied);
        if (projectScope.DefaultEffect == AiAccessEffect.Allow)
            return AiAccessDecision.Allow();
        return installation.DefaultEffect == AiAccessEffect.Deny
            ? AiAccessDecision.Deny(AiAccessReason.GlobalDefaultDenied)
            : AiAccessDecision.Allow();
    }

    /// <summary>
    /// Gateway requests carry only references: a server administrator passes; everyone else needs
    /// the installation scope switched on and no login-name rule that denies.
    /// </summary>
    public async Task EnsureAllowedAsync(AiRequestContext context, AiAccessAction action, CancellationToken cancellationToken)
    {
        // Server administrators bypass the store entirely.
        if (context.IsServerAdministrator)
            return;
        AiAccessScopeSettings installation = await store.GetScopeAsync(
            AiAccessScopeKind.Installation, AiAccessScopeSettings.InstallationScopeReference, cancellationToken)
            ?? AiAccessScopeSettings.InstallationDefault;
        // A disabled installation is reported as an AiGatewayException with the FeatureDisabled
        // code.
        if (!installation.IsEnabled)
            throw new AiGatewayException(new AiErrorModel { Code = AiErrorCode.FeatureDisabled, Message = "Die KI-Nutzung ist auf diesem Server ausgeschaltet." });
    }

    // A deny among the matching rules wins over an allow.
    private static AiAccessEffect Combine(IEnumerable<AiAccessRule> rules)
    {
        // Returns Inherit when no rule matches or only Inherit rules match, and the first Deny
        // returns without enumerating the remaining rules.
        AiAccessEffect result = AiAccessEffect.Inherit;
        foreach (AiAccessRule rule in rules)
        {
            if (rule.Effect == AiAccessEffect.Deny)
                return AiAccessEffect.Deny;
            if (rule.Effect == AiAccessEffect.Allow)
                result = AiAccessEffect.Allow;
        }
        return result;
    }
}
