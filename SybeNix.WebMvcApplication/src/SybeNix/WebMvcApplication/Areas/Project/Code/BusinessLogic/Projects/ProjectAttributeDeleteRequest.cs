/*
 * Request with one Id and an Ids list that stays null unless it is set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectAttributeDeleteRequest
{
    public int Id { get; set; }
    public List<int> Ids { get; set; }
}
