/*
 * Immutable records describe AI access control: a rule ties a subject to an effect within a scope,
 * and scope settings give a scope an enabled flag and a default effect.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Access;

public sealed record AiAccessRule(
    Guid RuleId,
    AiAccessScopeKind ScopeKind,
    string ScopeReference,
    AiAccessSubjectKind SubjectKind,
    string SubjectReference,
    AiAccessEffect Effect,
    DateTime CreatedUtc,
    DateTime ModifiedUtc);

public sealed record AiAccessScopeSettings(
    AiAccessScopeKind ScopeKind,
    string ScopeReference,
    bool IsEnabled,
    AiAccessEffect DefaultEffect,
    DateTime ModifiedUtc)
{
    public const string InstallationScopeReference = "$installation";

    public static AiAccessScopeSettings InstallationDefault { get; } = new(
        AiAccessScopeKind.Installation,
        InstallationScopeReference,
        IsEnabled: true,
        DefaultEffect: AiAccessEffect.Allow,
        ModifiedUtc: DateTime.MinValue);

    /// <summary>
    /// Unlike the installation default, which allows, a project's default effect is Inherit; both
    /// built-in defaults carry DateTime.MinValue as their modification time.
    /// </summary>
    public static AiAccessScopeSettings ProjectDefault(string projectReference) =>
        new(AiAccessScopeKind.Project, projectReference, IsEnabled: true,
            DefaultEffect: AiAccessEffect.Inherit, ModifiedUtc: DateTime.MinValue);
}
