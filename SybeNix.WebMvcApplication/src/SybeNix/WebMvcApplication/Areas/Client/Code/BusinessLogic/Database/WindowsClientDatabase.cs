using Microsoft.Data.Sqlite;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Database;

/// <summary>
/// The database a project controller's Windows-client processors work on: the server's admin
/// database and the app manager that finds the server's projects.
/// </summary>
public sealed record WindowsClientDatabase(Func<SqliteConnection> GetConnection, IAppManager AppManager);
