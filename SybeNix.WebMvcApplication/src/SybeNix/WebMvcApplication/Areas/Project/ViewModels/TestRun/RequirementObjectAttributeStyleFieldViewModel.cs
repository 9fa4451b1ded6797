/*
 * Describes one requirement attribute style field: id, caption, name, default value and whether
 * several instances may exist.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class RequirementObjectAttributeStyleFieldViewModel
{
    public int Id { get; set; }
    public string Caption { get; set; }
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public bool AllowMultipleInstances { get; set; }
}
