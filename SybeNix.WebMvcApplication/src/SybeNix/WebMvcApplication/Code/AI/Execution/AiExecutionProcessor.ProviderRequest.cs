using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

public sealed partial class AiExecutionProcessor
{
    /// <summary>
    /// The provider call of one claimed execution as the processor writes it: the frozen
    /// configuration, the resolved messages with the request they come from, the secret and the
    /// demo budget scope of the account.
    /// </summary>
    internal sealed record AiProviderRequest(
        AiExecutionConfigurationSnapshot Snapshot,
        AiRequestContext Context,
        string RequestKind,
        AiResolvedExecutionMessages Messages,
        string? Secret,
        string? CorrelationId,
        string ExecutionReference,
        DemoAiBudgetScope? BudgetScope = null);
}

internal static class AiExecutionProviderCalls
{
    /// <summary>
    /// Hands the processor's request on to the adapter: the profile and configuration version come
    /// from the snapshot, and the budget scope is entered with the snapshot's profile for the call.
    /// </summary>
    public static async Task<AiExecutionResultModel> ExecuteAsync(
        this IAiProviderAdapter adapter, AiExecutionProcessor.AiProviderRequest request, CancellationToken cancellationToken)
    {
        using var budgetScope = request.BudgetScope is null
            ? null
            : DemoAiBudgetScope.Enter(request.BudgetScope.AccountKey, request.Snapshot.Profile);
        return await adapter.ExecuteAsync(
            new RuntimeWebMain.AI.AiProviderRequest { Request = request.Messages.Request, Messages = request.Messages },
            new AiResolvedProfile
            {
                Profile = request.Snapshot.Profile,
                Secret = request.Secret,
                ConfigurationVersion = request.Snapshot.ConfigurationVersion.ToString("N")
            },
            cancellationToken);
    }
}
