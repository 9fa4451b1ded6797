using Dapper;
using VistaDB.Provider;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.RestoreDrill;

public static class ProjectDatabaseConnectionExtensions
{
    /// <summary>
    /// Reads a project-wide setting (no user, no computer) straight from an opened project database.
    /// </summary>
    public static string? GetGlobalProjectSettingsValue(this VistaDBConnection connection, string name)
    {
        return connection.ExecuteScalar<string?>(
            "SELECT TOP 1 [Value] FROM [Settings] WHERE [Name]=@Name AND ([Scope]='Project' OR [Scope]='RuntimeType') " +
            "AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')",
            new { Name = name });
    }
}
