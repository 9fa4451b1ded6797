/*
 * Settings object with a caching-style master switch that defaults to on and a list of disabled
 * area names that defaults to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;

public sealed class ExperimentalWebAreaSettings
{
    public bool Enabled { get; set; } = true;
    public string[] DisabledAreas { get; set; } = [];
}
