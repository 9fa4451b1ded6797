using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Database;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Keeps a local user's password the same in the other projects of this server, where the
/// Windows client signs in with the same login.
/// </summary>
public sealed class WindowsClientUserManagementProcessor(IAppManager appManager)
{
    /// <summary>
    /// Works on the server that the controller's current database belongs to.
    /// </summary>
    public WindowsClientUserManagementProcessor(WindowsClientDatabase database)
        : this(database.AppManager)
    {
    }

    /// <summary>
    /// Hands the changed password on to the user with the same login in every other available
    /// project; the user model refuses unrelated users and stale revisions itself. A project
    /// that cannot be loaded is skipped.
    /// </summary>
    public void SyncChangedLocalPassword(Project project, User user)
    {
        if (user.IsLdapUser || string.IsNullOrWhiteSpace(user.SamName))
        {
            return;
        }

        var others = ServerProjectInfoCentral.GetAllAvailableProjects(appManager)
            .Select(info => Guid.TryParse(info.ProjectUniqueID, out var id) ? id : Guid.Empty)
            .Where(id => id != Guid.Empty && id != project.UniqueID)
            .Distinct();
        foreach (var id in others)
        {
            try
            {
                using var loaded = FullProjectLoader.GetInfoByUnique(id.ToString("D"), appManager);
                var destination = loaded.Project?.IsLoaded == true ? loaded.Project.UserManager.GetUserBySamName(user.SamName) : null;
                if (destination != null && !destination.IsNull)
                {
                    user.SyncLocalPasswordTo(destination);
                }
            }
            catch (Exception ex)
            {
                appManager.Logger?.LogWarning("Password sync to project {ProjectId} failed ({ErrorType}).", id, ex.GetType().Name);
            }
        }
    }
}
