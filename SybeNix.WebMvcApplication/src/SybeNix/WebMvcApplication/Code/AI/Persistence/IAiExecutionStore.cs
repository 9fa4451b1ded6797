/*
 * Store contract for queued AI executions: a request can be matched to an earlier idempotent one,
 * submitted and fetched, and workers claim the next execution under a lease, renew it, report the
 * provider call start, and finish it as completed, failed or cancelled. The worker calls take the
 * worker id and return a bool; expired executions are deleted and abandoned provider calls
 * recovered, both returning counts.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public interface IAiExecutionStore
    {
        Task<AiStoredExecution?> TryGetIdempotentAsync(AiExecutionRequestModel request, AiRequestContext context, CancellationToken cancellationToken);
        Task<AiExecutionSubmitResult> SubmitAsync(AiExecutionSubmission submission, CancellationToken cancellationToken);
        Task<AiStoredExecution?> GetAsync(Guid executionId, CancellationToken cancellationToken);
        /// <summary>
        /// The stored request of an execution; null once its payload is gone.
        /// </summary>
        Task<AiExecutionRequestModel?> GetRequestAsync(Guid executionId, CancellationToken cancellationToken);
        /// <summary>
        /// Current time and lease length come from the caller; the result is a nullable claim.
        /// </summary>
        Task<AiExecutionClaim?> TryClaimNextAsync(string workerId, DateTime nowUtc, TimeSpan leaseDuration, CancellationToken cancellationToken);
        Task<bool> RenewLeaseAsync(Guid executionId, string workerId, DateTime nowUtc, TimeSpan leaseDuration, CancellationToken cancellationToken);
        Task<bool> MarkProviderCallStartedAsync(Guid executionId, string workerId, DateTime startedUtc, CancellationToken cancellationToken);
        Task<bool> CompleteAsync(Guid executionId, string workerId, AiExecutionResultModel result, DateTime completedUtc, CancellationToken cancellationToken);
        Task<bool> FailAsync(Guid executionId, string workerId, AiErrorModel error, DateTime completedUtc, CancellationToken cancellationToken);
        /// <summary>
        /// Cancellation is requested without a worker id, while MarkCancelledAsync takes the worker
        /// id.
        /// </summary>
        Task<bool> RequestCancellationAsync(Guid executionId, DateTime requestedUtc, CancellationToken cancellationToken);
        Task<bool> MarkCancelledAsync(Guid executionId, string workerId, DateTime completedUtc, CancellationToken cancellationToken);
        Task<int> DeleteExpiredAsync(DateTime nowUtc, CancellationToken cancellationToken);
        Task<int> RecoverAbandonedProviderCallsAsync(DateTime nowUtc, CancellationToken cancellationToken);
    }
}
