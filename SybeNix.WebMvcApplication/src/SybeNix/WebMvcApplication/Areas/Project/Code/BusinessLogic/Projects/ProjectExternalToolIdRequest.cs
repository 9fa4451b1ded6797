/*
 * Request with one Id and an Ids array that is null unless it is set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectExternalToolIdRequest
{
    public int Id { get; set; }
    public int[] Ids { get; set; }
}
