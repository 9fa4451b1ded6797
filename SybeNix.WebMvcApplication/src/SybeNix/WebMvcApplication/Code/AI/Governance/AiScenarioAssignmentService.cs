/*
 * Store contract for AI scenario assignments, listed, fetched, upserted or deleted by Guid, with
 * the scope kind an assignment has.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RuntimeWebMain.AI;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Code.AI.Governance
{
    /// <summary>
    /// Project is 1 and Installation 2, the reverse of AiAccessScopeKind, so values must not be
    /// cast between the two enums.
    /// </summary>
    public enum AiAssignmentScopeKind
    {
        Project = 1,
        Installation = 2
    }

    public interface IAiScenarioAssignmentStore
    {
        Task<IReadOnlyList<AiScenarioAssignment>> ListAsync(CancellationToken cancellationToken);
        Task<AiScenarioAssignment?> GetAsync(Guid assignmentId, CancellationToken cancellationToken);
        Task UpsertAsync(AiScenarioAssignment assignment, CancellationToken cancellationToken);
        Task DeleteAsync(Guid assignmentId, CancellationToken cancellationToken);
    }
}
