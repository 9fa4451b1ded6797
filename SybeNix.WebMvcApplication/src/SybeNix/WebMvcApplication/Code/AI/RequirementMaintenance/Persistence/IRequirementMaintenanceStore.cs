/*
 * Persists a requirement's maintenance baseline and the decisions made against it, scoped by
 * project and user. Writes to a baseline carry the revision the caller expects, and decisions are
 * read per baseline id and revision.
 */
using RuntimeWebMain.AI.RequirementMaintenance;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;

public interface IRequirementMaintenanceStore
{
    Task<RequirementMaintenanceBaselineBinding?> GetBaselineAsync(
        string projectReference,
        string userReference,
        int requirementId,
        CancellationToken cancellationToken);

    /// <summary>
    /// expectedRevision is the revision the caller read before saving; the returned binding is the
    /// one stored.
    /// </summary>
    Task<RequirementMaintenanceBaselineBinding> SaveBaselineAsync(
        string projectReference,
        string userReference,
        RequirementMaintenanceSnapshot snapshot,
        long expectedRevision,
        CancellationToken cancellationToken);

    /// <summary>
    /// Needs both the baseline id and its expected revision, as well as the requirement id and
    /// scope.
    /// </summary>
    Task DeleteBaselineAsync(
        Guid baselineId,
        long expectedRevision,
        string projectReference,
        string userReference,
        int requirementId,
        CancellationToken cancellationToken);

    Task<RequirementMaintenanceDecisionBinding> SaveDecisionAsync(
        RequirementMaintenanceDecisionBinding decision,
        CancellationToken cancellationToken);

    /// <summary>
    /// Decisions are tied to one baseline revision, so reading another revision gives that
    /// revision's decisions.
    /// </summary>
    Task<IReadOnlyList<RequirementMaintenanceDecisionBinding>> GetDecisionsAsync(
        Guid baselineId,
        long baselineRevision,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken);
}

public enum RequirementMaintenanceDecisionKind
{
    MaintenanceRequired = 1,
    NoMaintenanceRequired = 2
}
