using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Ralvenor.VoyagerLibrary.Core.Common.IO.Compression
{
    public enum DeepMode
    {
        Deep,
        Shallow
    }

    public enum PathSaveMode
    {
        /// <summary>
        /// Entries are named by their path below the added folder, e.g. "a/b.txt".
        /// </summary>
        KeepRelativePathsFromStartFolder
    }

    public sealed class ZipEventSink
    {
        /// <summary>
        /// Called with the file path and the entry name; false leaves the file out.
        /// </summary>
        public Func<string, string, bool> BeforeAddFile { get; set; }
    }

    /// <summary>
    /// Files from different places, each with the entry name it gets in the archive.
    /// </summary>
    public sealed class CompressHeterogeneousInfos
    {
        internal List<KeyValuePair<string, string>> Items { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>Texts, each with its entry name, written as UTF-8 entries.</summary>
        internal List<KeyValuePair<string, string>> Strings { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>Adds each file under its own file name.</summary>
        public void AddFiles(string[] filePaths)
        {
            foreach (string filePath in filePaths)
            {
                Items.Add(new KeyValuePair<string, string>(filePath, Path.GetFileName(filePath)));
            }
        }

        public void AddString(string text, string entryName)
        {
            Strings.Add(new KeyValuePair<string, string>(text ?? string.Empty, entryName));
        }

        public void AddFolder(string folderPath, ZipEventSink eventSink, DeepMode deepMode, PathSaveMode pathSaveMode)
        {
            var option = deepMode == DeepMode.Deep ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            string basePath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string filePath in Directory.GetFiles(folderPath, "*", option))
            {
                string entryName = Path.GetFullPath(filePath).Substring(basePath.Length).Replace(Path.DirectorySeparatorChar, '/');
                if (eventSink?.BeforeAddFile == null || eventSink.BeforeAddFile(filePath, entryName))
                {
                    Items.Add(new KeyValuePair<string, string>(filePath, entryName));
                }
            }
        }
    }

    /// <summary>
    /// Texts that become the entries of a ZIP archive, each under its own entry name.
    /// </summary>
    public sealed class CompressStringsInfo
    {
        internal List<KeyValuePair<string, string>> Items { get; } = new List<KeyValuePair<string, string>>();

        public void AddString(string text, string entryName)
        {
            Items.Add(new KeyValuePair<string, string>(text ?? string.Empty, entryName));
        }
    }

    public static class CompressionHelper
    {
        /// <summary>
        /// The ZIP archive of the texts, each entry UTF-8.
        /// </summary>
        public static byte[] CompressStrings(CompressStringsInfo info)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var item in info.Items)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry(item.Value, CompressionLevel.Optimal).Open(), new System.Text.UTF8Encoding(false)))
                        {
                            writer.Write(item.Key);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes all items into one ZIP file; the cancelable is asked before each entry.
        /// </summary>
        public static void CompressHeterogeneousToFile(CompressHeterogeneousInfos infos, Cancelable cancelable, string destinationFilePath)
        {
            using (var archive = ZipFile.Open(destinationFilePath, ZipArchiveMode.Create))
            {
                foreach (var item in infos.Items)
                {
                    if (cancelable?.Invoke(null) == CancelMode.Cancel)
                    {
                        throw new OperationCanceledException();
                    }

                    archive.CreateEntryFromFile(item.Key, item.Value, CompressionLevel.Optimal);
                }

                foreach (var item in infos.Strings)
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(item.Value, CompressionLevel.Optimal).Open(), new System.Text.UTF8Encoding(false)))
                    {
                        writer.Write(item.Key);
                    }
                }
            }
        }
    }

    public static class DecompressionHelper
    {
        /// <summary>
        /// Extracts every entry of the ZIP file below the folder, keeping the entries' paths and
        /// overwriting files that are there; an entry that would land outside the folder is refused.
        /// The cancelable (may be null) is asked before each entry.
        /// </summary>
        public static void DecompressFolder(string zipFilePath, string destinationFolderPath, Cancelable cancelable)
        {
            string basePath = Path.GetFullPath(destinationFolderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var archive = ZipFile.OpenRead(zipFilePath))
            {
                foreach (var entry in archive.Entries)
                {
                    if (cancelable?.Invoke(null) == CancelMode.Cancel)
                    {
                        throw new OperationCanceledException();
                    }

                    string targetPath = Path.GetFullPath(Path.Combine(basePath, entry.FullName));
                    if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException($"The entry '{entry.FullName}' lies outside the target folder.");
                    }

                    if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                    {
                        Directory.CreateDirectory(targetPath);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    entry.ExtractToFile(targetPath, true);
                }
            }
        }
    }
}
