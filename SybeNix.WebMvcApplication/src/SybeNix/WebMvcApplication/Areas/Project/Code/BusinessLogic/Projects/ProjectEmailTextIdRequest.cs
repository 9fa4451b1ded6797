/*
 * Request with one Id and an Ids array that defaults to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectEmailTextIdRequest
{
    public int Id { get; set; }
    public int[] Ids { get; set; } = [];
}
