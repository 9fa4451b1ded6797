/*
 * Store contract for AI evaluation candidates: drafts are created, fetched by Guid, listed up to a
 * cap, and reviewed with a new status.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Feedback;
using System.Security.Cryptography;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback
{
    public interface IAiEvaluationCandidateStore
    {
        Task<AiEvaluationCandidate> CreateDraftAsync(AiEvaluationCandidate candidate, CancellationToken cancellationToken);
        Task<AiEvaluationCandidate> GetAsync(Guid candidateId, CancellationToken cancellationToken);
        Task<IReadOnlyList<AiEvaluationCandidate>> ListAsync(int maximumCount, CancellationToken cancellationToken);
        /// <summary>
        /// Takes an expected revision with the new status, a reviewer pseudonym and a review time
        /// from the caller, and returns the candidate.
        /// </summary>
        Task<AiEvaluationCandidate> ReviewAsync(Guid candidateId, int expectedRevision, AiEvaluationCandidateStatus status, string reviewerPseudonym, DateTime reviewedUtc, CancellationToken cancellationToken);
    }
}
