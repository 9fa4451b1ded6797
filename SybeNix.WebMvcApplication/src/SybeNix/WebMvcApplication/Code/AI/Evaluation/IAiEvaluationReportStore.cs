/*
 * Store contract for AI evaluation runs and their ratings: runs are saved, fetched by Guid or
 * listed by recency, and ratings are saved and listed per run.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Evaluation
{
    public interface IAiEvaluationReportStore
    {
        Task SaveRunAsync(AiEvaluationStoredRun run, CancellationToken cancellationToken);
        Task<AiEvaluationStoredRun> GetRunAsync(Guid runId, CancellationToken cancellationToken);
        /// <summary>
        /// The caller caps the list with maximumCount.
        /// </summary>
        Task<IReadOnlyList<AiEvaluationStoredRun>> ListRecentRunsAsync(int maximumCount, CancellationToken cancellationToken);
        Task SaveRatingAsync(AiEvaluationStoredRating rating, CancellationToken cancellationToken);
        Task<IReadOnlyList<AiEvaluationStoredRating>> ListRatingsAsync(Guid runId, CancellationToken cancellationToken);
    }
}
