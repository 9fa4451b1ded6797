using Microsoft.Data.Sqlite;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Database;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectUsersController
{
    /// <summary>
    /// The server's admin database, whose active users use up the licences, and the app manager
    /// that finds the server's projects.
    /// </summary>
    private WindowsClientDatabase CurrentDatabase => new(AdminDatabaseStorageHelper.GetConnection, Am);

    /// <summary>
    /// Finds and loads the server's other projects, in which the Windows client signs in too.
    /// </summary>
    private IAppManager WindowsClientAuthenticationManager => Am;
}
