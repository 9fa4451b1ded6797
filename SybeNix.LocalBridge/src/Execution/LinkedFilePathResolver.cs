/*
 * Turns a requested absolute path into an allowed local file. It tries the path as given first,
 * then each folder mapping from the longest client prefix down, and accepts the first candidate
 * that exists, has an allowed extension, lies under an allowed root and crosses no reparse point.
 * Mappings come from conventional foldermappings files next to the policy and the application,
 * plus any files the policy lists. They are merged by client prefix, and a later file overrides an
 * earlier one. IO and access failures become LinkedFileException codes, and when no candidate is
 * accepted the error depends on whether any candidate existed.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge.Execution;

/// <summary>Applies allow-listed FolderMappings and authoritative path checks.</summary>
internal static class LinkedFilePathResolver
{
    /// <summary>
    /// The mapping file size limit is checked before the file is read, and the count limit applies
    /// to distinct client prefixes across all mapping files.
    /// </summary>
    private const int MaximumMappingFileBytes = 1024 * 1024;
    private const int MaximumMappingCount = 100;

    public static LinkedFileResolution Resolve(
        string requestedPath,
        BridgePolicySnapshot snapshot,
        LinkedFilePolicy policy)
    {
        // LinkedFileException passes through unchanged to keep its specific code. Only IO and
        // access errors are wrapped, and any other exception propagates.
        try
        {
            return ResolveCore(requestedPath, snapshot, policy);
        }
        catch (LinkedFileException)
        {
            throw;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            throw new LinkedFileException(
                "linked_file_access_failed",
                "The linked file or a folder mapping could not be accessed.");
        }
    }

    private static LinkedFileResolution ResolveCore(
        string requestedPath,
        BridgePolicySnapshot snapshot,
        LinkedFilePolicy policy)
    {
        var original = NormalizeAbsolutePath(requestedPath, "linked_file_path_invalid");
        // This tracks whether any candidate existed, so the final error can tell "not allowed"
        // from "not found".
        var anyCandidateExists = File.Exists(original);
        if (anyCandidateExists && IsAllowedFile(original, policy))
        {
            return new LinkedFileResolution(original, false);
        }

        // Mapping files are only read when the original path is not accepted, so errors in those
        // files surface only then.
        foreach (var mapping in LoadMappings(snapshot, policy))
        {
            if (!TryApplyMapping(original, mapping, out var mappedPath))
            {
                continue;
            }

            var candidateExists = File.Exists(mappedPath);
            anyCandidateExists |= candidateExists;
            // Mappings are sorted longest client first, so the most specific prefix is tried
            // first. For C:\Share and C:\Share\Projects, the path C:\Share\Projects\a.docx tries
            // the Projects mapping first. If that candidate is missing, it falls back to C:\Share.
            if (candidateExists && IsAllowedFile(mappedPath, policy))
            {
                return new LinkedFileResolution(mappedPath, true);
            }
        }

        // For example, a mapped file that exists but has a disallowed extension gives
        // linked_file_not_allowed rather than linked_file_not_found.
        if (anyCandidateExists)
        {
            throw new LinkedFileException(
                "linked_file_not_allowed",
                "The linked file is not allowed by local policy.");
        }
        throw new LinkedFileException(
            "linked_file_not_found",
            "The linked file could not be found locally or through folder mappings.");
    }

    private static IReadOnlyList<FolderMapping> LoadMappings(
        BridgePolicySnapshot snapshot,
        LinkedFilePolicy policy)
    {
        var merged = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // A missing file is fatal only if the policy lists it explicitly; a missing conventional
        // file is skipped. The match is on the path string as configured.
        var configuredPaths = new HashSet<string>(
            policy.FolderMappingFilePaths,
            StringComparer.OrdinalIgnoreCase);
        foreach (var path in EnumerateMappingFiles(snapshot, policy))
        {
            if (!File.Exists(path))
            {
                if (configuredPaths.Contains(path))
                {
                    throw new LinkedFileException(
                        "folder_mappings_invalid",
                        "A configured folder-mapping file does not exist.");
                }
                continue;
            }

            try
            {
                var file = new FileInfo(path);
                if (file.Length > MaximumMappingFileBytes)
                {
                    throw new LinkedFileException(
                        "folder_mappings_invalid",
                        "A folder-mapping file is too large.");
                }

                var document = JsonSerializer.Deserialize<FolderMappingDocument>(
                    File.ReadAllText(file.FullName),
                    NativeMessageJson.Options);
                // A JSON null document or a missing array contributes no mappings.
                foreach (var item in document?.StartsWithMappings ?? [])
                {
                    // The trailing separator is trimmed so that "C:\Share\" and "C:\Share" merge
                    // under one key.
                    var client = Path.TrimEndingDirectorySeparator(
                        NormalizeAbsolutePath(item.Client, "folder_mappings_invalid"));
                    // The limit counts distinct keys. With 100 keys already present, a new client
                    // throws, while a repeated client simply overwrites its server.
                    if (merged.Count >= MaximumMappingCount && !merged.ContainsKey(client))
                    {
                        throw new LinkedFileException(
                            "folder_mappings_invalid",
                            "There are too many folder mappings.");
                    }
                    var server = NormalizeAbsolutePath(item.Server, "folder_mappings_invalid");
                    // Files are enumerated generic file before user-specific ones in each folder,
                    // so a user file replaces the server for a client already present.
                    merged[client] = server;
                }
            }
            catch (LinkedFileException)
            {
                throw;
            }
            catch (Exception exception) when (
                exception is IOException or JsonException or UnauthorizedAccessException)
            {
                throw new LinkedFileException(
                    "folder_mappings_invalid",
                    "A folder-mapping file cannot be read.");
            }
        }

        return merged
            .Select(pair => new FolderMapping(pair.Key, pair.Value))
            .OrderByDescending(mapping => mapping.Client.Length)
            .ToArray();
    }

    private static IEnumerable<string> EnumerateMappingFiles(
        BridgePolicySnapshot snapshot,
        LinkedFilePolicy policy)
    {
        var paths = new List<string>();
        // The policy file's folder and the application base folder are used; blank entries are
        // skipped and duplicates are collapsed.
        var folders = new[]
        {
            Path.GetDirectoryName(snapshot.PolicyPath),
            AppContext.BaseDirectory
        }.Where(folder => !string.IsNullOrWhiteSpace(folder)).Distinct(StringComparer.OrdinalIgnoreCase);
        var names = new[]
        {
            "foldermappings.json",
            $"foldermappings.{Environment.UserName}.json",
            $"foldermappings.{Environment.UserName}@{Environment.UserDomainName}.json"
        };
        foreach (var folder in folders)
        {
            paths.AddRange(names.Select(fileName => Path.GetFullPath(Path.Combine(folder!, fileName))));
        }

        // Configured paths come last. Distinct keeps the first occurrence, so a configured path
        // equal to a conventional one keeps the earlier position.
        paths.AddRange(policy.FolderMappingFilePaths);
        return paths.Distinct(StringComparer.OrdinalIgnoreCase);
    }

    private static bool TryApplyMapping(string path, FolderMapping mapping, out string mappedPath)
    {
        mappedPath = string.Empty;
        var client = System.IO.Path.TrimEndingDirectorySeparator(mapping.Client);
        var isSameRoot = string.Equals(path, client, StringComparison.OrdinalIgnoreCase);
        // Matching requires a separator after the prefix. C:\Share matches C:\Share\a.pdf but not
        // C:\Shared\a.pdf.
        var isUnderRoot =
            (System.IO.Path.EndsInDirectorySeparator(client) && path.StartsWith(client, StringComparison.OrdinalIgnoreCase)) ||
            path.StartsWith(client + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ||
            path.StartsWith(client + System.IO.Path.AltDirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        if (!isSameRoot && !isUnderRoot)
        {
            return false;
        }

        // For the mapping C:\Share to \\srv\share, C:\Share\a\b.pdf leaves "a\b.pdf" and yields
        // \\srv\share\a\b.pdf. A path equal to the prefix maps to the server root.
        var remainder = path[client.Length..].TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
        mappedPath = System.IO.Path.GetFullPath(
            System.IO.Path.Combine(mapping.Server, remainder));
        return true;
    }

    private static bool IsAllowedFile(string fullPath, LinkedFilePolicy policy)
    {
        // GetExtension includes the dot, as in ".pdf", so policy entries must include it to match.
        if (!policy.AllowedExtensions.Contains(
                System.IO.Path.GetExtension(fullPath),
                StringComparer.OrdinalIgnoreCase))
        {
            return false;
        }

        // Only the first root that contains the path is checked for reparse points. A reparse
        // point throws instead of returning false, which ends resolution without trying other
        // candidates.
        foreach (var root in policy.AllowedRoots)
        {
            if (IsUnderRoot(fullPath, root))
            {
                RejectReparsePoints(root, fullPath);
                return true;
            }
        }

        return false;
    }

    private static bool IsUnderRoot(string fullPath, string root)
    {
        // For root C:\Docs, C:\Docs\x\a.pdf gives "x\a.pdf" and is accepted, while C:\Other\a.pdf
        // gives "..\Other\a.pdf" and is rejected. A path on another drive comes back fully
        // qualified and is rejected.
        var relative = System.IO.Path.GetRelativePath(root, fullPath);
        return relative != ".." &&
               !relative.StartsWith(
                   ".." + System.IO.Path.DirectorySeparatorChar,
                   StringComparison.Ordinal) &&
               !relative.StartsWith(
                   ".." + System.IO.Path.AltDirectorySeparatorChar,
                   StringComparison.Ordinal) &&
               !System.IO.Path.IsPathFullyQualified(relative);
    }

    private static void RejectReparsePoints(string root, string fullPath)
    {
        var current = System.IO.Path.GetFullPath(root);
        if ((File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
        {
            throw new LinkedFileException(
                "linked_file_reparse_point_not_allowed",
                "Linked files cannot traverse reparse points.");
        }

        // Each segment down to and including the file is checked. A segment that does not exist
        // throws from GetAttributes, and Resolve reports that as linked_file_access_failed.
        foreach (var segment in System.IO.Path.GetRelativePath(current, fullPath)
                     .Split([
                         System.IO.Path.DirectorySeparatorChar,
                         System.IO.Path.AltDirectorySeparatorChar
                     ], StringSplitOptions.RemoveEmptyEntries))
        {
            current = System.IO.Path.Combine(current, segment);
            if ((File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
            {
                throw new LinkedFileException(
                    "linked_file_reparse_point_not_allowed",
                    "Linked files cannot traverse reparse points.");
            }
        }
    }

    private static string NormalizeAbsolutePath(string? value, string errorCode)
    {
        // Environment variables such as %USERPROFILE% are expanded first. The result must be fully
        // qualified, so a relative path or "C:a.pdf" is rejected before normalization.
        var expanded = Environment.ExpandEnvironmentVariables(value ?? string.Empty);
        if (string.IsNullOrWhiteSpace(expanded) ||
            expanded.Length > 32_767 ||
            expanded.Contains('\0') ||
            !System.IO.Path.IsPathFullyQualified(expanded))
        {
            throw new LinkedFileException(errorCode, "A linked-file or folder-mapping path is invalid.");
        }

        try
        {
            return System.IO.Path.GetFullPath(expanded);
        }
        catch (Exception exception) when (
            exception is ArgumentException or NotSupportedException or PathTooLongException)
        {
            throw new LinkedFileException(errorCode, "A linked-file or folder-mapping path is invalid.");
        }
    }

    /// <summary>
    /// Each item maps a client-side prefix to a server-side prefix. A null Client or Server is
    /// rejected by NormalizeAbsolutePath with folder_mappings_invalid.
    /// </summary>
    private sealed class FolderMappingDocument
    {
        public FolderMappingItem[] StartsWithMappings { get; set; } = [];
    }

    private sealed class FolderMappingItem
    {
        public string? Client { get; set; }
        public string? Server { get; set; }
    }

    private sealed record FolderMapping(string Client, string Server);
}
