/*
 * Holds one id and an id array that stays empty unless set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public sealed class ProjectUserDeleteRequest
{
    public int Id { get; set; }
    public int[] Ids { get; set; } = [];
}
