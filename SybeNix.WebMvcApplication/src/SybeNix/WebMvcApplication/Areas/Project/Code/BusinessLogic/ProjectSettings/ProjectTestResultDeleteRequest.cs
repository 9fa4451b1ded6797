/*
 * Request body with one Id and an Ids array that defaults to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed class ProjectTestResultDeleteRequest
{
    public int Id { get; set; }
    public int[] Ids { get; set; } = [];
}
