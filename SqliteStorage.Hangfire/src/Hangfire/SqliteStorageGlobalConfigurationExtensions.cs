using SqliteStorage.Hangfire;

namespace Hangfire;

/// <summary>
/// Extension methods for registering the SQLite storage with Hangfire's
/// <see cref="IGlobalConfiguration"/> fluent builder.
/// </summary>
public static class SqliteStorageGlobalConfigurationExtensions
{
    /// <summary>
    /// Configures Hangfire to use SQLite as the job storage.
    /// </summary>
    /// <param name="configuration">The target configuration.</param>
    /// <param name="nameOrConnectionString">
    /// Either a database file path (e.g. <c>hangfire.db</c>) or a full SQLite connection string.
    /// </param>
    /// <param name="options">Optional tuning options.</param>
    public static IGlobalConfiguration<SqliteStorage.Hangfire.SqliteStorage> UseSqliteStorage(
        this IGlobalConfiguration configuration,
        string nameOrConnectionString = "hangfire.db",
        SqliteStorageOptions options = null)
    {
        // A null options argument falls back to default SqliteStorageOptions, so callers can pass
        // only a file path or connection string.
        var storage = new SqliteStorage.Hangfire.SqliteStorage(nameOrConnectionString, options ?? new SqliteStorageOptions());
        // UseStorage returns the typed builder, so further fluent calls can still see the concrete
        // SqliteStorage type.
        return configuration.UseStorage(storage);
    }
}
