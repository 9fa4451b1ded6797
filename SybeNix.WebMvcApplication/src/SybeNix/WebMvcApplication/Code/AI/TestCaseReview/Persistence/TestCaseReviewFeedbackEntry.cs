/*
 * Holds one user's decision and optional comment on a single finding of a review execution.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;

public sealed record TestCaseReviewFeedbackEntry(
    Guid FeedbackId,
    Guid ExecutionId,
    string ProjectReference,
    string UserReference,
    string FindingId,
    TestCaseReviewFeedbackDecision Decision,
    string? Comment,
    DateTime CreatedUtc);
