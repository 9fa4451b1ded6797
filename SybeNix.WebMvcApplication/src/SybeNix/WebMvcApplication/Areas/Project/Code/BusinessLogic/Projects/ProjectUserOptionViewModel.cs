/*
 * Option pair of a Value and its display Text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectUserOptionViewModel
{
    public string Value { get; set; }
    public string Text { get; set; }
}
