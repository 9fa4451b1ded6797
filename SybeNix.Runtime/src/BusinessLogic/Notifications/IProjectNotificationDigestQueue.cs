/*
 * Offers one notification for a recipient's project digest; the bool reports whether it was
 * queued.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Notifications
{
    public interface IProjectNotificationDigestQueue
    {
        bool TryQueue(Project project, User recipient, ProjectNotification notification);
    }
}
