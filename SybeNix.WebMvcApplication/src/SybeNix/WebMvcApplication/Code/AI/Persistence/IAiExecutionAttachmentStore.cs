/*
 * Store contract for attachments to AI executions: content is stored with a ticket and expiry,
 * reference ids are validated, bound to an execution and resolved, and expired entries are deleted
 * with a count returned.
 */
using Microsoft.Data.Sqlite;
using System.Security.Cryptography;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public interface IAiExecutionAttachmentStore
    {
        Task<AiAttachmentTicketModel> CreateAsync(string fileName, string mimeType, ReadOnlyMemory<byte> content,
            RuntimeWebMain.AI.AiRequestContext context, DateTime createdUtc, DateTime expiresUtc, CancellationToken cancellationToken);
        Task ValidateAsync(IReadOnlyCollection<string> referenceIds, RuntimeWebMain.AI.AiRequestContext context,
            DateTime nowUtc, CancellationToken cancellationToken);
        /// <summary>
        /// Binding takes the execution id that ResolveAsync later needs alongside the reference id.
        /// </summary>
        Task BindAsync(IReadOnlyCollection<string> referenceIds, Guid executionId, RuntimeWebMain.AI.AiRequestContext context,
            DateTime nowUtc, CancellationToken cancellationToken);
        Task<AiResolvedExecutionAttachment> ResolveAsync(string referenceId, Guid executionId, RuntimeWebMain.AI.AiRequestContext context,
            DateTime nowUtc, CancellationToken cancellationToken);
        Task<int> DeleteExpiredAsync(DateTime nowUtc, CancellationToken cancellationToken);
    }
}
