/*
 * Persisted record tying a maintenance snapshot to its baseline id, project, user, requirement,
 * revision and timestamps.
 */
using RuntimeWebMain.AI.RequirementMaintenance;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;

public sealed record RequirementMaintenanceBaselineBinding(Guid BaselineId, string ProjectReference,
    string UserReference, int RequirementId, long Revision,
    RequirementMaintenanceSnapshot Snapshot, DateTime CreatedUtc, DateTime ModifiedUtc)
{
}
