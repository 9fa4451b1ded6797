/*
 * Maps stored relative attachment paths to absolute paths under a project, reads captured file
 * bytes with a size cap, and writes them back during a restore. Resolve confines a path to the
 * attachment or inline image folders and rejects any reparse point between the file and the
 * project root. Restore resolves each captured file, compares it with existing live content
 * through ReadBounded, and creates only missing files, registering a deletion with the transaction
 * for each one it creates.
 */
using System;
using System.IO;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using Path = System.IO.Path;

/// <summary>Captures a single registered attachment file without following links.</summary>
internal static class ProjectTrashFiles
{
    /// <summary>Resolves one stored relative path under the project root.</summary>
    internal static string Resolve(Project project, string relative)
    {
        // Rooted values are refused so that every result is derived from the project root.
        if (Path.IsPathRooted(relative))
            throw new InvalidDataException(
                "A project trash file path must be relative."
            );
        var root = project.BaseFolderPath.FullName;
        // GetFullPath collapses "." and ".." segments, so containment is checked on the resolved
        // location rather than on the stored spelling.
        var path = Path.GetFullPath(relative, root);

        // A path equal to one of the two folders fails this test, because IsBelow requires a
        // separator after the folder name.
        if (!IsBelow(path, project.AttachmentsBaseFolderPath.FullName)
            && !IsBelow(path, project.HtmlEditorInlineImagesBaseFolderPath.FullName))
            throw new InvalidDataException(
                "A project trash file is outside the attachment and inline image directories."
            );

        /* Reject a path below the project root that contains a reparse point. */
        for (var item = path; IsBelow(item, root); item = Path.GetDirectoryName(item)!) {
            // The loop climbs from the file through each parent while still strictly below the
            // project root, so the root itself is not inspected. Missing segments are skipped,
            // which lets Restore resolve files whose folders do not exist yet.
            try {
                if ((File.GetAttributes(item) & FileAttributes.ReparsePoint) != 0)
                    throw new InvalidDataException(
                        "A project trash file path contains a reparse point."
                    );
            }
            catch (FileNotFoundException) {
            }
            catch (DirectoryNotFoundException) {
            }
        }
        return path;
    }

    private static bool IsBelow(string path, string directory) {
        // Appending a separator makes "C:\P\Att" accept "C:\P\Att\a.png" but reject
        // "C:\P\Att2\a.png"; the case of letters is ignored.
        var normalized = Path.TrimEndingDirectorySeparator(directory)
            + Path.DirectorySeparatorChar;
        return path.StartsWith(normalized, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Reads one attachment file with a fixed size limit.</summary>
    internal static byte[] ReadBounded(string path) {
        using var input = new FileStream(
            path,
            FileMode.Open,
            FileAccess.Read,
            FileShare.Read
        );
        // The size is checked before allocating, which also keeps the int cast below in range.
        if (input.Length > 256_000_000)
            throw new InvalidDataException(
                "A project trash file exceeds the supported size."
            );

        var bytes = new byte[(int)input.Length];
        // ReadExactly throws if the stream ends before the array is full, for example when the
        // file shrinks after Length was read.
        input.ReadExactly(bytes);
        return bytes;
    }

    /// <summary>Restores each captured file only when content and ownership are safe.</summary>
    internal static void Restore(
        Project project,
        ReleaseReviewTransaction transaction,
        ProjectTrashFile[] files
    ) {
        foreach (var item in files) {
            var path = Resolve(project, item.Path);
            // An existing file with identical bytes counts as already restored; different bytes
            // abort the restore instead of being overwritten.
            if (File.Exists(path)) {
                var current = ReadBounded(path);
                if (!current.AsSpan().SequenceEqual(item.Bytes))
                    throw new IOException(
                        "A project trash file would overwrite different live content."
                    );
                continue;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // CreateNew fails if a file appears between the existence check and this call, so live
            // content is not replaced here.
            using var output = new FileStream(
                path,
                FileMode.CreateNew,
                FileAccess.Write,
                FileShare.Read
            );
            // The deletion is registered before writing, so a file created here is removed on
            // rollback even after a partial write; files that already existed are never
            // registered.
            transaction.OnRollback(() => File.Delete(path));
            output.Write(item.Bytes);
            output.Flush(true);
        }
    }
}
