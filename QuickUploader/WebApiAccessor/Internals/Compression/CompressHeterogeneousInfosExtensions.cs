using System.IO;

using ICSharpCode.SharpZipLib.Core;

using ZetaShortPaths;

namespace QuickUploader.WebApiAccessor.Internals.Compression
{
    /// <summary>
    /// Extension methods for the <see cref="CompressHeterogeneousInfos"/> class.
    /// </summary>
    internal static class CompressHeterogeneousInfosExtensions
    {
        /// <summary>
        /// Adds a file to the <paramref name="infos"/>.
        /// </summary>
        /// <param name="infos">Infos object to add file to.</param>
        /// <param name="filePath">Path of file to add.</param>
        public static void AddFile(this CompressHeterogeneousInfos infos, string filePath)
        {
            CompressHeterogeneousInfo info = new CompressHeterogeneousInfo()
            {
                FilePath = filePath
            };

            infos.Items.Add(info);
        }

        /// <summary>
        /// Adds a folder and its contents to the <paramref name="infos"/>.
        /// </summary>
        /// <param name="infos">Infos object to add folder to.</param>
        /// <param name="folderPath">The source folder path.</param>
        /// <param name="fileFilter">An optional file filter.</param>
        /// <param name="directoryFilter">An optional directory filter.</param>
        /// <param name="deep">Whether to add subdirectories recursively or only the top level directory.</param>
        /// <param name="pathSaveMode">Path save mode to use.</param>
        public static void AddFolder(this CompressHeterogeneousInfos infos, string folderPath, IScanFilter fileFilter = null, IScanFilter directoryFilter = null, DeepMode deep = DeepMode.Deep, PathSaveMode pathSaveMode = PathSaveMode.Relative)
        {
            // The folder is passed as both base and current folder, so relative paths are taken
            // from the folder itself and its own name is not stored. The prefix starts as null, so
            // no extra root segment is prepended.
            doAddFolder(infos, folderPath, folderPath, fileFilter, directoryFilter, deep, pathSaveMode, null);
        }

        /// <summary>
        /// Executes the work to add folder & sub directories and files.
        /// </summary>
        private static void doAddFolder(CompressHeterogeneousInfos infos, string baseFolderPath, string currentFolderPath, IScanFilter fileFilter, IScanFilter directoryFilter, DeepMode deep, PathSaveMode pathSaveMode, string relativeRootPostfix)
        {
            // A folder that fails the directory filter is skipped whole, with its files and every
            // subfolder below it, even ones that would match.
            if (directoryFilter is null || directoryFilter.IsMatch(currentFolderPath))
            {
                // "*" lists every file in this folder; the file filter below decides which are
                // kept.
                foreach (FileInfo file in ZspIOHelper.GetFiles(currentFolderPath, "*"))
                {
                    // The filter sees the full path, not just the name, so patterns must allow for
                    // the directory part.
                    if (fileFilter is null || fileFilter.IsMatch(file.FullName))
                    {
                        string relativeFilePath;
                        switch (pathSaveMode)
                        {
                            case PathSaveMode.Absolute:
                                // The split result may be null, which leaves the entry name empty;
                                // the compressor then falls back to the bare file name.
                                relativeFilePath = ZspPathHelper.SplitPath(file.FullName)?.DirectoryAndNameWithExtension;
                                break;

                            case PathSaveMode.Relative:
                                // Example: base "C:\data" and file "C:\data\a\b.txt" give
                                // "a\b.txt".
                                relativeFilePath = ZspPathHelper.GetRelativePath(baseFolderPath, file.FullName);
                                // The prefix is passed unchanged through the recursion, so every
                                // entry from one call shares the same root segment.
                                if (!string.IsNullOrEmpty(relativeRootPostfix))
                                {
                                    relativeFilePath = ZspPathHelper.Combine(relativeRootPostfix, relativeFilePath);
                                }
                                break;

                            // None stores only the file name as the entry name, so the archive
                            // keeps no path.
                            case PathSaveMode.None:
                                relativeFilePath = Path.GetFileName(file.FullName);
                                break;

                            // Only reached for values outside the enum; the entry is stored flat
                            // under its file name alone.
                            default:
                                relativeFilePath = Path.GetFileName(file.FullName);
                                break;
                        }

                        CompressHeterogeneousInfo info = new CompressHeterogeneousInfo()
                        {
                            FilePath = file.FullName,
                            RelativeFilePath = relativeFilePath
                        };

                        infos.Items.Add(info);
                    }
                }

                // Shallow stops here after this folder's files; subfolders are never listed.
                if (deep == DeepMode.Deep)
                {
                    foreach (DirectoryInfo subDir in ZspIOHelper.GetDirectories(currentFolderPath, "*"))
                    {
                        // Recursion keeps the original base folder, so nested entries stay
                        // relative to the root that was added, not to their own parent.
                        doAddFolder(infos, baseFolderPath, subDir.FullName, fileFilter, directoryFilter, deep, pathSaveMode, relativeRootPostfix);
                    }
                }
            }
        }
    }
}
