/*
 * List row of an email text that holds an excerpt field instead of the full content.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectEmailTextInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Subject { get; set; }
    public string ContentExcerpt { get; set; }
}
