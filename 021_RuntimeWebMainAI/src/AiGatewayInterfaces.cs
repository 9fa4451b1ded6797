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
