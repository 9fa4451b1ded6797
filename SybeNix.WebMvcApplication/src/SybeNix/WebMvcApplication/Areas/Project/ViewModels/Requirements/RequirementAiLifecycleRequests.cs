/*
 * Data shapes only, with no behaviour: positional records carry responses, and init-only classes
 * carry the commit request. The request nests three levels deep: the request holds candidates, and
 * each candidate holds preconditions and ordered steps, each step pairing an action with its
 * expected result. The commit response returns three counts alongside a list of items, each giving
 * a candidate identifier and a test case id.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed record RequirementAiReviewSourceResponse(
	string? SourceId,
	string DisplayName,
	string SourceKind,
	string? ObjectReference,
	bool IsTruncated);

public sealed record RequirementAiReviewFeedbackResponse(
	Guid FeedbackId,
	string FindingId,
	string DecisionCode,
	string DecisionCaption,
	string? Comment,
	DateTime CreatedUtc);

public sealed class RequirementAiTestGenerationCommitRequest
{
	public int RequirementId { get; init; }
	public int TargetTestUnitId { get; init; }
	public bool Confirmed { get; init; }
	public string? ReviewFingerprint { get; init; }
	/// <summary>
	/// Starts as an empty list, so a request built or bound without candidates yields an empty
	/// collection rather than null.
	/// </summary>
	public List<RequirementAiTestGenerationCommitCandidateRequest> Candidates { get; init; } = new();
}

public sealed class RequirementAiTestGenerationCommitCandidateRequest
{
	/// <summary>
	/// Text members default to empty strings, so an unset value reads as empty rather than null.
	/// </summary>
	public string CandidateId { get; init; } = string.Empty;
	public string Title { get; init; } = string.Empty;
	public string Description { get; init; } = string.Empty;
	/// <summary>
	/// Both nested lists start empty, so a candidate without preconditions or steps can be iterated
	/// without a null check.
	/// </summary>
	public List<string> Preconditions { get; init; } = new();
	public List<RequirementAiTestGenerationCommitStepRequest> Steps { get; init; } = new();
}

public sealed class RequirementAiTestGenerationCommitStepRequest
{
	public string Action { get; init; } = string.Empty;
	public string ExpectedResult { get; init; } = string.Empty;
}

public sealed record RequirementAiTestGenerationCommitResponse(
	string Message,
	int CreatedCount,
	int ExistingCount,
	int PossibleDuplicateCount,
	IReadOnlyList<RequirementAiTestGenerationCommittedItemResponse> Items);

public sealed record RequirementAiTestGenerationCommittedItemResponse(
	string CandidateId,
	int TestCaseId,
	string Title,
	bool WasCreated,
	string DetailsUrl);

public sealed record RequirementAiTestGenerationTargetResponse(
	int TestUnitId,
	string Title,
	string? Path);
