/*
 * List row for an attribute style: Id, name, category, display name, and integer field and usage
 * counts.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectAttributeStyleInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string CategoryName { get; set; }
    public string DisplayName { get; set; }
    public int FieldCount { get; set; }
    public int UsageCount { get; set; }
}
