/*
 * Immutable records that carry a requirement review submission's receipt and run binding, a
 * point-in-time snapshot of one execution with its timing, result, feedback and error, and that
 * error's detail.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

public sealed record RequirementReviewSubmission(
    AiExecutionReceiptModel? Receipt,
    RequirementReviewRunBinding? Binding);

/// <summary>
/// StartedUtc and CompletedUtc are nullable, so a snapshot can stand for an execution that has not
/// yet started or finished.
/// </summary>
public sealed record RequirementReviewExecutionSnapshot(
    Guid ExecutionId,
    AiExecutionStatus Status,
    DateTime CreatedUtc,
    DateTime? StartedUtc,
    DateTime? CompletedUtc,
    RequirementReviewRunBinding? Binding,
    RuntimeWebMain.AI.RequirementReview.RequirementReviewModelResult? Review,
    bool IsOutdated,
    IReadOnlyList<RequirementReviewFeedbackEntry>? Feedback,
    RequirementReviewExecutionError? Error,
    RequirementReviewProviderMetadata? Provider);

public sealed record RequirementReviewExecutionError(
    AiErrorCode Code,
    bool IsRetryable,
    int? RetryAfterSeconds);
