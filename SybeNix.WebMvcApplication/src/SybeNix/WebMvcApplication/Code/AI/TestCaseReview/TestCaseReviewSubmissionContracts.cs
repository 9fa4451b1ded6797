/*
 * Immutable records for a test case review run: a submission pairs an execution receipt with its
 * run binding, and a snapshot reports an execution's status and timestamps, with optional review,
 * feedback, error and provider details.
 */
using System;
using System.Collections.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;
using RuntimeWebMain.AI.TestCaseReview;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

public sealed record TestCaseReviewSubmission(
    AiExecutionReceiptModel Receipt,
    TestCaseReviewRunBinding Binding);

/// <summary>
/// StartedUtc and CompletedUtc are nullable, so a snapshot can describe an execution that has not
/// started or finished.
/// </summary>
public sealed record TestCaseReviewExecutionSnapshot(
    Guid ExecutionId,
    AiExecutionStatus Status,
    DateTime CreatedUtc,
    DateTime? StartedUtc,
    DateTime? CompletedUtc,
    TestCaseReviewRunBinding Binding,
    TestCaseReviewModelResult? Review,
    bool IsOutdated,
    IReadOnlyList<TestCaseReviewFeedbackEntry>? Feedback,
    TestCaseReviewExecutionError? Error,
    TestCaseReviewProviderMetadata? Provider);

/// <summary>
/// Nothing ties RetryAfterSeconds to IsRetryable, so the delay may be null.
/// </summary>
public sealed record TestCaseReviewExecutionError(
    AiErrorCode Code,
    bool IsRetryable,
    int? RetryAfterSeconds);

public sealed record TestCaseReviewProviderMetadata(
    string ProviderProfileId,
    AiProviderKind ProviderKind,
    string EffectiveModelId,
    string? UpstreamProvider,
    AiProviderUsageModel? Usage,
    AiCostModel? Cost);
