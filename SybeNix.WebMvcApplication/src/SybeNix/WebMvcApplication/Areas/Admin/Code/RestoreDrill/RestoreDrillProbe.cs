/*
 * Runs a restore drill over two backup zip archives. The project archive's database and
 * attachments are extracted into a fresh temporary directory and checked. The server archive's
 * SQLite database is then extracted and checked for integrity, for the schedules tied to that
 * project, and for Data Protection keys that cover the protected secrets it stores. Each archive
 * goes through OpenArchive (stream size bounds) and IndexArchive (entry names and total expanded
 * size), and each extracted entry goes through CopyCheckedAsync (length and CRC-32). RunCoreAsync
 * moves the result's Code forward before each stage, so a caught exception returns a result naming
 * the stage that failed.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Cronos;
using Dapper;
using ICSharpCode.SharpZipLib.Checksum;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Data.Sqlite;
using VistaDB;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.RestoreDrill;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Outcome of one drill. Code names the stage reached, or "passed". The counts are filled in stage
/// by stage, so a failed result keeps the counts gathered before the failing stage.
/// </summary>
public sealed record RestoreDrillResult(
    bool Passed,
    string Code,
    int ExternalAttachments,
    int ManagedAttachments,
    int Keys,
    int Schedules,
    int ScheduleRuns);

/// <summary>
/// Every check signals failure by throwing. Only RunCoreAsync turns the listed exception types into
/// a failed result.
/// </summary>
public static class RestoreDrillProbe
{
    /// <summary>
    /// Ceiling on the sum of declared uncompressed entry sizes in one archive, 1 GiB.
    /// </summary>
    private const long MaxExpandedArchiveBytes = 1024L * 1024 * 1024;
    /// <summary>
    /// Checked before any entry is examined, so an archive with a huge entry list is rejected
    /// without iterating it.
    /// </summary>
    private const int MaxArchiveEntries = 50_000;
    /// <summary>
    /// Compressed archive limit of 128 MiB, checked against the stream length before the zip
    /// directory is read.
    /// </summary>
    public const long MaximumArchiveBytes = 128L * 1024 * 1024;
    private const string AdminDatabaseFileName = "garravio.sqlite";
    /// <summary>
    /// Prefix of the key ring entries in the server archive. Only files directly under it are read;
    /// deeper paths are skipped.
    /// </summary>
    private const string KeyDirectory = "DataProtectionKeys/";
    /// <summary>
    /// Caps both the declared entry length and the parsed character count of one key XML file.
    /// </summary>
    private const int MaxKeyXmlBytes = 256 * 1024;
    /// <summary>
    /// Together with the checks in IsPathSegment, these characters are refused in any path segment.
    /// </summary>
    private static readonly char[] InvalidPathCharacters = ['<', '>', ':', '"', '|', '?', '*'];
    /// <summary>
    /// Expected first four bytes of every decoded protected value checked in CheckKeysAsync; the 16
    /// bytes after them are read as the key id.
    /// </summary>
    private static readonly byte[] DataProtectionHeader = [0x09, 0xF0, 0xC9, 0xF0];

    /// <summary>
    /// Requires a seekable, non-empty stream no longer than MaximumArchiveBytes. On any failure,
    /// including a zip format error from the constructor, the stream is disposed unless the caller
    /// keeps ownership, and the exception is rethrown.
    /// </summary>
    private static ZipArchive OpenArchive(Stream stream, bool leaveOpen)
    {
        try
        {
            if (!stream.CanSeek || stream.Length > MaximumArchiveBytes || stream.Length == 0)
                throw new InvalidDataException("Unexpected archive size or stream.");
            return new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen);
        }
        catch
        {
            if (!leaveOpen) stream.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Builds a case-insensitive map from normalized entry path to entry, rejecting the whole
    /// archive on the first bad entry. Backslashes become slashes and a trailing slash is dropped,
    /// so "a\b" and "A/B/" collide as duplicates.
    /// </summary>
    private static Dictionary<string, ZipArchiveEntry> IndexArchive(
        ZipArchive archive,
        CancellationToken ct)
    {
        if (archive.Entries.Count > MaxArchiveEntries)
            throw new InvalidDataException("Too many archive entries.");

        var entries = new Dictionary<string, ZipArchiveEntry>(
            StringComparer.OrdinalIgnoreCase);
        long total = 0;
        foreach (var entry in archive.Entries)
        {
            ct.ThrowIfCancellationRequested();
            var name = entry.FullName.Replace('\\', '/');
            var directory = name.EndsWith('/');
            if (directory) name = name[..^1];
            // File-type bits from the upper half of the external attributes. Only 0, 0x4000 or
            // 0x8000 are accepted, and 0x4000 is accepted only on a name that ended in a slash.
            var mode = (entry.ExternalAttributes >> 16) & 0xF000;
            if (name.Length > 1024 ||
                name.Split('/').Any(part => !IsPathSegment(part)) ||
                mode is not (0 or 0x4000 or 0x8000) ||
                mode == 0x4000 && !directory ||
                directory && entry.Length != 0 ||
                ((FileAttributes)entry.ExternalAttributes).HasFlag(FileAttributes.ReparsePoint) ||
                !entries.TryAdd(name, entry))
            {
                throw new InvalidDataException("Invalid or duplicated archive path.");
            }
            // Comparing against the remaining budget instead of adding first keeps the sum from
            // overflowing. With 900 MiB already counted, an entry declaring 200 MiB fails because
            // 200 MiB exceeds the 124 MiB left.
            if (entry.Length < 0 || entry.Length > MaxExpandedArchiveBytes - total)
                throw new InvalidDataException("Expanded archive exceeds the drill limit.");
            total += entry.Length;
        }

        // Second pass, run after all names are indexed so order in the archive does not matter.
        // For "a/b/c" it looks up "a/b" and then "a"; if either exists as a non-directory entry,
        // the archive is rejected.
        foreach (var entryPath in entries.Keys)
        {
            ct.ThrowIfCancellationRequested();
            var separator = entryPath.LastIndexOf('/');
            while (separator >= 0)
            {
                if (entries.TryGetValue(entryPath[..separator], out var parent) &&
                    !IsDirectory(parent))
                {
                    throw new InvalidDataException("Archive path has a file as parent.");
                }
                // The first segment is never empty, so separator is always above zero here and the
                // search start stays in range.
                separator = entryPath.LastIndexOf('/', separator - 1);
            }
        }
        return entries;
    }

    /// <summary>
    /// Accepts one non-empty path segment with no trailing space or dot, no slash of either kind,
    /// none of the reserved characters and no control characters. "." and ".." fail on the
    /// trailing-dot rule.
    /// </summary>
    private static bool IsPathSegment(string part) =>
        !string.IsNullOrEmpty(part) &&
        part[^1] is not (' ' or '.') &&
        part.IndexOfAny(['/', '\\']) < 0 &&
        part.IndexOfAny(InvalidPathCharacters) < 0 &&
        !part.Any(char.IsControl);

    /// <summary>
    /// Tests the raw entry name, not the normalized index key, so it still sees a trailing slash
    /// that IndexArchive stripped.
    /// </summary>
    private static bool IsDirectory(ZipArchiveEntry entry) =>
        entry.FullName.EndsWith('/') || entry.FullName.EndsWith('\\');

    /// <summary>
    /// Looks up a path through the case-insensitive index. A directory entry at that path counts as
    /// missing.
    /// </summary>
    private static ZipArchiveEntry RequireFile(
        IReadOnlyDictionary<string, ZipArchiveEntry> entries,
        string path)
    {
        if (!entries.TryGetValue(path, out var entry) || IsDirectory(entry))
            throw new InvalidDataException("Required archive entry missing.");
        return entry;
    }

    /// <summary>
    /// Extracts to a caller-chosen path that never comes from an archive name. CreateNew makes an
    /// existing file raise IOException, which fails the drill instead of overwriting.
    /// </summary>
    private static async Task RestoreEntryAsync(
        ZipArchiveEntry entry,
        string destination,
        CancellationToken ct)
    {
        await using var file = new FileStream(
            destination,
            FileMode.CreateNew,
            FileAccess.Write,
            FileShare.None,
            bufferSize: 64 * 1024,
            FileOptions.Asynchronous | FileOptions.SequentialScan);
        await CopyCheckedAsync(entry, file, ct);
    }

    /// <summary>
    /// Streams the entry into destination while counting bytes and computing CRC-32. Reading past
    /// the declared length aborts at once, so a lying header cannot drive an unbounded write. The
    /// final length and CRC must equal the values stored in the zip directory.
    /// </summary>
    private static async Task CopyCheckedAsync(
        ZipArchiveEntry entry,
        Stream destination,
        CancellationToken ct)
    {
        await using var source = entry.Open();
        var crc = new Crc32();
        var buffer = ArrayPool<byte>.Shared.Rent(64 * 1024);
        try
        {
            long length = 0;
            while (await source.ReadAsync(buffer.AsMemory(), ct) is var count and > 0)
            {
                length += count;
                if (length > entry.Length)
                    throw new InvalidDataException("Archive entry exceeds its declared size.");
                crc.Update(new ArraySegment<byte>(buffer, 0, count));
                await destination.WriteAsync(buffer.AsMemory(0, count), ct);
            }
            if (length != entry.Length || (uint)crc.Value != entry.Crc32)
                throw new InvalidDataException("Archive entry fails integrity checks.");
        }
        finally
        {
            // The pooled buffer is cleared on return, so extracted data does not linger in the
            // shared pool.
            ArrayPool<byte>.Shared.Return(buffer, clearArray: true);
        }
    }

    /// <summary>
    /// The caller keeps ownership of these already-open streams; they are neither disposed nor
    /// reopened.
    /// </summary>
    public static Task<RestoreDrillResult> RunAsync(
        Stream projectZip,
        Stream serverZip,
        CancellationToken ct) =>
        RunCoreAsync(() => projectZip, () => serverZip, true, ct);

    /// <summary>
    /// The factories are called once each, when that archive's stage starts, and the drill disposes
    /// the streams they return.
    /// </summary>
    public static Task<RestoreDrillResult> RunAsync(
        Func<Stream> openProjectZip,
        Func<Stream> openServerZip,
        CancellationToken ct) =>
        RunCoreAsync(openProjectZip, openServerZip, false, ct);

    /// <summary>
    /// Runs the stages in a fixed order: project archive, project database, attachments, server
    /// archive, server database, schedules, keys. The project stage must come first because its
    /// project id scopes the schedule checks. Cancellation and exception types outside the filter
    /// propagate to the caller instead of producing a failed result.
    /// </summary>
    private static async Task<RestoreDrillResult> RunCoreAsync(
        Func<Stream> openProjectZip,
        Func<Stream> openServerZip,
        bool leaveStreamsOpen,
        CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var temp = Directory.CreateTempSubdirectory("garravio-restore-drill-");
        // Starts as a failed result at the first stage, so a failure while opening or indexing the
        // project archive reports "project-archive".
        var result = new RestoreDrillResult(false, "project-archive", 0, 0, 0, 0, 0);
        try
        {
            Guid projectId;
            // The project archive is disposed before the server archive is opened, so at most one
            // archive is open at a time.
            using (var projectArchive = OpenArchive(openProjectZip(), leaveStreamsOpen))
            {
                var projectEntries = IndexArchive(projectArchive, ct);
                result = result with { Code = "project-database" };
                var projectPath = Path.Combine(temp.FullName, Project.FixVistaDBFileName);
                await RestoreEntryAsync(
                    RequireFile(projectEntries, Project.FixVistaDBFileName),
                    projectPath,
                    ct);
                var project = ReadProject(projectPath, ct);
                projectId = project.ProjectId;
                result = result with { Code = "attachments", ExternalAttachments = project.ExternalAttachments };
                await RestoreAttachmentsAsync(project.Files, projectEntries, temp, ct);
                result = result with { Code = "server-archive", ManagedAttachments = project.Files.Count };
            }

            using var serverArchive = OpenArchive(openServerZip(), leaveStreamsOpen);
            var serverEntries = IndexArchive(serverArchive, ct);
            // A database whose write-ahead log or shared-memory files were archived beside it is
            // treated as a failure at the "server-archive" stage. Only the main database file is
            // restored and checked.
            if (serverEntries.ContainsKey("garravio.sqlite-wal") ||
                serverEntries.ContainsKey("garravio.sqlite-shm"))
            {
                return result;
            }
            result = result with { Code = "server-database" };
            var serverPath = Path.Combine(temp.FullName, AdminDatabaseFileName);
            await RestoreEntryAsync(
                RequireFile(serverEntries, AdminDatabaseFileName),
                serverPath,
                ct);
            using var server = CreateServerConnection(serverPath);
            // Opens the connection and switches it to query-only mode, which the later schedule
            // and key queries rely on.
            VerifyServerDatabase(server, ct);
            result = result with { Code = "schedules" };
            var scheduleCounts = VerifySchedules(server, projectId, ct);
            result = result with
            {
                Code = "keys",
                Schedules = scheduleCounts.Jobs,
                ScheduleRuns = scheduleCounts.Runs
            };
            // The key check also walks protected values read from the server database, so it needs
            // the connection still open.
            var keyCount = await CheckKeysAsync(server, serverEntries, ct);
            // A cancellation requested during the last stage still throws here instead of
            // reporting a pass.
            ct.ThrowIfCancellationRequested();
            return result with { Passed = true, Code = "passed", Keys = keyCount };
        }
        catch (Exception e) when (e is
            InvalidDataException or IOException or VistaDBException or SqliteException or
            XmlException or JsonException or FormatException or CultureNotFoundException or
            TimeZoneNotFoundException or InvalidTimeZoneException)
        {
            // Returns the result as it stood before the throw: Passed is false and Code is the
            // stage that failed.
            return result;
        }
        finally
        {
            // Runs on every exit path, including propagated cancellation, removing extracted files
            // together with the directory.
            temp.Delete(recursive: true);
        }
    }

    /// <summary>
    /// Parses the key ring files under KeyDirectory, drops revoked keys, and requires every
    /// protected value in the server database to name a remaining key. Returns the number of usable
    /// keys. Any key ring XML file that is neither a valid key nor a valid revocation fails the
    /// drill.
    /// </summary>
    private static async Task<int> CheckKeysAsync(
        SqliteConnection db,
        IReadOnlyDictionary<string, ZipArchiveEntry> entries,
        CancellationToken ct)
    {
        var keys = new Dictionary<Guid, DateTimeOffset>();
        var revoked = new HashSet<Guid>();
        var revokedBefore = DateTimeOffset.MinValue;
        // The entries dictionary has no set order, so a revocation may be read before or after the
        // key it names. Usability is therefore decided only after the loop.
        foreach (var (entryName, entry) in entries)
        {
            ct.ThrowIfCancellationRequested();
            if (!entryName.StartsWith(KeyDirectory, StringComparison.OrdinalIgnoreCase) ||
                IsDirectory(entry))
            {
                continue;
            }
            var name = entryName[KeyDirectory.Length..];
            if (name.Contains('/') || !name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                continue;
            var document = await ReadKeyXmlAsync(entry, ct);
            // A key file must be named "key-" plus a non-empty hyphenated GUID plus ".xml";
            // name[4..^4] cuts away that prefix and suffix. The id attribute must match the file
            // name, version must be "1" and key material must be present. A duplicate id makes
            // TryAdd fail, which falls through to the throw.
            if (name.StartsWith("key-", StringComparison.OrdinalIgnoreCase) &&
                document.Name == "key" &&
                Guid.TryParseExact(name[4..^4], "D", out var fileKeyId) &&
                fileKeyId != Guid.Empty &&
                Guid.TryParse((string?)document.Attribute("id"), out var keyId) &&
                keyId == fileKeyId &&
                (string?)document.Attribute("version") == "1" &&
                HasKeyMaterial(document) &&
                keys.TryAdd(fileKeyId, ReadKeyDate(document, "creationDate")))
            {
                continue;
            }
            // A key file that failed the checks above also reaches this test and, not being a
            // revocation, ends in the throw.
            if (name.StartsWith("revocation-", StringComparison.OrdinalIgnoreCase) &&
                document.Name == "revocation" &&
                (string?)document.Attribute("version") == "1")
            {
                var date = ReadKeyDate(document, "revocationDate");
                var revokedKeyId = (string?)document.Element("key")?.Attribute("id");
                // A "*" revocation affects every key created before its date. Only the latest such
                // date is kept.
                if (revokedKeyId == "*")
                {
                    if (date <= revokedBefore)
                        continue;
                    revokedBefore = date;
                    continue;
                }
                if (Guid.TryParse(revokedKeyId, out var exactKeyId))
                {
                    revoked.Add(exactKeyId);
                    continue;
                }
            }
            throw new InvalidDataException("Invalid key ring document.");
        }
        // A key stays usable when its creation date is not earlier than the latest "*" revocation
        // and its id was not revoked by itself. With a mass revocation dated T, a key created at T
        // stays and one created a second earlier is dropped.
        var usable = keys
            .Where(pair => pair.Value >= revokedBefore && !revoked.Contains(pair.Key))
            .Select(pair => pair.Key)
            .ToHashSet();
        if (usable.Count == 0)
            throw new InvalidDataException("No usable Data Protection key entries.");
        foreach (var protectedValue in ReadProtectedValues(db, ct))
        {
            ct.ThrowIfCancellationRequested();
            // Each value is Base64Url-decoded and must be longer than 20 bytes. It must start with
            // the expected header, and bytes 4 to 19 must form the id of a usable key. An empty
            // set of values passes once at least one usable key exists.
            var protectedPayload = WebEncoders.Base64UrlDecode(protectedValue);
            if (protectedPayload.Length <= 20 ||
                !protectedPayload.AsSpan(0, 4).SequenceEqual(DataProtectionHeader) ||
                !usable.Contains(new Guid(protectedPayload.AsSpan(4, 16))))
            {
                throw new InvalidDataException(
                    "A configured service references an unavailable Data Protection key.");
            }
        }
        return usable.Count;
    }

    /// <summary>
    /// Besides checking for encrypted material, requires activationDate and expirationDate to
    /// parse; ReadKeyDate throws on a bad date instead of returning false. Material is read either
    /// from descriptor/descriptor/masterKey/value or from the first encryptedSecret element in the
    /// Data Protection namespace, through its encryptedKey/value.
    /// </summary>
    private static bool HasKeyMaterial(XElement key)
    {
        _ = ReadKeyDate(key, "activationDate");
        _ = ReadKeyDate(key, "expirationDate");
        var descriptor = key.Element("descriptor");
        var xmlDescriptor = descriptor?.Element("descriptor");
        if (string.IsNullOrWhiteSpace((string?)descriptor?.Attribute("deserializerType")) ||
            xmlDescriptor is null)
        {
            return false;
        }
        var encryptedValue = xmlDescriptor.Element("masterKey")?.Element("value")?.Value ??
            xmlDescriptor.Elements().FirstOrDefault(element =>
                element.Name == XName.Get(
                    "encryptedSecret",
                    "http://schemas.asp.net/2015/03/dataProtection"))
                ?.Element("encryptedKey")?.Element("value")?.Value;
        // Invalid Base64 throws FormatException, which RunCoreAsync catches as a failed "keys"
        // stage.
        return !string.IsNullOrWhiteSpace(encryptedValue) &&
            Convert.FromBase64String(encryptedValue).Length > 0;
    }

    /// <summary>
    /// Reads a child element's text as a date with invariant culture. A value without an offset is
    /// taken as UTC. A missing element or an unparsable value throws.
    /// </summary>
    private static DateTimeOffset ReadKeyDate(XElement element, string name)
    {
        if (!DateTimeOffset.TryParse(
                element.Element(name)?.Value,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal,
                out var value))
        {
            throw new InvalidDataException("Invalid key ring date.");
        }
        return value;
    }

    /// <summary>
    /// The declared length is checked before it is cast to int and used as the buffer capacity, so
    /// the cast cannot overflow. The bytes still pass the CRC check before any XML is parsed.
    /// </summary>
    private static async Task<XElement> ReadKeyXmlAsync(ZipArchiveEntry entry, CancellationToken ct)
    {
        if (entry.Length > MaxKeyXmlBytes)
            throw new InvalidDataException("Key XML exceeds the size limit.");
        await using var data = new MemoryStream((int)entry.Length);
        await CopyCheckedAsync(entry, data, ct);
        data.Position = 0;
        // DTDs are refused and no external resolver is set, so parsing fetches nothing from
        // outside the document and the character limit bounds the work.
        using var reader = XmlReader.Create(data, new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            MaxCharactersInDocument = MaxKeyXmlBytes
        });
        return XDocument.Load(reader).Root ??
            throw new InvalidDataException("Missing key ring root.");
    }

    /// <summary>
    /// Lazy iterator: the queries run only when CheckKeysAsync enumerates it, after the key ring is
    /// parsed. It yields values from the AiProtectedSecrets table if that table exists, then one
    /// secret from each of two named Values rows.
    /// </summary>
    private static IEnumerable<string> ReadProtectedValues(
        SqliteConnection db,
        CancellationToken ct)
    {
        if (db.ExecuteScalar<long>(new CommandDefinition(
                "SELECT count(*) FROM sqlite_schema WHERE [type] = 'table' AND [name] = " +
                "'AiProtectedSecrets'",
                cancellationToken: ct)) != 0)
        {
            foreach (var value in db.Query<string>(new CommandDefinition(
                "SELECT [ProtectedValue] FROM [AiProtectedSecrets]",
                flags: CommandFlags.None,
                cancellationToken: ct)))
            {
                yield return value;
            }
        }
        // COLLATE BINARY makes the name match case-sensitive, which agrees with the exact string
        // comparison used below to pick the property.
        foreach (var (name, json) in db.Query<(string Name, string Value)>(new CommandDefinition(
                     """
                     SELECT [Name], [Value] FROM [Values]
                     WHERE [Name] IN ('CompanySignIn.Oidc.v1', 'ProjectCreationDefaults.V1') COLLATE BINARY
                     """,
                     cancellationToken: ct)))
        {
            // A blank row, a missing property, or a null or empty property value yields nothing.
            // JSON that is present but not an object, or a property that is neither null nor a
            // string, fails the drill.
            if (string.IsNullOrWhiteSpace(json))
                continue;
            using var document = JsonDocument.Parse(json);
            var propertyName = name == "CompanySignIn.Oidc.v1"
                ? "ProtectedSecret"
                : "ProtectedPassword";
            if (document.RootElement.ValueKind != JsonValueKind.Object)
                throw new InvalidDataException("Invalid protected configuration.");
            if (document.RootElement.TryGetProperty(propertyName, out var value) &&
                value.ValueKind != JsonValueKind.Null)
            {
                if (value.ValueKind != JsonValueKind.String)
                    throw new InvalidDataException("Invalid protected configuration value.");
                var protectedValue = value.GetString();
                if (!string.IsNullOrEmpty(protectedValue))
                    yield return protectedValue;
            }
        }
    }

    /// <summary>
    /// Opens the restored project database read-only without pooling and returns its identity plus
    /// the attachment rows. Rows flagged dynamically linked are only counted. Rows with a non-empty
    /// file name become managed attachments that must exist in the archive.
    /// </summary>
    private static (
        Guid ProjectId,
        List<(string? FolderName, string FileName)> Files,
        int ExternalAttachments) ReadProject(string path, CancellationToken ct)
    {
        var connectionStringBuilder = new VistaDBConnectionStringBuilder
        {
            DataSource = path,
            OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadOnly,
            Pooling = false
        };
        using var connection = new VistaDBConnection(connectionStringBuilder.ConnectionString);
        connection.Open();
        // Project identity must parse as a non-empty GUID; the schedule checks later filter server
        // rows by it.
        if (!Guid.TryParse(
                connection.GetGlobalProjectSettingsValue("UniqueID"),
                out var projectId) || projectId == Guid.Empty)
        {
            throw new InvalidDataException("Project identity is missing.");
        }
        var databaseVersion = connection.ExecuteScalar<string?>(new CommandDefinition(
            "SELECT [Value] FROM [Settings] WHERE [Name] = 'DatabaseVersion'",
            cancellationToken: ct));
        if (!int.TryParse(databaseVersion, out var version) || version < 1)
            throw new InvalidDataException("Project database version is missing.");
        // The result is discarded: the query only proves the RunnableTestCases table can be read,
        // and a failure throws.
        connection.ExecuteScalar<int?>(new CommandDefinition(
            "SELECT TOP 1 [ID] FROM [RunnableTestCases]",
            cancellationToken: ct));
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT [ObjectType], [FileName], [IsDynamicallyLinked] FROM [Attachments]";
        using var reader = command.ExecuteReader();
        int externalAttachments = 0;
        var managedAttachments = new List<(string? FolderName, string FileName)>();
        while (reader.Read())
        {
            ct.ThrowIfCancellationRequested();
            // Linked rows are counted even when their file name is null, since this test runs
            // before the file name check.
            if (!reader.IsDBNull(2) && reader.GetBoolean(2))
            {
                externalAttachments++;
                continue;
            }
            if (reader.IsDBNull(1))
                continue;
            var fileName = reader.GetString(1);
            if (fileName is { Length: > 0 })
            {
                managedAttachments.Add((
                    reader.IsDBNull(0) ? null : reader.GetString(0),
                    fileName));
            }
        }
        return (projectId, managedAttachments, externalAttachments);
    }

    /// <summary>
    /// First checks that every managed attachment row has a valid folder and file name and a
    /// matching file entry at Attachments/folder/name. It then extracts every file under
    /// Attachments/, listed or not, into sequentially numbered temp files, so each one's length and
    /// CRC are verified.
    /// </summary>
    private static async Task RestoreAttachmentsAsync(
        List<(string? FolderName, string FileName)> files,
        IReadOnlyDictionary<string, ZipArchiveEntry> entries,
        DirectoryInfo temp,
        CancellationToken ct)
    {
        foreach (var (folder, name) in files)
        {
            ct.ThrowIfCancellationRequested();
            // A null folder fails here, although ReadProject allowed it, because every managed
            // attachment needs a folder in its archive path.
            if (folder is null || !IsPathSegment(folder) || !IsPathSegment(name))
                throw new InvalidDataException("Managed attachment path is invalid.");
            RequireFile(entries, $"Attachments/{folder}/{name}");
        }
        var index = 0;
        foreach (var (entryName, entry) in entries)
        {
            ct.ThrowIfCancellationRequested();
            if (entryName.StartsWith("Attachments/", StringComparison.OrdinalIgnoreCase) &&
                !IsDirectory(entry))
            {
                await RestoreEntryAsync(
                    entry,
                    Path.Combine(temp.FullName, $"attachment-{++index}"),
                    ct);
            }
        }
    }

    /// <summary>
    /// Read-only mode keeps the restored file unchanged; the connection is opened later in
    /// VerifyServerDatabase.
    /// </summary>
    private static SqliteConnection CreateServerConnection(string path) =>
        AdminDatabaseStorageHelper.CreateConnection(
            new FileInfo(path),
            SqliteOpenMode.ReadOnly);

    /// <summary>
    /// Opens the connection, disables trusted schema, and turns on query_only for the rest of the
    /// drill. quick_check(1) must return exactly one row reading "ok". The Values table must hold a
    /// DatabaseVersion of at least 1.
    /// </summary>
    private static void VerifyServerDatabase(SqliteConnection db, CancellationToken ct)
    {
        db.Open();
        db.Execute(new CommandDefinition(
            "PRAGMA trusted_schema=OFF; PRAGMA query_only=ON",
            cancellationToken: ct));
        var integrity = db.Query<string>(new CommandDefinition(
            "PRAGMA quick_check(1)",
            cancellationToken: ct));
        if (!integrity.SequenceEqual(["ok"]))
            throw new InvalidDataException("Admin database integrity check failed.");
        var databaseVersion = db.ExecuteScalar<string?>(new CommandDefinition(
            "SELECT [Value] FROM [Values] WHERE [Name] = 'DatabaseVersion'",
            cancellationToken: ct));
        if (!int.TryParse(databaseVersion, out var version) || version < 1)
            throw new InvalidDataException("Admin database version is missing.");
    }

    /// <summary>
    /// Requires both schedule tables and no run whose job row is missing, checked across all
    /// projects. It then validates the project's non-deleted job definitions and counts the
    /// project's runs; that count has no Deleted filter, so runs of deleted jobs are included.
    /// </summary>
    private static (int Jobs, int Runs) VerifySchedules(
        SqliteConnection db,
        Guid projectId,
        CancellationToken ct)
    {
        var requiredTables = db.ExecuteScalar<int>(new CommandDefinition(
            """
            SELECT count(*) FROM sqlite_schema
            WHERE [type] = 'table' AND [name] IN ('ScheduledJobs', 'ScheduledJobRuns')
            """,
            cancellationToken: ct));
        if (requiredTables != 2)
            throw new InvalidDataException("Missing schedule tables.");
        var orphanRun = db.ExecuteScalar<long?>(new CommandDefinition(
            """
            SELECT run.[Id] FROM [ScheduledJobRuns] AS run
            LEFT JOIN [ScheduledJobs] AS job ON run.[JobId] = job.[Id]
            WHERE job.[Id] IS NULL LIMIT 1
            """,
            cancellationToken: ct));
        if (orphanRun.HasValue)
            throw new InvalidDataException("Run history contains an orphan.");
        // The id is formatted with hyphens and compared NOCASE, so stored ids in either letter
        // case match.
        var parameters = new { Id = projectId.ToString("D") };
        var definitions = VerifyScheduleDefinitions(db, parameters.Id, ct);
        var runs = db.ExecuteScalar<int>(new CommandDefinition(
            """
            SELECT count(*) FROM [ScheduledJobRuns] AS run
            JOIN [ScheduledJobs] AS job ON run.[JobId] = job.[Id]
            WHERE job.[ProjectUniqueId] = @Id COLLATE NOCASE
            """,
            parameters,
            cancellationToken: ct));
        return (definitions, runs);
    }

    /// <summary>
    /// Checks each non-deleted job of the project and returns how many passed; the first bad row
    /// throws. No column may be null; name and kind must be non-blank; Revision must be at least 1;
    /// Enabled must be 0 or 1; CursorUtc must parse as a date.
    /// </summary>
    private static int VerifyScheduleDefinitions(
        SqliteConnection db,
        string projectId,
        CancellationToken ct)
    {
        using var command = db.CreateCommand();
        command.CommandText = """
            SELECT [Name], [Kind], [Cron], [TimeZoneId], [ParametersJson], [CursorUtc], [Revision], [Enabled]
            FROM [ScheduledJobs]
            WHERE [ProjectUniqueId] = @Id COLLATE NOCASE AND [Deleted] = 0
            """;
        command.Parameters.AddWithValue("@Id", projectId);
        using var reader = command.ExecuteReader();
        var count = 0;
        while (reader.Read())
        {
            ct.ThrowIfCancellationRequested();
            if (Enumerable.Range(0, 8).Any(reader.IsDBNull) ||
                string.IsNullOrWhiteSpace(reader.GetString(0)) ||
                string.IsNullOrWhiteSpace(reader.GetString(1)) ||
                reader.GetInt64(6) < 1 ||
                reader.GetInt64(7) is not (0 or 1) ||
                !DateTimeOffset.TryParse(
                    reader.GetString(5),
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal,
                    out _))
            {
                throw new InvalidDataException("Invalid schedule definition.");
            }
            // Parsing alone is the check: an invalid cron expression throws, and the parsed value
            // is discarded.
            _ = CronExpression.Parse(reader.GetString(2));
            // Depends on the host's time zone data, so a zone id unknown to the host fails the
            // drill with TimeZoneNotFoundException.
            _ = TimeZoneInfo.FindSystemTimeZoneById(reader.GetString(3));
            using var parameters = JsonDocument.Parse(reader.GetString(4));
            var root = parameters.RootElement;
            // Only these two kinds require a content property. Any other kind passes once its
            // parameters are a JSON object.
            var contentProperty = reader.GetString(1) switch
            {
                "status-report" => "reportDefinition",
                "requirement-sync" => "requirementSyncDefinition",
                _ => null
            };
            // For "status-report" the parameters object needs a non-blank string reportDefinition,
            // and for "requirement-sync" a non-blank string requirementSyncDefinition.
            if (root.ValueKind != JsonValueKind.Object ||
                (contentProperty is not null &&
                 (!root.TryGetProperty(contentProperty, out var content) ||
                  content.ValueKind != JsonValueKind.String ||
                  string.IsNullOrWhiteSpace(content.GetString()))))
            {
                throw new InvalidDataException("Invalid schedule parameters.");
            }
            count++;
        }
        return count;
    }
}
