/*
 * Store contract for AI feedback records keyed by pseudonyms: a record is upserted, listed or
 * deleted by its owner's project and actor pseudonyms, listed across owners since a time, and
 * pruned.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RuntimeWebMain.AI.Feedback;
using System.Security.Cryptography;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback
{
    public interface IAiFeedbackStore
    {
        Task<AiFeedbackRecord> UpsertAsync(AiFeedbackRecord record, CancellationToken cancellationToken);
        Task<IReadOnlyList<AiFeedbackRecord>> ListOwnedAsync(string projectPseudonym, string actorPseudonym, CancellationToken cancellationToken);
        Task<bool> DeleteOwnedAsync(string projectPseudonym, string actorPseudonym, string subjectPseudonym, CancellationToken cancellationToken);
        Task<IReadOnlyList<AiFeedbackRecord>> ListRecentAsync(DateTime sinceUtc, int maximumCount, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the current time from the caller and returns a count as an int.
        /// </summary>
        Task<int> PruneExpiredAsync(DateTime utcNow, CancellationToken cancellationToken);
    }
}
