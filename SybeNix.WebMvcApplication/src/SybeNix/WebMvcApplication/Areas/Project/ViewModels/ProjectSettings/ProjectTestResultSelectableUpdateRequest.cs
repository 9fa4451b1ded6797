/*
 * Carries a test result id and its new end-user selectability flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultSelectableUpdateRequest
{
    public int Id { get; set; }
    public bool IsSelectableByEndUser { get; set; }
}
