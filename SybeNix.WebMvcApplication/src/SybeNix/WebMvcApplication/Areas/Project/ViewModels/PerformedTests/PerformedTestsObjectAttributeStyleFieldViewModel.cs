/*
 * Settable values of one attribute style field with no logic; strings start null, Id at zero,
 * AllowMultipleInstances false.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsObjectAttributeStyleFieldViewModel
{
    public int Id { get; set; }
    public string Caption { get; set; }
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public bool AllowMultipleInstances { get; set; }
}
