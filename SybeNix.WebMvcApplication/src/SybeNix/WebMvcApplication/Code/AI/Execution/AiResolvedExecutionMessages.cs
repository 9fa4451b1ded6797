using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// The provider messages resolved for one stored execution, with the request they come from,
/// whose model parameters and response contract the provider call still reads.
/// </summary>
public sealed class AiResolvedExecutionMessages(AiExecutionRequestModel request, IReadOnlyList<AiProviderMessage> messages)
    : System.Collections.ObjectModel.ReadOnlyCollection<AiProviderMessage>(messages.ToList())
{
    public AiExecutionRequestModel Request { get; } = request;
}
