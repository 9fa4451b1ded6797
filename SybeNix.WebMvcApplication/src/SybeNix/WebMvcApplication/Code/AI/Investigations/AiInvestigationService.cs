/*
 * Planning statuses for AI investigations and a store contract for investigation jobs scoped by
 * project and user reference: list, get by id or idempotency hash, create, update and count per
 * project.
 */
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

namespace SybeNix.WebMvcApplication.Code.AI.Investigations
{
    public enum AiInvestigationPlanningStatus { Available = 1, NotMapped, Unavailable, Unauthorized, Conflict, Invalid }

    public interface IAiInvestigationStore
    {
        IReadOnlyList<AiInvestigationJob> ListOwned(string projectReference,string userReference,int limit=20);
        AiInvestigationJob GetOwned(Guid jobId,string projectReference,string userReference);
        AiInvestigationJob GetByIdempotencyHash(string projectReference,string userReference,string idempotencyKeyHash);
        AiInvestigationJob Create(AiInvestigationJob job);
        /// <summary>
        /// Updates through a bool result tied to an expected version id, so a caller sees whether
        /// its update took effect.
        /// </summary>
        bool TryUpdate(AiInvestigationJob job,Guid expectedVersionId);
        int Count(string projectReference);
    }
}
