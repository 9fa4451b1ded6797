/*
 * Describes the review of AI-generated test candidates, where each candidate lists possible
 * duplicate test cases with a similarity score and a details link.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed record RequirementAiTestGenerationReviewResponse(
    string ReviewFingerprint,
    string SourceTitle,
    IReadOnlyList<RequirementAiTestGenerationReviewItemResponse> Items);

public sealed record RequirementAiTestGenerationReviewItemResponse(
    string CandidateId,
    string Title,
    IReadOnlyList<RequirementAiTestGenerationDuplicateResponse> PossibleDuplicates);

/// <summary>
/// Nothing here bounds or validates the similarity value.
/// </summary>
public sealed record RequirementAiTestGenerationDuplicateResponse(
    int TestCaseId,
    string Title,
    double Similarity,
    string DetailsUrl);
