/*
 * Save request for a text module; Category is typed object, so it must be converted before use.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectTextModuleSaveRequest
{
    public object Category { get; set; }
    public string Name { get; set; }
    public int Id { get; set; }
    public string Html { get; set; }
}
