/*
 * List row of a text module with the integer category, its display text, the name and an HTML
 * excerpt.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectTextModuleInListViewModel
{
    public int Id { get; set; }
    public int Category { get; set; }
    public string CategoryText { get; set; }
    public string Name { get; set; }
    public string HtmlExcerpt { get; set; }
}
