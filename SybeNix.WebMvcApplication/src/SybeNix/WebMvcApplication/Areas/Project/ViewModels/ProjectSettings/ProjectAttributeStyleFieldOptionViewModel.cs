/*
 * Settable Id, Caption, Name, DefaultValue and AllowMultipleInstances, the same members as
 * PerformedTestsObjectAttributeStyleFieldViewModel.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectAttributeStyleFieldOptionViewModel
{
    public int Id { get; set; }
    public string Caption { get; set; }
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public bool AllowMultipleInstances { get; set; }
}
