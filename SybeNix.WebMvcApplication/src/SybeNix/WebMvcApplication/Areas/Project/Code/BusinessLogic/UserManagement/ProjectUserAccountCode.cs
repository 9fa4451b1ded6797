/*
 * Result codes for project user account operations, plus an internal enum for the two modes an
 * account save can run in.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement
{
    public enum ProjectUserAccountCode
    {
        Succeeded,
        Denied,
        InvalidInput,
        UserNotFound,
        ExternalUserReadOnly,
        DuplicateUserName,
        CurrentUserProtected,
        LicenseLimit,
        PasswordInvalid,
    }

    /// <summary>
    /// Internal, so only this assembly can name a save mode; SafeAdministrativeAction is 0 and thus
    /// the default.
    /// </summary>
    internal enum ProjectUserAccountSaveMode
    {
        SafeAdministrativeAction,
        LocalWebEditor,
    }
}
