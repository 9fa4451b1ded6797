/*
 * Permits any activation but refuses deactivation when the current and target user ids match.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public static class ProjectUserActiveStateHelper
{
    public static bool CanSetActiveState(int currentUserId, int targetUserId, bool isActive)
    {
        return isActive || currentUserId != targetUserId;
    }
}
