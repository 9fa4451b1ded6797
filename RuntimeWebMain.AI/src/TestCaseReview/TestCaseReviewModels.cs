/*
 * Declares the data crossing the review boundary: the sources describing the context handed to the
 * model, the structured result and findings expected back, and an exception type carrying a
 * message with an optional inner cause. Required and init-only members fix each object's content
 * once it is initialized.
 */
using System.Collections.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>
/// Bounded, authorized context for one test-case review. Catalog values are untrusted data.
/// </summary>
public sealed class TestCaseReviewSource
{
    public required string SourceId { get; init; }

    public required string DisplayName { get; init; }

    public required string SourceKind { get; init; }

    /// <summary>
    /// Not part of the version token and not sent in the payload. The request factory uses it only
    /// to check that every source belongs to the reviewed project.
    /// </summary>
    public required string ProjectReference { get; init; }

    public required string ObjectReference { get; init; }

    public required string Content { get; init; }

    public bool IsTruncated { get; init; }

    /// <summary>
    /// Defaults to ProjectData when unset. An undefined value cast into the enum is rejected by the
    /// request factory's validation.
    /// </summary>
    public AiSensitivity Sensitivity { get; init; } = AiSensitivity.ProjectData;
}

/// <summary>
/// Structured response accepted by the bounded test-case review contract.
/// </summary>
public sealed class TestCaseReviewModelResult
{
    public required string ContractVersion { get; init; }

    public required string Summary { get; init; }

    public required IReadOnlyList<TestCaseReviewFinding> Findings { get; init; }
}

public sealed class TestCaseReviewFinding
{
    public required string FindingId { get; init; }

    public TestCaseReviewCategory Category { get; init; }

    public TestCaseReviewSeverity Severity { get; init; }

    public required string Location { get; init; }

    public required string Fact { get; init; }

    public required string Interpretation { get; init; }

    public required string Recommendation { get; init; }

    public required string SuggestedChange { get; init; }

    public double Confidence { get; init; }

    public required IReadOnlyList<string> SourceIds { get; init; }

    public bool RequiresHumanDecision { get; init; }
}

public sealed class TestCaseReviewResponseException : Exception
{
    public TestCaseReviewResponseException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
