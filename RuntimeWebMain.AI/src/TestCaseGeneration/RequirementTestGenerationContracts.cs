using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.TestCaseGeneration;

/// <summary>Immutable, bounded snapshot of loaded requirement material for one v1 generation job.</summary>
public sealed class RequirementTestGenerationInput
{
    public required string ProjectReference { get; init; }
    public required string RequirementReference { get; init; }
    public required string ObjectVersion { get; init; }
    public required string Title { get; init; }
    public required string PrimarySourceId { get; init; }
    /// <summary>
    /// Defaults to five candidates when the caller does not set a count.
    /// </summary>
    public int RequestedCandidateCount { get; init; } = 5;
    public string? Focus { get; init; }
    public string OutputLanguage { get; init; } = "de";
    public bool IsContextTruncated { get; init; }
    /// <summary>
    /// Empty by default, so a job without loaded material still has a non-null source list.
    /// </summary>
    public IReadOnlyList<RequirementTestGenerationSource> Sources { get; init; } = Array.Empty<RequirementTestGenerationSource>();
}

/// <summary>One server-provided source whose identifier may be cited by candidates.</summary>
public sealed class RequirementTestGenerationSource
{
    public required string SourceId { get; init; }
    public required string DisplayName { get; init; }
    public required string SourceKind { get; init; }
    public required string ProjectReference { get; init; }
    public required string ObjectReference { get; init; }
    public required string Content { get; init; }
    public bool IsTruncated { get; init; }
    /// <summary>
    /// Sources default to internal sensitivity unless the loader sets another level.
    /// </summary>
    public AiSensitivity Sensitivity { get; init; } = AiSensitivity.Internal;
}

/// <summary>The model's proposal. Every candidate remains untrusted until a human reviews and saves it.</summary>
public sealed class RequirementTestGenerationModelResult
{
    public required string ContractVersion { get; init; }
    public required string Summary { get; init; }
    public required IReadOnlyList<RequirementTestGenerationCandidate> Candidates { get; init; }
}

/// <summary>One proposed test design; it is never persisted without explicit human selection and save.</summary>
public sealed class RequirementTestGenerationCandidate
{
    public required string CandidateId { get; init; }
    /// <summary>
    /// Defaults to the enum's zero value when the model omits the type.
    /// </summary>
    public RequirementTestGenerationCandidateType Type { get; init; }
    public required string Title { get; init; }
    public required string Rationale { get; init; }
    public required string Description { get; init; }
    public required IReadOnlyList<string> Preconditions { get; init; }
    public required IReadOnlyList<RequirementTestGenerationStep> Steps { get; init; }
    /// <summary>
    /// Not range-checked by this type; any bounds come from whichever validator handles the model
    /// result.
    /// </summary>
    public double Confidence { get; init; }
    public required IReadOnlyList<string> SourceIds { get; init; }
    /// <summary>
    /// Defaults to false when absent, so a candidate never implies that a human decision is
    /// required unless it states so.
    /// </summary>
    public bool RequiresHumanDecision { get; init; }
}

public sealed class RequirementTestGenerationStep
{
    public required string Action { get; init; }
    public required string ExpectedResult { get; init; }
}

/// <summary>Ensures malformed model output cannot alter status, editor input, database rows, or audit semantics.</summary>
public sealed class RequirementTestGenerationResponseException : Exception
{
    public RequirementTestGenerationResponseException(string message, Exception? innerException = null)
        : base(message, innerException) { }
}
