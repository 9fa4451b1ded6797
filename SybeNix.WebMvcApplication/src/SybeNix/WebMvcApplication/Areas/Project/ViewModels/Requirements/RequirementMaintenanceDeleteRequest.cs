/*
 * Asks to delete one requirement baseline, guarded by the revision the client expects.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementMaintenanceDeleteRequest
{
    public int RequirementId { get; set; }

    public Guid BaselineId { get; set; }

    public long ExpectedRevision { get; set; }
}
