/*
 * Resolves an AI execution into provider messages, either from a live request with its context and
 * execution id, or from a stored execution.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Execution
{
    public interface IAiExecutionContentResolver
    {
        /// <summary>
        /// Returns only the message list, whereas the stored-execution overload returns an
        /// AiResolvedExecutionMessages and takes no separate context.
        /// </summary>
        Task<IReadOnlyList<AiProviderMessage>> ResolveAsync(AiExecutionRequestModel request, AiRequestContext context, Guid executionId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Resolves a claimed execution from its stored request, in the context the execution
        /// was accepted in.
        /// </summary>
        Task<AiResolvedExecutionMessages> ResolveAsync(AiStoredExecution execution, CancellationToken cancellationToken);
    }
}
