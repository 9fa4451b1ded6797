/*
 * Immutable records describing AI configuration state: per-profile health with derived eligibility
 * flags, per-scenario readiness tied to an optional assignment and profile, detected issues, and
 * repair actions that point a scenario from a previous profile to a target one. Only the profile
 * record computes values; the others carry plain data.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Governance;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed record AiConfigurationProfileHealth
{
    public required string ProfileId { get; init; }

    /// <summary>The connection the profile is bound to, if any.</summary>
    public string? ConnectionId { get; init; }

    public required string DisplayName { get; init; }

    public AiProviderKind ProviderKind { get; init; }

    public AiDataZone DataZone { get; init; }

    public bool IsEnabled { get; init; }

    public bool HasSecret { get; init; }

    public bool HasDataApproval { get; init; }

    public bool IsExternalTrafficAllowed { get; init; }

    /// <summary>
    /// Nullable, so a missing probe result stays distinct from a failed one.
    /// </summary>
    public bool? LastProbeSucceeded { get; init; }

    public DateTime? LastProbeUtc { get; init; }

    /// <summary>
    /// True only when all four flags are true; for example, an enabled profile with a secret and
    /// data approval but external traffic disallowed is not eligible.
    /// </summary>
    public bool IsRuntimeEligible => IsEnabled
        && HasSecret
        && HasDataApproval
        && IsExternalTrafficAllowed;

    /// <summary>
    /// Requires runtime eligibility plus a recorded successful probe, so a null or false
    /// LastProbeSucceeded gives false.
    /// </summary>
    public bool IsSafeRepairTarget => IsRuntimeEligible && LastProbeSucceeded == true;
}

public sealed record AiConfigurationScenarioHealth
{
    public required string ScenarioId { get; init; }

    public string? ProjectReference { get; init; }

    public Guid? AssignmentId { get; init; }

    public AiAssignmentScopeKind? ScopeKind { get; init; }

    public string? ProfileId { get; init; }

    public bool IsReady { get; init; }

    public AiConfigurationIssueKind? IssueKind { get; init; }
}

public sealed record AiConfigurationIssue
{
    public required AiConfigurationIssueKind Kind { get; init; }

    public string? ScenarioId { get; init; }

    public string? ProfileId { get; init; }

    public string? ProjectReference { get; init; }
}

public sealed record AiConfigurationRepairAction
{
    public required AiConfigurationRepairKind Kind { get; init; }

    public Guid? AssignmentId { get; init; }

    public required string ScenarioId { get; init; }

    public string? PreviousProfileId { get; init; }

    public required string TargetProfileId { get; init; }
}
