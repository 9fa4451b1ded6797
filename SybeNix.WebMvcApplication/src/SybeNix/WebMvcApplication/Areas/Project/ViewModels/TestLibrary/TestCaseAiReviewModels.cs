/*
 * Request and response shapes for an AI review of a test case: a submit request and its response
 * carrying an execution id, status and creation time, a status response with findings, sources,
 * feedback and error details, and a feedback request recording a decision on one finding. No
 * behaviour lives here beyond defaults and JSON settings.
 */
using System.Text.Json.Serialization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestCaseAiReviewSubmitRequest
{
    public int TestCaseId { get; init; }

    public int? ComparisonCaseId { get; init; }

    public Guid ClientRequestId { get; init; }

    public string Focus { get; init; }
}

public sealed record TestCaseAiReviewSubmitResponse(
    Guid ExecutionId,
    AiExecutionStatus Status,
    DateTime CreatedUtc);

public sealed class TestCaseAiReviewFeedbackRequest
{
    public int TestCaseId { get; init; }

    public Guid FeedbackId { get; init; }

    /// <summary>
    /// Defaults to an empty string, so an omitted finding id binds as "" rather than null, unlike
    /// Focus and Comment, which stay null when absent.
    /// </summary>
    public string FindingId { get; init; } = string.Empty;

    /// <summary>
    /// The decision is read and written as the enum member's name instead of its numeric value.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter<TestCaseReviewFeedbackDecision>))]
    public TestCaseReviewFeedbackDecision Decision { get; init; }

    public string Comment { get; init; }
}

public sealed record TestCaseAiReviewStatusResponse(
    Guid ExecutionId,
    AiExecutionStatus Status,
    bool CanCancel,
    bool IsOutdated,
    string Summary,
    IReadOnlyList<TestCaseAiReviewFindingResponse> Findings,
    IReadOnlyList<TestCaseAiReviewSourceResponse> Sources,
    IReadOnlyList<TestCaseAiReviewFeedbackResponse> Feedback,
    string ErrorCode,
    bool IsRetryable,
    int? RetryAfterSeconds,
    string ProviderCaption,
    string ModelCaption);
