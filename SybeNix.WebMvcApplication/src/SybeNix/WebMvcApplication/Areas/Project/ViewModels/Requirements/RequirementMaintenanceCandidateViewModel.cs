/*
 * Describes one test case that a requirement change may affect, with the reasons for that impact
 * and, when present, the latest decision and its UTC time.
 */
using RuntimeWebMain.AI.RequirementMaintenance;
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementMaintenanceCandidateViewModel
{
    public required int TestCaseId { get; init; }

    public required string Title { get; init; }

    public required IReadOnlyList<RequirementMaintenanceImpactReason> Reasons { get; init; }

    public RequirementMaintenanceDecisionKind? LatestDecision { get; init; }

    public DateTime? LatestDecisionUtc { get; init; }
}
