#nullable disable

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

/// <summary>
/// Submission returns a receipt rather than the result, and GetAsync and CancelAsync then address
/// that execution by its id within the caller's request context.
/// </summary>
public interface IAiGateway {
    Task<AiExecutionReceiptModel> SubmitAsync(
        AiExecutionRequestModel request,
        AiRequestContext context,
        CancellationToken cancellationToken
    );

    Task<AiExecutionSnapshotModel> GetAsync(
        Guid executionId,
        AiRequestContext context,
        CancellationToken cancellationToken
    );

    Task CancelAsync(
        Guid executionId,
        AiRequestContext context,
        CancellationToken cancellationToken
    );
}

public interface IAiEmbeddingGateway {
    Task<AiEmbeddingResultModel> EmbedAsync(
        AiEmbeddingRequestModel request,
        AiRequestContext context,
        CancellationToken cancellationToken);
}

/// <summary>
/// The capabilities a caller asks the gateway for, each the scenario its requests run under.
/// </summary>
public static class AiCapabilities {
    /// <summary>Planning a project-knowledge query from a chat question.</summary>
    public const string ProjectKnowledgePlanning = RuntimeWebMain.AI.ProjectChat.ProjectAiChatScenario.Id;
}

/// <summary>
/// The accepted work of a request: its invocation while the execution is still queued or running
/// (null once it has finished, as for a repeated request), and the execution as it stands.
/// </summary>
public sealed record AiGatewayInvocationReceipt(AiExecutionReceiptModel Invocation, AiExecutionSnapshotModel Execution);

public static class AiGatewayExtensions {
    /// <summary>
    /// Submits the request under the caller kind of its context (when it names none) and reads
    /// the execution back.
    /// </summary>
    public static async Task<AiGatewayInvocationReceipt> CreateAsync(
        this IAiGateway gateway,
        AiExecutionRequestModel request,
        AiRequestContext context,
        CancellationToken cancellationToken
    ) {
        if (request.CallerKind == default) request.CallerKind = context.CallerKind;
        var receipt = await gateway.SubmitAsync(request, context, cancellationToken);
        var execution = await gateway.GetAsync(receipt.ExecutionId, context, cancellationToken);
        return new(execution.Status is AiExecutionStatus.Queued or AiExecutionStatus.Running ? receipt : null, execution);
    }
}
