/*
 * Result codes for project user group operations: permission, input, missing groups or users,
 * read-only external groups, groups still holding users, and the current user.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement
{
    public enum ProjectUserGroupCode
    {
        Succeeded,
        Denied,
        InvalidInput,
        GroupNotFound,
        UserNotFound,
        ExternalGroupReadOnly,
        GroupHasUsers,
        CurrentUserProtected,
    }
}
