namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

/// <summary>
/// Represents one conservative human feedback decision.
/// </summary>
public sealed record RequirementReviewFeedbackEntry(
    Guid FeedbackId,
    Guid ExecutionId,
    string ProjectReference,
    string UserReference,
    string FindingId,
    RequirementReviewFeedbackDecision Decision,
    string Comment,
    DateTime CreatedUtc);
