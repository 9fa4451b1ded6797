/*
 * Store contract for AI provider profiles: read a stored profile by id as a nullable result,
 * upsert, and soft delete.
 */
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public interface IAiProfileAdministrationStore
    {
        Task<AiStoredProviderProfile?> GetStoredAsync(string profileId, CancellationToken cancellationToken);
        Task UpsertAsync(AiProviderProfile profile, CancellationToken cancellationToken);
        Task SoftDeleteAsync(string profileId, CancellationToken cancellationToken);
    }
}
