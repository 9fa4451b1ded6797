/*
 * Store contract for AI audit events: write one, get one by Guid, or list the most recent up to a
 * cap.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public interface IAiAuditStore
    {
        Task WriteAsync(AiAuditEvent auditEvent, CancellationToken cancellationToken);
        Task<AiAuditEvent> GetAsync(Guid eventId, CancellationToken cancellationToken);
        Task<IReadOnlyList<AiAuditEvent>> ListRecentAsync(int maximumCount, CancellationToken cancellationToken);
    }
}
