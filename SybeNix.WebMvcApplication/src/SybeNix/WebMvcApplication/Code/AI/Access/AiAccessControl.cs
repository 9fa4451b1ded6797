/*
 * Defines the terms and contracts of AI access control: requested actions, a rule's effect, the
 * reason behind a decision, the scope kinds and the subject kinds a rule can name. IAiAccessStore
 * reads and writes scope settings and rules, each addressed by a scope kind plus a reference
 * string, and IAiExecutionAccessAuthorizer checks one action against a request context.
 */
using RuntimeWebMain.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Code.AI.Access
{
    /// <summary>
    /// Numbered from 1 with explicit values, so a default 0 matches no action and each value stays
    /// fixed when members are added.
    /// </summary>
    public enum AiAccessAction
    {
        Discover = 1,
        Chat = 2,
        Execution = 3,
        Export = 4,
        ProjectKnowledgeMcp = 5,
        CommandCenter = 6,
        Investigation = 7,
        ProjectChat = 8,
        EvaluateAutonomousExecution = 9,
    }

    /// <summary>
    /// Inherit is 0, so a default effect is Inherit, neither Allow nor Deny.
    /// </summary>
    public enum AiAccessEffect
    {
        Inherit = 0,
        Allow = 1,
        Deny = 2,
    }

    public enum AiAccessReason
    {
        Allowed = 0,
        GlobalDisabled = 1,
        UserInactive = 2,
        GlobalRuleDenied = 3,
        GlobalDefaultDenied = 4,
        ProjectDisabled = 5,
        ProjectRuleDenied = 6,
        ProjectDefaultDenied = 7,
        InvalidContext = 8,
    }

    public enum AiAccessScopeKind
    {
        Installation = 1,
        Project = 2,
    }

    public enum AiAccessSubjectKind
    {
        LoginName = 1,
        User = 2,
        Group = 3,
        Role = 4,
    }

    public interface IAiAccessStore
    {
        Task<AiAccessScopeSettings> GetScopeAsync(
            AiAccessScopeKind scopeKind,
            string scopeReference,
            CancellationToken cancellationToken);

        Task<IReadOnlyList<AiAccessRule>> ListRulesAsync(
            AiAccessScopeKind scopeKind,
            string scopeReference,
            CancellationToken cancellationToken);

        Task SaveScopeAsync(
            AiAccessScopeSettings settings,
            CancellationToken cancellationToken);

        Task UpsertRuleAsync(
            AiAccessRule rule,
            CancellationToken cancellationToken);

        Task DeleteRuleAsync(
            Guid ruleId,
            AiAccessScopeKind scopeKind,
            string scopeReference,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes a scope's settings and its rules in one call, where the other writes change a
        /// scope or a single rule alone.
        /// </summary>
        Task ReplaceProjectPolicyAsync(
            AiAccessScopeSettings settings,
            IReadOnlyCollection<AiAccessRule> rules,
            CancellationToken cancellationToken);
    }

    public interface IAiExecutionAccessAuthorizer
    {
        /// <summary>
        /// Returns a plain Task with no decision value, so a caller learns of a denial only through
        /// how the task ends.
        /// </summary>
        Task EnsureAllowedAsync(
            AiRequestContext context,
            AiAccessAction action,
            CancellationToken cancellationToken);
    }
}
