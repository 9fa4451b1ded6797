/*
 * Detail model of an email text with its Id, name, subject and full content.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectEmailTextDetailViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Subject { get; set; }
    public string Content { get; set; }
}
