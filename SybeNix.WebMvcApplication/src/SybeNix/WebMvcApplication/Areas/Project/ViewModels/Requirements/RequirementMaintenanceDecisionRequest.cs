/*
 * Records a decision on one affected test case, tied to a requirement, to a baseline by id and
 * revision, and to the requirement's current object version.
 */
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementMaintenanceDecisionRequest
{
    public int RequirementId { get; set; }

    public Guid DecisionId { get; set; }

    public Guid BaselineId { get; set; }

    public long BaselineRevision { get; set; }

    public int TestCaseId { get; set; }

    public string CurrentObjectVersion { get; set; }

    public RequirementMaintenanceDecisionKind Decision { get; set; }
}
