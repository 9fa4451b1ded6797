/*
 * Packs a project snapshot (nodes, links, one run with its executions, attached files and a list
 * of omitted ids) into a zip, and reads such a zip back. Write validates the data, serializes
 * everything but file contents to project.json, stores each file's bytes under an entry named from
 * its index, and ends with manifest.json, which holds the size and SHA-256 of every other entry.
 * Read reverses this: it requires the manifest to list exactly the non-manifest entries, checks
 * each entry against its size and hash, rebuilds the data and runs the same Validate. Failures are
 * thrown as PortableArchiveException carrying a code such as "InvalidPackage", "TooLarge" or
 * "Checksum".
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;

public static class PortableArchivePackage
{
    /// <summary>
    /// Caps the incoming package, the zipped output, and in Write the uncompressed JSON plus file
    /// contents; 20 MiB is 20,971,520 bytes.
    /// </summary>
    public const int MaximumBytes = 20 * 1024 * 1024;
    public const int MaximumFiles = 250;
    public const int MaximumFileBytes = 8 * 1024 * 1024;
    /// <summary>
    /// Limits project.json and manifest.json, both when writing and when reading.
    /// </summary>
    private const int MaximumJsonBytes = 8 * 1024 * 1024;
    private const string DataName = "project.json";
    private const string ManifestName = "manifest.json";
    private const string Format = "garravio-project-archive";
    /// <summary>
    /// Also used as the cap on the number of run executions.
    /// </summary>
    private const int MaximumNodes = 25000;
    /// <summary>
    /// Also reused as the maximum id length (100 characters) and the maximum number of omissions.
    /// </summary>
    private const int MaximumHierarchyDepth = 100;
    /// <summary>
    /// Web defaults give camelCase, case-insensitive property names; Disallow makes unknown JSON
    /// properties throw JsonException, which Read turns into "InvalidPackage".
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        UnmappedMemberHandling = System.Text.Json.Serialization.JsonUnmappedMemberHandling.Disallow,
        MaxDepth = 32,
        WriteIndented = true
    };

    public static byte[] Write(PortableArchiveData archive)
    {
        Validate(archive);
        // The entry name comes only from the file's position, e.g. index 7 gives "files/0007";
        // Read requires the same mapping.
        var fileMetadata = archive.Files
            .Select((file, index) => new FileMetadata(file.Id, file.OwnerId, file.Name, FileEntry(index)))
            .ToArray();
        byte[] projectData = JsonSerializer.SerializeToUtf8Bytes(new Payload(archive.SourceProjectId, archive.Nodes,
            archive.Links, archive.Run, fileMetadata, archive.Omissions), Json);
        // Checked on uncompressed sizes before zipping, summed as long so many large files cannot
        // overflow int.
        if (projectData.Length > MaximumJsonBytes ||
            (long)projectData.Length + archive.Files.Sum(file => (long)file.Content.Length) > MaximumBytes)
            throw Error("TooLarge");
        using MemoryStream output = new();
        // leaveOpen keeps output usable after the zip is disposed; the zip's central directory is
        // written on dispose, so output is read only after this block ends.
        using (ZipArchive zip = new(output, ZipArchiveMode.Create, true))
        {
            // project.json is listed first, then files in index order; the manifest is written
            // last and does not list itself.
            List<ManifestEntry> checksums = [Put(zip, DataName, projectData)];
            for (int index = 0; index < fileMetadata.Length; index++)
                checksums.Add(Put(zip, fileMetadata[index].Entry, archive.Files[index].Content));
            Put(zip, ManifestName, JsonSerializer.SerializeToUtf8Bytes(new Manifest(Format, 1, [.. checksums]), Json));
        }

        // Compressed size is checked again, because the zip adds headers on top of the content.
        if (output.Length > MaximumBytes) throw Error("TooLarge");
        return output.ToArray();
    }

    /// <summary>
    /// Reads a package that Write produced: every zip entry must be listed in the manifest with its
    /// size and checksum, and the data read back must pass Validate.
    /// </summary>
    public static PortableArchiveData Read(byte[] package)
    {
        if (package is null) throw Error("InvalidPackage");
        if (package.Length > MaximumBytes) throw Error("TooLarge");
        try
        {
            using ZipArchive zip = new(new MemoryStream(package), ZipArchiveMode.Read);
            var entries = new Dictionary<string, ZipArchiveEntry>(StringComparer.Ordinal);
            foreach (ZipArchiveEntry entry in zip.Entries)
                if (!entries.TryAdd(entry.FullName, entry)) throw Error("InvalidPackage");
            Manifest manifest = ReadJson<Manifest>(ReadEntry(entries, ManifestName, MaximumJsonBytes));
            // Deserialization can leave a missing array null, so Entries is checked before use.
            if (manifest.Format != Format || manifest.Version != 1 || manifest.Entries is null) throw Error("InvalidPackage");
            var checksums = new Dictionary<string, ManifestEntry>(StringComparer.Ordinal);
            foreach (ManifestEntry check in manifest.Entries)
                if (check?.Path is null || !checksums.TryAdd(check.Path, check)) throw Error("InvalidPackage");
            // The manifest itself is the one entry it does not list.
            if (entries.Count != checksums.Count + 1 || checksums.ContainsKey(ManifestName)) throw Error("InvalidPackage");
            Payload payload = ReadJson<Payload>(ReadVerified(entries, checksums, DataName, MaximumJsonBytes));
            // Together with the count check above, this leaves room only for project.json, the
            // listed files and the manifest.
            if (payload.Files is null || payload.Files.Length > MaximumFiles || payload.Files.Length + 1 != checksums.Count)
                throw Error("InvalidPackage");
            PortableFile[] files = new PortableFile[payload.Files.Length];
            for (int index = 0; index < files.Length; index++)
            {
                FileMetadata metadata = payload.Files[index];
                // Each metadata record must point at the entry for its own index, so files cannot
                // be reordered or shared.
                if (metadata is null || metadata.Entry != FileEntry(index)) throw Error("InvalidPackage");
                files[index] = new PortableFile(metadata.Id, metadata.OwnerId, metadata.Name,
                    ReadVerified(entries, checksums, metadata.Entry, MaximumFileBytes));
            }
            var archive = new PortableArchiveData(payload.SourceProjectId, payload.Nodes, payload.Links, payload.Run, files, payload.Omissions);
            // Data read back must pass the same checks that Write applies before writing.
            Validate(archive);
            return archive;
        }
        catch (InvalidDataException exception) { throw Error("InvalidPackage", exception); }
        catch (JsonException exception) { throw Error("InvalidPackage", exception); }
    }

    private static ManifestEntry Put(ZipArchive zip, string name, byte[] content)
    {
        using Stream target = zip.CreateEntry(name).Open();
        target.Write(content);
        // The hash covers the uncompressed content; Convert.ToHexString gives uppercase hex, so
        // reading compares without regard to case.
        return new ManifestEntry(name, content.Length, Convert.ToHexString(SHA256.HashData(content)));
    }

    private static byte[] ReadVerified(IReadOnlyDictionary<string, ZipArchiveEntry> entries,
        IReadOnlyDictionary<string, ManifestEntry> checksums, string name, int maximum)
    {
        // The entry's declared uncompressed length must equal the manifest's byte count before
        // anything is decompressed.
        if (!checksums.TryGetValue(name, out ManifestEntry? check) || !entries.TryGetValue(name, out ZipArchiveEntry? metadata) ||
            metadata.Length != check.Bytes)
            throw Error("InvalidPackage");
        byte[] bytes = ReadEntry(entries, name, maximum);
        if (!string.Equals(check.Sha256, Convert.ToHexString(SHA256.HashData(bytes)), StringComparison.OrdinalIgnoreCase))
            throw Error("Checksum");
        return bytes;
    }

    private static byte[] ReadEntry(IReadOnlyDictionary<string, ZipArchiveEntry> entries, string name, int maximum)
    {
        // The buffer is sized from the entry's declared length, so that length is checked against
        // the limit before allocation.
        if (!entries.TryGetValue(name, out ZipArchiveEntry? entry) || entry.Length < 0) throw Error("InvalidPackage");
        if (entry.Length > maximum) throw Error("TooLarge");
        byte[] bytes = new byte[(int)entry.Length];
        using Stream source = entry.Open();
        source.ReadExactly(bytes);
        // Any byte left after the declared length makes the entry invalid.
        if (source.ReadByte() != -1) throw Error("InvalidPackage");
        return bytes;
    }

    private static T ReadJson<T>(byte[] data)
    {
        // A JSON literal null deserializes to null and is rejected here.
        return JsonSerializer.Deserialize<T>(data, Json) ?? throw Error("InvalidPackage");
    }
    private static string FileEntry(int index) => $"files/{index:D4}";

    private static PortableArchiveException Error(string code, Exception? inner = null) => new(code, inner);

    public static void Validate(PortableArchiveData archive)
    {
        // Run?.Executions also rejects a missing Run.
        if (archive.SourceProjectId == Guid.Empty || archive.Nodes is null || archive.Links is null ||
            archive.Files is null || archive.Omissions is null || archive.Run?.Executions is null)
            throw Error("InvalidPackage");
        if (archive.Nodes.Length > MaximumNodes || archive.Run.Executions.Length > MaximumNodes ||
            archive.Links.Length > 50000 || archive.Files.Length > MaximumFiles)
            throw Error("TooLarge");

        var nodes = new Dictionary<string, PortableNode>(StringComparer.Ordinal);
        foreach (PortableNode node in archive.Nodes)
        {
            // Node titles only need to be non-null and at most 500 characters; node ids must be
            // unique.
            if (node is null || !ValidId(node.Id) || node.Title is null || node.Title.Length > 500 || !nodes.TryAdd(node.Id, node))
                throw Error("InvalidPackage");
        }

        // Parents are checked only after all nodes are collected, so a child may come before its
        // parent in the array.
        foreach (PortableNode node in nodes.Values) ValidateParent(node, nodes);
        // Node, run, execution and file ids share one namespace; ids.Add returns false on any
        // repeat.
        var ids = nodes.Keys.ToHashSet(StringComparer.Ordinal);
        PortableRun run = archive.Run;
        // DateTime.MinValue means the run date is unset, so start and finish are only compared
        // when both are set.
        if (!ValidId(run.Id) || !ids.Add(run.Id) || !ValidTitle(run.Title) || !ValidTitle(run.PlanTitle) ||
            !ValidTitle(run.Environment) || !ValidRunDate(run.Started) || !ValidRunDate(run.Finished) ||
            run.Started != DateTime.MinValue && run.Finished != DateTime.MinValue && run.Started > run.Finished)
            throw Error("InvalidPackage");
        var executionIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (PortableExecution item in run.Executions)
        {
            // VariantTitle may be empty but not null; a VariantId must name a node of kind
            // "variant"; a lifted comparison with a null date is false, so missing dates skip the
            // ordering check.
            if (item is null || !ValidId(item.Id) || !ids.Add(item.Id) || !ValidTitle(item.Title) ||
                item.VariantTitle is not { Length: <= 500 } ||
                item.VariantId is not null && (!nodes.TryGetValue(item.VariantId, out PortableNode? variant) || variant.Kind != "variant") ||
                item.Outcome is not null and not "None" and not "Success" and not "Failure" and not "Partially" ||
                !ValidDate(item.Started) || !ValidDate(item.Finished) || item.Started > item.Finished)
                throw Error("InvalidPackage");
            executionIds.Add(item.Id);
        }

        var links = new HashSet<PortableLink>();
        foreach (PortableLink link in archive.Links)
        {
            // Links must start at a "case" node, never point to themselves, and be either coverage
            // to a "req-chapter" or depends-on to another "case"; duplicates are found through
            // PortableLink's equality.
            if (link is null || !ValidId(link.From) || !ValidId(link.To) ||
                !nodes.TryGetValue(link.From, out PortableNode? from) || !nodes.TryGetValue(link.To, out PortableNode? to) ||
                from.Kind != "case" ||
                from.Id == to.Id ||
                !(link.Kind == "coverage" && to.Kind == "req-chapter" || link.Kind == "depends-on" && to.Kind == "case") ||
                !links.Add(link)) throw Error("InvalidPackage");
        }

        ValidateDependencyGraph(archive.Links);

        long bytes = 0;
        foreach (PortableFile file in archive.Files)
        {
            // An owner must be the run, an execution, or a node whose kind is neither "variant"
            // nor "unit".
            if (file is null || !ValidId(file.Id) || !ids.Add(file.Id) || !ValidId(file.OwnerId) ||
                file.OwnerId != run.Id && !executionIds.Contains(file.OwnerId) &&
                (!nodes.TryGetValue(file.OwnerId, out PortableNode? owner) || owner.Kind is "variant" or "unit") ||
                !ValidFileName(file.Name) || file.Content is null) throw Error("InvalidPackage");
            if (file.Content.Length > MaximumFileBytes) throw Error("TooLarge");
            bytes += file.Content.Length;
        }
        if (bytes > MaximumBytes) throw Error("TooLarge");
        // Omissions must be valid ids, distinct and at most 100 in number.
        if (archive.Omissions.Length > MaximumHierarchyDepth || archive.Omissions.Any(value => !ValidId(value)) ||
            archive.Omissions.Distinct(StringComparer.Ordinal).Count() != archive.Omissions.Length)
            throw Error("InvalidPackage");
    }

    /// <summary>
    /// Rejects cycles among depends-on links with Kahn's topological sort: remaining counts
    /// incoming links per id, and only ids with none start in the queue. Example: a→b and b→a give
    /// both a count of 1, the queue starts empty, visited stays 0 while remaining has 2, so the
    /// package is rejected.
    /// </summary>
    private static void ValidateDependencyGraph(PortableLink[] links)
    {
        PortableLink[] dependencies = links.Where(link => link.Kind == "depends-on").ToArray();
        if (dependencies.Length == 0) return;
        // A lookup returns an empty sequence for ids with no outgoing links, so the loop below
        // needs no existence check.
        var outgoing = dependencies.ToLookup(link => link.From, StringComparer.Ordinal);
        var remaining = dependencies.SelectMany(link => new[] { link.From, link.To })
            .Distinct(StringComparer.Ordinal).ToDictionary(id => id, _ => 0, StringComparer.Ordinal);
        foreach (PortableLink link in dependencies) remaining[link.To]++;
        var ready = new Queue<string>(remaining.Where(pair => pair.Value == 0).Select(pair => pair.Key));
        int visited = 0;
        while (ready.TryDequeue(out string? id))
        {
            visited++;
            foreach (PortableLink link in outgoing[id])
            {
                remaining[link.To]--;
                if (remaining[link.To] == 0) ready.Enqueue(link.To);
            }
        }
        if (visited != remaining.Count) throw Error("InvalidPackage");
    }
    private static void ValidateParent(PortableNode node, Dictionary<string, PortableNode> nodes)
    {
        if (node.ParentId is not null && (!ValidId(node.ParentId) || !nodes.ContainsKey(node.ParentId)))
            throw Error("InvalidPackage");
        string? parentKind = node.ParentId is null ? null : nodes[node.ParentId].Kind;
        // Allowed parents per kind; unknown kinds are rejected.
        bool valid = node.Kind switch
        {
            "unit" => parentKind is null or "unit",
            "case" => parentKind == "unit",
            "variant" => parentKind == "case",
            "req-folder" => parentKind is null or "req-folder",
            "req-document" => parentKind is null or "req-folder",
            "req-chapter" => parentKind is "req-document" or "req-chapter",
            _ => false
        };
        if (!valid) throw Error("InvalidPackage");
        // The kind rules alone allow loops such as unit→unit, so the walk up the chain fails once
        // 100 steps are reached, which rejects both cycles and chains deeper than the limit.
        PortableNode cursor = node;
        for (int steps = 0; cursor.ParentId is not null; steps++)
        {
            if (steps >= MaximumHierarchyDepth || !nodes.TryGetValue(cursor.ParentId, out PortableNode? parent)) throw Error("InvalidPackage");
            cursor = parent;
        }
    }

    /// <summary>
    /// Ids are 1 to 100 characters of ASCII letters, digits, '-', '_' or ':'.
    /// </summary>
    private static bool ValidId(string? id) => id is { Length: > 0 and <= MaximumHierarchyDepth } && id.All(character =>
        char.IsAsciiLetterOrDigit(character) || character is '-' or '_' or ':');
    private static bool ValidTitle(string? title) => title is { Length: > 0 and <= 500 } && !title.Any(char.IsControl);
    private static bool ValidRunDate(DateTime date) => date == DateTime.MinValue || ValidDate(date);
    /// <summary>
    /// Null is allowed; a set date must have year 1753 or later.
    /// </summary>
    private static bool ValidDate(DateTime? date) => date is null || date.Value.Year >= 1753;

    /// <summary>
    /// Rejects names with surrounding spaces, a trailing dot, control or Windows-reserved
    /// characters, or a Windows device name such as CON or COM1 (also with superscript digits),
    /// alone or before an extension.
    /// </summary>
    internal static bool ValidFileName(string? name) =>
        name is { Length: > 0 and <= 180 } && name.Trim() == name && !name.EndsWith('.') &&
        !name.Any(character => char.IsControl(character) || "<>:\"/\\|?*".Contains(character)) &&
        !Regex.IsMatch(name, @"\A(?:CON|PRN|AUX|NUL|COM[1-9\u00b9\u00b2\u00b3]|LPT[1-9\u00b9\u00b2\u00b3])(?:\.|\z)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private sealed record FileMetadata(string Id, string OwnerId, string Name, string Entry);
    private sealed record Manifest(string Format, int Version, ManifestEntry[] Entries);
    /// <summary>
    /// Bytes is the uncompressed length, and Sha256 is the hex digest of the uncompressed content.
    /// </summary>
    private sealed record ManifestEntry(string Path, int Bytes, string Sha256);
    private sealed record Payload(Guid SourceProjectId, PortableNode[] Nodes, PortableLink[] Links, PortableRun Run,
        FileMetadata[] Files, string[] Omissions);
}
