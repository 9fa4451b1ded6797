/*
 * Keeps named report data source profiles as one JSON list under a single admin settings key, with
 * connection strings stored encrypted, and runs queries and schema reads against SQL Server or
 * VistaDB through them. Every operation reads the whole list fresh from settings, while Save and
 * Delete rewrite the whole list inside StoreLock so two edits in this process cannot overwrite
 * each other. Reads take no lock. Query paths (ExecuteTable and GetSchema by id) only find enabled
 * profiles, whereas GetProfile and TestConnection also find disabled ones.
 */
using System.Data;
using System.Data.Common;
using System.Threading;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using VistaDB.Provider;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

public static class ReportDataSourceProfileStore
{
  /// <summary>
  /// Guards the read-modify-write of the settings value; it is static, so it only serializes
  /// callers within this process.
  /// </summary>
  private static readonly Lock StoreLock = new();
  private const string SettingsKey = "ReportDesigner.DataSourceProfiles";
  public const string SqlServerProvider = "SqlServer";
  public const string VistaDbProvider = "VistaDB";

  public static IReadOnlyList<ReportDataSourceProfileSummary> GetProfiles(bool enabledOnly = false)
    => ReadProfiles().Where(x => !enabledOnly || x.IsEnabled).OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).Select(ToSummary).ToArray();

  public static ReportDataSourceProfileSummary? GetProfile(string id)
  {
    var profile = FindProfile(id, false);
    return profile == null ? null : ToSummary(profile);
  }

  public static string Save(string? id, string name, string provider, string? connectionString, bool isEnabled, int commandTimeoutSeconds)
  {
    // The length check runs after trimming, so a name of only spaces becomes empty and is
    // rejected.
    name = name.Trim();
    // Runs before the lock, so an unknown or differently cased provider such as "sqlserver" throws
    // before anything is read.
    provider = NormalizeProvider(provider);
    if (name.Length is < 1 or > 120) throw new ArgumentException("Der Name muss zwischen 1 und 120 Zeichen lang sein.");
    if (commandTimeoutSeconds is < 1 or > 600) throw new ArgumentOutOfRangeException(nameof(commandTimeoutSeconds));

    using var _ = StoreLock.EnterScope();
    var profiles = ReadProfiles();
    var profile = profiles.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.Ordinal));
    if (profile == null)
    {
      // A non-blank id that matches nothing means the profile no longer exists, so it is not
      // silently recreated; a blank id means a new profile.
      if (!string.IsNullOrWhiteSpace(id)) throw new KeyNotFoundException("Report data source was removed.");
      // A connection string is only required for a new profile.
      if (string.IsNullOrWhiteSpace(connectionString)) throw new ArgumentException("Ein Verbindungsstring ist erforderlich.");
      // The "N" format gives 32 hex digits without hyphens.
      profile = new StoredReportDataSourceProfile { Id = Guid.NewGuid().ToString("N") };
      profiles.Add(profile);
    }

    profile.Name = name;
    profile.Provider = provider;
    profile.IsEnabled = isEnabled;
    profile.CommandTimeoutSeconds = commandTimeoutSeconds;
    // On an edit, a blank connection string keeps the existing encrypted value instead of clearing
    // it.
    if (!string.IsNullOrWhiteSpace(connectionString)) profile.ProtectedConnectionString = EncryptionHelper.Protect(connectionString.Trim());
    WriteProfiles(profiles);
    return profile.Id;
  }

  public static void Delete(string id)
  {
    using var _ = StoreLock.EnterScope();
    var profiles = ReadProfiles();
    // An unknown id removes nothing, yet the list is still written back and no error is raised.
    profiles.RemoveAll(x => string.Equals(x.Id, id, StringComparison.Ordinal));
    WriteProfiles(profiles);
  }

  public static void TestConnection(string? id, string? provider, string? connectionString)
  {
    // The provider always comes from the argument, not from the stored profile, and a supplied
    // connection string wins over the id.
    var resolved = ResolveConnection(id, provider, connectionString, false);
    using var connection = CreateConnection(resolved.Provider, resolved.ConnectionString);
    connection.Open();
  }

  public static DataTable ExecuteTable(string id, string sql, IEnumerable<KeyValuePair<string, object>>? parameters = null)
  {
    var profile = FindProfile(id, true) ?? throw new InvalidOperationException("Das Datenquellenprofil wurde nicht gefunden oder ist deaktiviert.");
    return ExecuteTable(profile.Provider, Unprotect(profile), sql, profile.CommandTimeoutSeconds, parameters);
  }

  public static IReadOnlyList<ReportDataSourceTableSchema> GetSchema(string id)
  {
    var profile = FindProfile(id, true) ?? throw new InvalidOperationException("Das Datenquellenprofil wurde nicht gefunden oder ist deaktiviert.");
    return ReadSchema(profile.Provider, Unprotect(profile));
  }

  public static IReadOnlyList<ReportDataSourceTableSchema> GetSchema(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
  {
    // Picks the provider from the project's provider name, e.g. "System.Data.SqlClient" gives
    // SqlServer; a null or any other name gives VistaDB. The project's connection string is used
    // as is, without decryption.
    var provider = project.ConnectionString.ProviderName?.Contains("sqlclient", StringComparison.OrdinalIgnoreCase) == true ? SqlServerProvider : VistaDbProvider;
    return ReadSchema(provider, project.ConnectionString.ConnectionString);
  }

  private static DataTable ExecuteTable(string provider, string connectionString, string sql, int timeout, IEnumerable<KeyValuePair<string, object>>? parameters)
  {
    using var connection = CreateConnection(provider, connectionString);
    using var command = connection.CreateCommand();
    // Lets report SQL stay provider-neutral for booleans, e.g. "WHERE Active = $(TRUE)" becomes
    // "WHERE Active = 1".
    command.CommandText = ReplaceBooleanPlaceholders(sql);
    command.CommandTimeout = timeout;
    // Parameters are created through the provider-neutral factory; names are passed unchanged.
    foreach (var (name, value) in parameters ?? [])
    {
      var parameter = command.CreateParameter();
      parameter.ParameterName = name;
      parameter.Value = value;
      command.Parameters.Add(parameter);
    }
    connection.Open();
    using var reader = command.ExecuteReader();
    // Invariant locale so the loaded table's culture-sensitive handling does not follow the server
    // thread's culture.
    var table = new DataTable { Locale = System.Globalization.CultureInfo.InvariantCulture };
    table.Load(reader);
    return table;
  }

  private static string ReplaceBooleanPlaceholders(string sql)
    => sql.Replace("$(true)", "1", StringComparison.OrdinalIgnoreCase).Replace("$(false)", "0", StringComparison.OrdinalIgnoreCase);

  private static IReadOnlyList<ReportDataSourceTableSchema> ReadSchema(string provider, string connectionString)
  {
    using var connection = CreateConnection(provider, connectionString);
    connection.Open();
    var tables = connection.GetSchema("Tables");
    var columns = connection.GetSchema("Columns");

    // The schema collections name their columns differently per provider, so Read tries several
    // spellings. For each table, all column rows are scanned, so the work grows with tables times
    // columns.
    return tables.Rows.Cast<DataRow>().Where(row => IsRegularTable(Read(row, "TABLE_TYPE", "TableType"))).Select(row =>
    {
      var schema = Read(row, "TABLE_SCHEMA", "TableSchema", "OWNER");
      var name = Read(row, "TABLE_NAME", "TableName", "NAME");
      // Columns match on table name and, when the table has a schema, on schema too; with an empty
      // schema, same-named tables in different schemas share columns.
      var tableColumns = columns.Rows.Cast<DataRow>().Where(column => string.Equals(Read(column, "TABLE_NAME", "TableName"), name, StringComparison.OrdinalIgnoreCase) && (string.IsNullOrEmpty(schema) || string.Equals(Read(column, "TABLE_SCHEMA", "TableSchema", "OWNER"), schema, StringComparison.OrdinalIgnoreCase))).Select(column => new ReportDataSourceColumnSchema(Read(column, "COLUMN_NAME", "ColumnName", "NAME"), Read(column, "DATA_TYPE", "DataType", "TYPE_NAME"))).Where(column => !string.IsNullOrWhiteSpace(column.Name)).ToArray();
      return new ReportDataSourceTableSchema(schema, name, tableColumns);
    }).Where(table => !string.IsNullOrWhiteSpace(table.Name)).OrderBy(table => table.Schema, StringComparer.CurrentCultureIgnoreCase).ThenBy(table => table.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
  }

  /// <summary>
  /// Any provider that normalizes to something other than SqlServer opens VistaDB; unknown values
  /// throw in NormalizeProvider.
  /// </summary>
  private static DbConnection CreateConnection(string provider, string connectionString)
    => NormalizeProvider(provider) == SqlServerProvider ? new SqlConnection(connectionString) : new VistaDBConnection(connectionString);

  /// <summary>
  /// Returns the value of the first table column whose name matches any candidate, ignoring case;
  /// the order follows the table's columns, not the candidate list. A missing column or DBNull
  /// gives an empty string.
  /// </summary>
  private static string Read(DataRow row, params string[] names)
    => row.Table.Columns.Cast<DataColumn>().FirstOrDefault(candidate => names.Any(name => string.Equals(candidate.ColumnName, name, StringComparison.OrdinalIgnoreCase))) is { } column && row[column] != DBNull.Value ? Convert.ToString(row[column]) ?? string.Empty : string.Empty;

  /// <summary>
  /// Keeps rows with no type or a type containing "TABLE", e.g. "BASE TABLE", and drops types such
  /// as "VIEW".
  /// </summary>
  private static bool IsRegularTable(string? value)
    => string.IsNullOrWhiteSpace(value) || value.Contains("TABLE", StringComparison.OrdinalIgnoreCase);

  private static (string Provider, string ConnectionString) ResolveConnection(string? id, string? provider, string? connectionString, bool enabledOnly)
  {
    if (!string.IsNullOrWhiteSpace(connectionString)) return (NormalizeProvider(provider), connectionString.Trim());
    var profile = FindProfile(id, enabledOnly) ?? throw new InvalidOperationException("Das Datenquellenprofil wurde nicht gefunden.");
    return (NormalizeProvider(provider), Unprotect(profile));
  }

  private static StoredReportDataSourceProfile? FindProfile(string? id, bool enabledOnly)
    => ReadProfiles().FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.Ordinal) && (!enabledOnly || x.IsEnabled));

  private static string Unprotect(StoredReportDataSourceProfile profile)
    => EncryptionHelper.Unprotect(profile.ProtectedConnectionString);

  /// <summary>
  /// Matching is exact and case-sensitive, so only the two constants pass; null or anything else
  /// throws.
  /// </summary>
  private static string NormalizeProvider(string? provider) => provider switch
  {
    SqlServerProvider => SqlServerProvider,
    VistaDbProvider => VistaDbProvider,
    _ => throw new ArgumentException("Unbekannter Datenbankprovider.", nameof(provider)),
  };

  /// <summary>
  /// The last flag reports whether a connection string is stored without exposing it.
  /// </summary>
  private static ReportDataSourceProfileSummary ToSummary(StoredReportDataSourceProfile profile)
    => new(profile.Id, profile.Name, profile.Provider, profile.IsEnabled, profile.CommandTimeoutSeconds, !string.IsNullOrWhiteSpace(profile.ProtectedConnectionString));

  private static List<StoredReportDataSourceProfile> ReadProfiles()
  {
    var json = AdminDatabaseSettingsManager.GetValue(SettingsKey);
    // A missing or blank value, or JSON "null", yields an empty list.
    return string.IsNullOrWhiteSpace(json) ? [] : JsonConvert.DeserializeObject<List<StoredReportDataSourceProfile>>(json) ?? [];
  }

  private static void WriteProfiles(List<StoredReportDataSourceProfile> profiles)
    => AdminDatabaseSettingsManager.SetValue(SettingsKey, JsonConvert.SerializeObject(profiles));

  private sealed class StoredReportDataSourceProfile
  {
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// These defaults apply when a stored JSON entry lacks the property.
    /// </summary>
    public string Provider { get; set; } = SqlServerProvider;
    public string ProtectedConnectionString { get; set; } = string.Empty;
    public bool IsEnabled { get; set; } = true;
    public int CommandTimeoutSeconds { get; set; } = 30;
  }
}
