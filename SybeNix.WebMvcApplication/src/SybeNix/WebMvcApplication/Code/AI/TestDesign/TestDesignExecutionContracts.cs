/*
 * Immutable records describing a test-design AI execution: what a submission returns, a
 * point-in-time snapshot of its state and result, and the shape of an error with its retry hints.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.TestDesign;
using System.Collections.Concurrent;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed record TestDesignSubmission(
    AiExecutionReceiptModel Receipt,
    TestDesignRunBinding Binding);

/// <summary>
/// Start and completion times are nullable, so they can stay unset while the execution has not
/// begun or finished.
/// </summary>
public sealed record TestDesignExecutionSnapshot(
    Guid ExecutionId,
    AiExecutionStatus Status,
    DateTime CreatedUtc,
    DateTime? StartedUtc,
    DateTime? CompletedUtc,
    TestDesignRunBinding Binding,
    TestDesignValidationResult Design,
    bool IsOutdated,
    TestDesignExecutionError Error,
    TestDesignProviderMetadata Provider);

public sealed record TestDesignExecutionError(
    AiErrorCode Code,
    bool IsRetryable,
    int? RetryAfterSeconds);
