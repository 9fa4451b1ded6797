/*
 * Copies a source folder tree into a target folder and then deletes the source. Copy first scans
 * the target for files and folders that have no case-insensitive same-named counterpart in the
 * source. It then copies the source over the target, adds the source folder to the delete list and
 * deletes everything on it. Files with excluded extensions or names are neither copied nor deleted
 * from the target. The exclusion arrays and the delete list are static, so a flag checked under a
 * lock keeps a second Copy from running at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SybeNix.WebMvcApplication.Resources;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public static class CopyUpdate
    {
        /// <summary>
        /// These lists are compared after lowercasing. Extensions are matched against
        /// FileInfo.Extension, which includes the dot, and file names against the name with its
        /// extension. Folder names are matched by substring of the full path when listing
        /// deletions, and by exact name when copying.
        /// </summary>
        static readonly string[] DontCopyTheseExtensions = { ".pdb", ".json" };
        static readonly string[] DontCopyTheseFiles = { "Logging.config" };
        static readonly string[] DontCopyTheseFolders = { "app_data", "_backup" };

        /// <summary>
        /// Shared by the scan, copy and delete steps of one Copy call, and cleared when that call
        /// ends, whether it succeeds or fails.
        /// </summary>
        static readonly List<string> FilesAndFoldersToDelete = new List<string>();
        static bool _isRunning;
        static readonly object CopyLock = new object();

        /// <summary>
        /// Lowercased, trimmed copies of the exclusion lists, rebuilt by every Copy before either
        /// walk reads them.
        /// </summary>
        static string[] _notCopyFileExtensionsArray;
        static string[] _notCopyFilesArray;
        static string[] _notCopyFolderArray;

        /// <summary>
        /// Returns false if a copy is already in progress. The _isRunning flag is checked and set
        /// under a lock, so only one thread can proceed at a time.
        /// </summary>
        public static bool Copy(string sourcePath, string targetPath)
        {
            // Only the check-and-set of the flag is locked. The long-running work happens outside
            // the lock, and the flag alone keeps other callers out until it is reset.
            lock (CopyLock)
            {
                if (_isRunning)
                {
                    return false;
                }

                _isRunning = true;
            }
            try
            {
                FilesAndFoldersToDelete.Clear();
                _notCopyFileExtensionsArray = DontCopyTheseExtensions.Select(x => x.ToLowerInvariant().Trim()).ToArray();
                _notCopyFilesArray = DontCopyTheseFiles.Select(x => x.ToLowerInvariant().Trim()).ToArray();
                _notCopyFolderArray = DontCopyTheseFolders.Select(x => x.ToLowerInvariant().Trim()).ToArray();

                // The target is scanned before anything is copied into it. Items found only in the
                // target are queued for deletion, while items that also exist in the source are
                // overwritten by DirectoryCopy.
                AggregateFilesAndFoldersToDeleteRecursive(sourcePath, targetPath);

                DirectoryCopy(sourcePath, targetPath);
                // The source folder is deleted last and recursively, so an excluded file such as
                // Logging.config inside it is removed along with the folder, not copied.
                FilesAndFoldersToDelete.Add(sourcePath);
                DeleteFilesAndFoldersToDelete();
            }
            catch (Exception ex)
            {
                // On failure the flag and list are reset before rethrowing, so a later Copy can
                // run; files already copied or deleted stay as they are.
                _isRunning = false;
                FilesAndFoldersToDelete.Clear();
                LogCentral.Current.LogError(ex);
                throw;
            }

            _isRunning = false;
            FilesAndFoldersToDelete.Clear();
            return true;
        }

        private static void DeleteFilesAndFoldersToDelete()
        {
            // Each entry is tested as a folder first, then as a file; an entry that exists as
            // neither is skipped.
            foreach (string path in FilesAndFoldersToDelete)
            {
                if (Directory.Exists(path))
                {
                    LogCentral.Current.Info("Deleting folder recursive: '{0}'.", path);
                    DeleteDirectory(path);
                }
                else if (File.Exists(path))
                {
                    ZlpSimpleFileAccessProtector.Protect(delegate
                    {
                        LogCentral.Current.Info("Deleting file: '{0}'.", path);
                        File.Delete(path);
                    });
                }
            }
        }

        /// <summary>
        /// Deletes depth first. Each file gets Normal attributes before File.Delete, so read-only
        /// files can be removed; subfolders are handled recursively, and then the folder itself is
        /// removed. Each step runs through ZlpSimpleFileAccessProtector.Protect.
        /// </summary>
        private static void DeleteDirectory(string targetDir)
        {
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                ZlpSimpleFileAccessProtector.Protect(delegate
                {
                    LogCentral.Current.Info("Setting attribute of file to normal: '{0}'.", file);
                    File.SetAttributes(file, FileAttributes.Normal);
                    LogCentral.Current.Info("Deleting file: '{0}'.", file);
                    File.Delete(file);
                });
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            ZlpSimpleFileAccessProtector.Protect(delegate
            {
                Directory.Delete(targetDir, true);
            });
        }

        /// <summary>
        /// Collects target files and folders that have no counterpart with the same name in the
        /// source. Name comparison ignores case.
        /// </summary>
        private static void AggregateFilesAndFoldersToDeleteRecursive(string sourcePath, string targetPath)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo sourceDir = new DirectoryInfo(sourcePath);
            DirectoryInfo updatedFolder = new DirectoryInfo(targetPath);

            //folders 
            DirectoryInfo[] allUpdatedFolders = updatedFolder.GetDirectories();

            foreach (DirectoryInfo targetFolder in allUpdatedFolders)
            {
                // Example: a target folder whose lowercased full path contains "app_data", such as
                // a Logs folder under App_Data, is skipped with everything below it, so nothing in
                // it is listed.
                bool ignore = _notCopyFolderArray.Any(
                    ignoreFolder => targetFolder.FullName.ToLowerInvariant().Contains(ignoreFolder));
                if (ignore)
                    continue;

                // A case-insensitive name match recurses into the source and target pair; no match
                // queues the whole target folder without listing its contents.
                DirectoryInfo r = sourceDir.GetDirectories().FirstOrDefault(
                    x => string.Equals(x.Name, targetFolder.Name, StringComparison.OrdinalIgnoreCase));

                if (r != null)
                {
                    //existentes Verzeichnis - Steuerung weiterleiten
                    AggregateFilesAndFoldersToDeleteRecursive(r.FullName, targetFolder.FullName);
                    continue;
                }

                //neuer Ordner
                FilesAndFoldersToDelete.Add(targetFolder.FullName);
            }

            //Dateien
            FileInfo[] allUpdatedFiles = updatedFolder.GetFiles();
            foreach (FileInfo targetFile in allUpdatedFiles)
            {
                // An excluded file is kept: web.pdb has Extension ".pdb", so it is skipped here
                // and never queued for deletion.
                bool notInExtArray = _notCopyFileExtensionsArray.All(x => x != targetFile.Extension.ToLowerInvariant());
                bool doCopy = notInExtArray;

                //if DoCopy not in array see if this is file is 
                bool notInFileArray = _notCopyFilesArray.All(x => x != targetFile.Name.ToLowerInvariant());
                doCopy = doCopy && notInFileArray;
                if (!doCopy)
                    continue;

                FileInfo r = sourceDir.GetFiles().FirstOrDefault(x => string.Equals(x.Name, targetFile.Name, StringComparison.OrdinalIgnoreCase));

                if (r == null)
                    FilesAndFoldersToDelete.Add(targetFile.FullName);
            }
        }


        private static void DirectoryCopy(string sourceDirName, string destDirName)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo sourceFolder = new DirectoryInfo(sourceDirName);

            // A missing source throws DirectoryNotFoundException; files already copied from
            // earlier folders remain in the target.
            if (!sourceFolder.Exists)
            {
                throw new DirectoryNotFoundException(string.Format(GlobalRes.SourceDirectoryNotFound, sourceDirName));
            }

            //folders 
            DirectoryInfo[] allSourceFolders = sourceFolder.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                ZlpSimpleFileAccessProtector.Protect(delegate
                {
                    Directory.CreateDirectory(destDirName);
                });
            }

            //Dateien
            FileInfo[] allSourceFiles = sourceFolder.GetFiles();
            foreach (FileInfo file in allSourceFiles)
            {
                bool notInExtArray = _notCopyFileExtensionsArray.All(x => x != file.Extension.ToLowerInvariant());
                bool doCopy = notInExtArray;

                //if DoCopy not in array see if this is file is 
                bool notInFileArray = _notCopyFilesArray.All(x => x != file.Name.ToLowerInvariant());
                doCopy = doCopy && notInFileArray;

                if (doCopy)
                {
                    string destFilePath = Path.Combine(destDirName, file.Name);
                    // Attributes are reset on the source file, not on the destination, and CopyTo
                    // overwrites an existing destination file.
                    ZlpSimpleFileAccessProtector.Protect(delegate
                    {
                        LogCentral.Current.Info("Setting attribute of file to normal: '{0}'.", file);
                        File.SetAttributes(file.FullName, FileAttributes.Normal);
                        LogCentral.Current.Info("Copying file '{0}' to '{1}'.", file, destFilePath);
                        file.CopyTo(destFilePath, true);
                    });
                }
                else
                {
                    LogCentral.Current.Info("Ignoring file: '{0}'.", file.FullName);
                }
            }

            foreach (DirectoryInfo directoryInfo in allSourceFolders)
            {
                // The whole lowercased name must match: a source folder named App_Data is skipped,
                // but one named App_Data_Old is copied.
                if (_notCopyFolderArray.Contains(directoryInfo.Name.ToLowerInvariant()))
                {
                    LogCentral.Current.Info("Ignoring folder: '{0}'.", directoryInfo.FullName);
                    continue;
                }

                string temppath = Path.Combine(destDirName, directoryInfo.Name);
                DirectoryCopy(directoryInfo.FullName, temppath);
            }
        }
    }
}
