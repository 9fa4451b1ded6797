/*
 * Holds defaults for creating a project and the SQL Server values offered when moving one. The
 * move record carries only a HasStoredPassword flag, with no password field.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminProjectCreationDefaultsModel
{
    public string FolderPath { get; set; } = string.Empty;

    public string DatabaseKind { get; set; } = "vistadb";

    public string SqlServer { get; set; } = string.Empty;

    public string SqlDatabasePattern { get; set; } = "GARRAVIO_{Projektname}";

    public bool UseIntegratedSecurity { get; set; } = true;

    public string SqlUserName { get; set; } = string.Empty;

    /// <summary>
    /// Unlike the other strings here, it has no default, so it stays null unless set.
    /// </summary>
    public string SqlPassword { get; set; }

    public bool CreateDatabaseIfMissing { get; set; }

    public bool HasStoredSqlPassword { get; set; }
}

public sealed record AdminProjectCreationMoveDefaults(
    string Server,
    string Database,
    bool UseIntegratedSecurity,
    string UserName,
    bool CreateDatabaseIfMissing,
    bool HasStoredPassword);
