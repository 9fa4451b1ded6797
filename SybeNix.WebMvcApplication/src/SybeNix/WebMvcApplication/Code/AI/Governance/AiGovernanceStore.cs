/*
 * Store contract for AI governance policies: list all, get those applicable to an optional profile
 * and scenario, upsert, delete by id, and read a policy's consumption, plus the scopes a policy
 * can have.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RuntimeWebMain.AI;
using System.Security.Cryptography;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Code.AI.Governance
{
    public interface IAiGovernanceStore
    {
        Task<IReadOnlyList<AiGovernancePolicy>> ListAsync(CancellationToken cancellationToken);
        Task<IReadOnlyList<AiGovernancePolicy>> GetApplicableAsync(string? profileId, string? scenarioId, CancellationToken cancellationToken);
        Task UpsertAsync(AiGovernancePolicy policy, CancellationToken cancellationToken);
        Task DeleteAsync(Guid policyId, CancellationToken cancellationToken);
        /// <summary>
        /// Takes both a minute start and a month start in UTC for one policy.
        /// </summary>
        Task<AiGovernanceConsumption> GetConsumptionAsync(AiGovernancePolicy policy, DateTime minuteStartUtc, DateTime monthStartUtc, CancellationToken cancellationToken);
    }

    public enum AiGovernanceScopeKind
    {
        Installation = 1,
        Profile = 2,
        Scenario = 3
    }
}
