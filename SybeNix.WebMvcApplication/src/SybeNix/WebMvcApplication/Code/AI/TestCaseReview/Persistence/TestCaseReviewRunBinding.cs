using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;

/// <summary>
/// Deterministic polling binding for a Requirement-Test-Review execution.
/// </summary>
/// <param name="ExecutionId">Runtime execution identifier.</param>
/// <param name="ProjectReference">Resolved project reference from the review identity token.</param>
/// <param name="UserReference">Resolved user reference from the review identity token.</param>
/// <param name="TestCaseId">Received test-case identifier.</param>
/// <param name="TestCaseReference">Received stable test-case reference.</param>
/// <param name="TestCaseTitle">Received test-case title captured for operator display.</param>
/// <param name="ObjectVersion">Received test-case object version captured at request time.</param>
/// <param name="ContractVersion">AI contract version embedded in the response artifact.</param>
/// <param name="PrimarySourceId">Primary review-context source identifier.</param>
/// <param name="OutputLanguage">Output language recorded for the persisted draft.</param>
/// <param name="IsContextTruncated">Indicates whether any context source was truncated.</param>
/// <param name="Sources">Source-reference snapshots recorded for the run.</param>
/// <param name="CreatedUtc">Binding creation instant in UTC.</param>
public sealed record TestCaseReviewRunBinding(
    Guid ExecutionId,
    string ProjectReference,
    string UserReference,
    int TestCaseId,
    string TestCaseReference,
    string TestCaseTitle,
    string ObjectVersion,
    string ContractVersion,
    string PrimarySourceId,
    string OutputLanguage,
    bool IsContextTruncated,
    IReadOnlyList<TestCaseReviewRunSourceBinding> Sources,
    DateTime CreatedUtc);

/// <summary>
/// One source-reference entry persisted as part of a review-run binding.
/// </summary>
/// <param name="SourceId">Stable review-context source identifier.</param>
/// <param name="DisplayName">Operator-facing source display name.</param>
/// <param name="SourceKind">Source category label.</param>
/// <param name="ObjectReference">Stable object or section reference value.</param>
/// <param name="IsTruncated">Indicates whether the source text was truncated.</param>
public sealed record TestCaseReviewRunSourceBinding(
    string SourceId,
    string DisplayName,
    string SourceKind,
    string ObjectReference,
    bool IsTruncated);
