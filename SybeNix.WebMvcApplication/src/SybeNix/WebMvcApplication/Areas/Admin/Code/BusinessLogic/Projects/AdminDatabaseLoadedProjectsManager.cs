using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;

/// <summary>
/// One report of a project opened by a client: which project, when, on which machine, by whom.
/// </summary>
public sealed class AdminLoadedProjectDatabaseModel
{
    public string ProjectUnique { get; set; }
    public DateTime? TimeStamp { get; set; }
    public string ClientMachineUnique { get; set; }
    public string UserUnique { get; set; }
}

/// <summary>
/// The list of opened projects in the admin database's [LoadedProjects] table.
/// </summary>
public static class AdminDatabaseLoadedProjectsManager
{
    public static IReadOnlyList<AdminLoadedProjectDatabaseModel> GetAll()
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.Query<AdminLoadedProjectDatabaseModel>(
            "SELECT [ProjectUnique], [TimeStamp], [ClientMachineUnique], [UserUnique] FROM [LoadedProjects]").AsList();
    }

    /// <summary>
    /// Reports a project as opened on this server: its row gets the current time stamp, or is added.
    /// </summary>
    public static void Report(string projectUnique)
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        var row = new { ProjectUnique = projectUnique, TimeStamp = DateTime.Now };
        if (db.Execute("UPDATE [LoadedProjects] SET [TimeStamp]=@TimeStamp WHERE [ProjectUnique]=@ProjectUnique AND [ClientMachineUnique] IS NULL", row) == 0)
            db.Execute("INSERT INTO [LoadedProjects] ([ProjectUnique], [TimeStamp]) VALUES (@ProjectUnique, @TimeStamp)", row);
    }

    public static int CountAll()
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.ExecuteScalar<int>("SELECT COUNT(*) FROM [LoadedProjects]");
    }

    /// <summary>
    /// Empties the list and returns the number of rows removed.
    /// </summary>
    public static int DeleteAll()
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.Execute("DELETE FROM [LoadedProjects]");
    }
}
