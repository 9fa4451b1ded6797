/*
 * Builds a SHA-256 fingerprint proof of a SQLite snapshot file and prints it as JSON from the
 * command line. RunAsync checks the argument shape and the path location, then Execute checks the
 * file, its folder chain and the project GUIDs, hashes the file, and opens it read-only. Every
 * user table except the two chat tables is digested row by row, with the audit table kept in its
 * own hash. Chats of the given projects, and turns belonging to those chats, are only counted; all
 * other chat and turn rows are digested. The file is hashed again at the end to report whether
 * reading changed it.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
namespace SybeNix.WebMvcApplication.Code.AI.Demo;

/// <summary>
/// Offline proof over a read-only SQLite snapshot: fingerprints the non-chat tables, the audit table and
/// the chat rows outside the reviewed projects, and counts the chats and turns of the reviewed projects.
/// </summary>
public static class AdminChatInvariantCommand
{
    /// <summary>
    /// Execute throws InvalidDataException when any of these names is absent from the schema's
    /// table list.
    /// </summary>
    private static readonly string[] RequiredTables = new[]
    {
        "AiProjectChats", "AiProjectChatTurns", "AiAuditEvents", "AiDemoBudgetReservations",
        "AiExecutionUsage", "AiProviderConnections", "AiProtectedSecrets",
    };

    /// <summary>
    /// One entry per digested non-chat table, including the audit table, in ordinal name order.
    /// </summary>
    public sealed record TableProof(string Table, long Rows, string SHA256);
    /// <summary>
    /// SourceSnapshotSHA256 is the file hash taken before opening; SourceSnapshotUnchanged compares
    /// it with the hash taken after all reads.
    /// </summary>
    public sealed record Proof(string SourceSnapshotSHA256, bool SourceSnapshotUnchanged, string NonChatInvariantHash,
        string AuditInvariantHash, long AuditRowCount, string UnscopedChatAndTurnHash, long ScopedChatCount,
        long ScopedTurnCount, IReadOnlyList<TableProof> TableProof, bool SeparateAuditInvariant, bool NoRowsOrSecretsOutput,
        string WorkingCopy);
    public const string Switch = "--admin-chat-invariant";

    /// <summary>
    /// Expects exactly three arguments: the switch, the snapshot path and a comma-separated GUID
    /// list. Returns 0 after printing the proof, or 1 after logging; the console error shows only
    /// the exception type name.
    /// </summary>
    public static Task<int> RunAsync(string[] args)
    {
        try
        {
            if (args.Length != 3 || args[0] != Switch || !IsPrivateSnapshot(args[1]))
                throw new ArgumentException("Expected a private snapshot and one or two reviewed project GUIDs.");
            Console.WriteLine(JsonSerializer.Serialize(Execute(args[1], args[2].Split(','))));
            return Task.FromResult(0);
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error(ex, "Offline admin snapshot invariant validation failed.");
            Console.Error.WriteLine("Admin snapshot invariant failed (" + ex.GetType().FullName + ").");
            return Task.FromResult(1);
        }
    }

    /// <summary>
    /// GetFullPath collapses ".." segments before the case-insensitive prefix test, so a path that
    /// climbs out of the Backups or Work folder is rejected.
    /// </summary>
    private static bool IsPrivateSnapshot(string path)
    {
        if (!Path.IsPathFullyQualified(path)) return false;
        var full = Path.GetFullPath(path);
        var root = @"C:\ProgramData\SybeNix\TryMaintenance\";
        return full.StartsWith(root + @"Backups\", StringComparison.OrdinalIgnoreCase) ||
            full.StartsWith(root + @"Work\", StringComparison.OrdinalIgnoreCase);
    }

    public static Proof Execute(string snapshotPath, IReadOnlyList<string> projectReferences)
    {
        // The extension test is case-insensitive, so ".SQLite" is accepted.
        if (!Path.IsPathFullyQualified(snapshotPath) || !File.Exists(snapshotPath) ||
            !string.Equals(Path.GetExtension(snapshotPath), ".sqlite", StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("An existing absolute SQLite snapshot path is required.");
        var source = new FileInfo(snapshotPath);
        // Walks from the file to its folder and then up each parent to the root, rejecting any
        // entry marked as a reparse point.
        for (var directory = (FileSystemInfo?)source; directory is not null; directory = directory is FileInfo file ? file.Directory : ((DirectoryInfo)directory).Parent)
            if ((directory.Attributes & FileAttributes.ReparsePoint) != 0)
                throw new InvalidOperationException("Reparse snapshot paths are not permitted.");
        if (projectReferences.Count is < 1 or > 2) throw new ArgumentException("One or two reviewed project GUIDs are required.");
        var scope = new HashSet<Guid>();
        // Only the hyphenated "D" format is accepted; an empty GUID fails, and a repeated GUID
        // fails because HashSet.Add returns false.
        foreach (var value in projectReferences)
            if (!Guid.TryParseExact(value, "D", out var id) || id == Guid.Empty || !scope.Add(id))
                throw new ArgumentException("Distinct nonempty project GUIDs are required.");
        // Journal, WAL or shared-memory files mean the main file alone may not hold the database's
        // current contents.
        var inherited = new[] { "-journal", "-wal", "-shm" };
        if (inherited.Any(suffix => File.Exists(snapshotPath + suffix)))
            throw new InvalidOperationException("SQLite snapshot sidecars require recovery before fingerprinting.");
        var before = HashFile(snapshotPath);
        using var connection = AdminDatabaseStorageHelper.CreateConnection(new FileInfo(snapshotPath), Microsoft.Data.Sqlite.SqliteOpenMode.ReadOnly);
        connection.Open();
        using var pragma = connection.CreateCommand();
        // query_only refuses writes on this connection in addition to the read-only open mode.
        pragma.CommandText = "PRAGMA query_only = ON"; pragma.ExecuteNonQuery();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT name FROM sqlite_schema WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
        var tables = new List<string>();
        using (var reader = command.ExecuteReader()) while (reader.Read()) tables.Add(reader.GetString(0));
        // Ordinal sorting fixes the order of the nonChat lines and the tableProof entries, so both
        // are repeatable.
        tables.Sort(StringComparer.Ordinal);
        if (RequiredTables.Any(table => !tables.Contains(table)))
            throw new InvalidDataException("Required invariant table missing; review the snapshot schema.");
        var nonChat = new List<string>();
        var tableProof = new List<TableProof>();
        string? auditHash = null;
        long auditRows = 0;
        foreach (var table in tables.Where(table => table is not ("AiProjectChats" or "AiProjectChatTurns")))
        {
            command.CommandText = "SELECT * FROM " + Quote(table);
            var rows = new List<string>();
            var header = new StringBuilder();
            using (var reader = command.ExecuteReader())
            {
                // Column names and declared types form a header, so a schema change alters the
                // hash even in an empty table.
                for (var column = 0; column < reader.FieldCount; column++) header.Append(reader.GetName(column)).Append(':').Append(reader.GetDataTypeName(column)).Append(';');
                while (reader.Read()) rows.Add(RowDigest(reader));
            }
            // Sorting the row digests makes the table hash independent of the order SQLite returns
            // rows; duplicate rows are kept and counted.
            rows.Sort(StringComparer.Ordinal);
            var tableHash = Digest(header + "\n" + string.Join("\n", rows));
            // Other tables contribute lines like "Name|3|HASH" to the combined non-chat hash.
            if (table == "AiAuditEvents") { auditHash = tableHash; auditRows = rows.Count; }
            else nonChat.Add(table + "|" + rows.Count.ToString(CultureInfo.InvariantCulture) + "|" + tableHash);
            tableProof.Add(new TableProof(table, rows.Count, tableHash));
        }
        var scoped = new HashSet<Guid>();
        var unscoped = new List<string>();
        long chats = 0, turns = 0;
        command.CommandText = "SELECT * FROM [AiProjectChats]";
        using (var reader = command.ExecuteReader())
            while (reader.Read())
            {
                // A ProjectReference that does not parse or is outside the scope sends the row to
                // the unscoped digest; ChatId must parse, or Guid.Parse throws and RunAsync
                // returns 1.
                if (Guid.TryParse(Convert.ToString(reader["ProjectReference"], CultureInfo.InvariantCulture), out var reference) && scope.Contains(reference))
                { chats++; scoped.Add(Guid.Parse(Convert.ToString(reader["ChatId"], CultureInfo.InvariantCulture)!)); }
                else unscoped.Add("chat|" + RowDigest(reader));
            }
        // Turns must be read after chats, because the scoped set of chat ids is filled by the
        // previous loop.
        command.CommandText = "SELECT * FROM [AiProjectChatTurns]";
        using (var reader = command.ExecuteReader())
            while (reader.Read())
                if (scoped.Contains(Guid.Parse(Convert.ToString(reader["ChatId"], CultureInfo.InvariantCulture)!))) turns++;
                else unscoped.Add("turn|" + RowDigest(reader));
        // The "chat|" and "turn|" prefixes keep the two row kinds apart after sorting.
        unscoped.Sort(StringComparer.Ordinal);
        // The second file hash is taken while the read-only connection is still open.
        var after = HashFile(snapshotPath);
        // auditHash is set here because the required-table check guarantees the audit table was
        // visited in the loop.
        return new Proof(before, before == after, Digest(string.Join("\n", nonChat)), auditHash!, auditRows,
            Digest(string.Join("\n", unscoped)), chats, turns, tableProof, true, true, Path.GetFullPath(snapshotPath));
    }

    /// <summary>
    /// Each column becomes length-prefixed name, .NET field type and value text, so boundaries stay
    /// unambiguous; for example a column "Id" with value 7 of type System.Int64 encodes as
    /// "2:Id|12:System.Int64|1:7;". Nulls become "&lt;null&gt;", blobs base64, and numbers use
    /// invariant round-trip text.
    /// </summary>
    private static string RowDigest(IDataRecord reader)
    {
        var builder = new StringBuilder();
        for (var column = 0; column < reader.FieldCount; column++)
        {
            var value = reader.GetValue(column);
            string encoded = value is DBNull ? "<null>" : value is byte[] bytes ? Convert.ToBase64String(bytes)
                : value is DateTime time ? time.ToString("o", CultureInfo.InvariantCulture)
                : value is Guid guid ? guid.ToString("D")
                : value is double number ? number.ToString("R", CultureInfo.InvariantCulture)
                : value is float single ? single.ToString("R", CultureInfo.InvariantCulture)
                : value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString()!;
            var type = reader.GetFieldType(column).FullName!;
            var name = reader.GetName(column);
            builder.Append(name.Length).Append(':').Append(name).Append('|').Append(type.Length).Append(':')
                .Append(type).Append('|').Append(encoded.Length).Append(':').Append(encoded).Append(';');
        }
        return Digest(builder.ToString());
    }

    /// <summary>
    /// Wraps an identifier in double quotes, doubling any embedded quote.
    /// </summary>
    private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    /// <summary>
    /// Returns the uppercase hex SHA-256 of the UTF-8 bytes, 64 characters long.
    /// </summary>
    private static string Digest(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    private static string HashFile(string path) { using var file = File.OpenRead(path); return Convert.ToHexString(SHA256.HashData(file)); }
}
