/*
 * Asks for a baseline of one requirement, giving the revision and object version the client
 * expects.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementMaintenanceBaselineRequest
{
    public int RequirementId { get; set; }

    public long ExpectedRevision { get; set; }

    public string ExpectedObjectVersion { get; set; }
}
