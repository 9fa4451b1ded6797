using Microsoft.Data.Sqlite;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectUsersController
{
    /// <summary>
    /// The server's admin database, whose active users use up the licences.
    /// </summary>
    private Func<SqliteConnection> CurrentDatabase => AdminDatabaseStorageHelper.GetConnection;

    /// <summary>
    /// Finds and loads the server's other projects, in which the Windows client signs in too.
    /// </summary>
    private IAppManager WindowsClientAuthenticationManager => Am;
}
