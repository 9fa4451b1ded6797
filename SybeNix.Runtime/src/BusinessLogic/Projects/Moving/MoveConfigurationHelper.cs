/*
 * Builds the move configuration for a project's database, choosing an embedded VistaDB file or SQL
 * Server from the project's settings. Each path fills a connection string builder, passes it to a
 * new configuration's Initialize, and returns that configuration.
 */
#nullable enable
using System.IO;
using Microsoft.Data.SqlClient;
using VistaDB.Provider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

public static class MoveConfigurationHelper
{
    public static IMoveConfiguration? Create(Project? project)
    {
        // A null project yields null rather than a configuration.
        if (project == null)
        {
            return null;
        }
        if (project.Settings.IsVistaDBDatabase)
        {
            return CreateVistaDBConfiguration(project.BaseFolderPath);
        }

        // Projects not using VistaDB take their SQL Server connection from the alternative
        // connection string in the configuration settings.
        return CreateSqlServerConfiguration(project.Settings.ConfigurationSettings.AlternativeConnectionString.ConnectionString);
    }

    public static IMoveConfiguration CreateSqlServerConfiguration(string connectionString)
    {
        SqlConnectionStringBuilder x_builder = new(connectionString);

        SqlServerMoveConfiguration x_config = new();
        x_config.Initialize(x_builder);
        return x_config;
    }


    public static IMoveConfiguration CreateVistaDBConfiguration(DirectoryInfo baseFolderPath)
    {
        // Runs against the base folder before the database path and connection string are built.
        VistaDBConvertHelper.CheckConvertToVistaDBLatest(baseFolderPath);
        var dbPath = ZetaShortPaths.ZspPathHelper.Combine(baseFolderPath.FullName, Project.FixVistaDBFileName);

        // Nonexclusive read-write mode lets other connections open the same file while this one is
        // in use.
        VistaDBConnectionStringBuilder builder = new()
        {
            DataSource = dbPath,
            OpenMode = VistaDB.VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
            Pooling = true,
        };

        VistaDBMoveConfiguration config = new();
        config.Initialize(builder);
        return config;
    }
}
