/*
 * Writes a project's files through a backup target writer and returns whatever the writer's Finish
 * reports. For SQL Server projects it also writes an exported copy of the database. CreateBackup
 * pauses database cache scavenging and turns off the lock manager's keep-alive and the
 * environment's folder-change reload while it works. doCollectFiles walks the base, attachment and
 * resource folders and passes each kept file to the writer with a path relative to the project
 * base folder. The writer gets StartBackup first and Finish last, or Cleanup on a failure that
 * isn't a cancellation. Temporary export folders are deleted before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Data.VistaDB;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    public sealed class CoreBackupController
    {
        #region Constructors

        public CoreBackupController(Project webProject, IBackupEnvironment backupEnvironment, BackupTargetWriterBase targetWriter)
        {
            _webProject = webProject;
            _backupEnvironment = backupEnvironment;
            _targetWriter = targetWriter;
        }

        #endregion

        #region Fields

        private Project _webProject;
        private IBackupEnvironment _backupEnvironment;
        private BackupTargetWriterBase _targetWriter;

        #endregion

        #region Methods

        public string CreateBackup(CoreBackupInformation information)
        {
            
            // The setting is saved so both finally blocks can restore it. With no environment it
            // counts as false, and it is never written.
            bool webProjectReloadSetting  = _backupEnvironment?.ReloadWebProjectOnFolderPathChange ?? false;

            string createdBackupSourceFilePath = null;

            var oldKeepAliveState = _webProject.LockManager.IsKeepAliveActive;
            _webProject.LockManager.IsKeepAliveActive = false;

            // The pauser is active unless the caller set DisableDbScaveningPauser. Its scope
            // covers collection, Finish and temp cleanup.
            using (DBCacheScavengingPauser dbCacheScavengingPauser = new DBCacheScavengingPauser(
                       pause: !information.DisableDbScaveningPauser,
                       cacheManager: _webProject.CacheManager,
                       webProject: _webProject))
            {

                // Paths collected in these lists are deleted in the outer finally, whether the
                // backup succeeds, is cancelled or fails.
                List<string> tempFileList = new List<string>();
                List<string> tempFolderList = new List<string>();
                try
                {
                    try
                    {
                        if (_backupEnvironment != null)
                        {
                            _backupEnvironment.ReloadWebProjectOnFolderPathChange = false;
                        }

                        // For a VistaDB project the project's database file is closed before any
                        // file is read. The caller's NeedCloseVistaDBAction runs after that close.
                        if (_webProject.Settings.IsVistaDBDatabase)
                        {
                            VistaDBHelper.CloseVistaDB(
                                ZspPathHelper.Combine(_webProject.BaseFolderPath.FullName, Project.FixVistaDBFileName));
                            information.NeedCloseVistaDBAction?.Invoke();
                        }

                        try
                        {
                            // The writer is opened on the destination folder first; every AddFile
                            // and the final Finish rely on this.
                            _targetWriter.StartBackup(information.BackupDestinationFolderPath.FullName);
                                // write header infos

                            if (_webProject.Settings.IsSqlServerDatabase)
                            {
                                // For SQL Server the database is exported into a fresh VistaDB
                                // copy. The copy's folder is queued for deletion, and the file is
                                // closed so it can be read. It is then stored at the archive root
                                // under its plain file name.
                                var fileName = new BackupDatabaseToAndFromVistaDBController(information.VistaDBFilePathStationaryNewBlank, _webProject).
                                    DoBackup(
                                        information.Progress);
                                tempFolderList.Add(Path.GetDirectoryName(fileName));
                                VistaDBHelper.CloseVistaDB(fileName);
                                doCollectFile(_targetWriter, new FileInfo(fileName), information.Progress);
                            }

                            // add base folder
                            doCollectFiles(
                                _targetWriter,
                                new DirectoryInfo(_webProject.BaseFolderPath.FullName),
                                false, information.Progress);
                            
                            // The include flag is also passed as the recurse argument, so inside
                            // these branches the attachment and resource folders are always walked
                            // recursively.
                            if (information.IncludeAttachment)
                            {
                                // add attachment folder recursively
                                doCollectFiles(
                                    _targetWriter,
                                    new DirectoryInfo(_webProject.AttachmentsBaseFolderPath.FullName),
                                    information.IncludeAttachment,
                                    information.Progress);
                            }

                            if (information.IncludeProjectResources)
                            {
                                // add project resources folder recursively
                                doCollectFiles(
                                    _targetWriter,
                                    new DirectoryInfo(_webProject.LocalResourcesFolderPath.FullName),
                                    information.IncludeProjectResources,
                                    information.Progress);
                            }

                            // This is a recursive walk starting at the base folder. Each level
                            // computes its entry paths from the base folder prefix.
                            if (information.CopyWholeProjectRootTree)
                            {
                                // add all sub folder in project base path not explicitly added before!
                                doCollectFiles(
                                    _targetWriter,
                                    new DirectoryInfo(_webProject.BaseFolderPath.FullName),
                                    true,
                                    information.Progress);
                            }

                            // The database file is closed once more after all files have been read
                            // and before the writer finishes.
                            if (_webProject.Settings.IsVistaDBDatabase)
                            {
                                VistaDBHelper.CloseVistaDB(
                                    ZspPathHelper.Combine(_webProject.BaseFolderPath.FullName, Project.FixVistaDBFileName));
                            }

                            // This line is reached only when collection completed. On a
                            // cancellation the value stays null, and null is what CreateBackup
                            // returns.
                            createdBackupSourceFilePath = _targetWriter.Finish(information.Progress);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (Exception ex)
                        {
                            // Exceptions that CancelHelper recognises as cancellation are
                            // swallowed too. Anything else is logged and rethrown to the outer
                            // handler.
                            if (!CancelHelper.IsOperationCanceledException(ex))
                            {
                                LogCentral.Current.LogError("Fehler beim Backup (1).", ex);
                                throw;
                            }
                        }
                        finally
                        {

                            // The reload flag is restored as soon as collection ends, before the
                            // outer handler runs.
                            if (_backupEnvironment != null)
                                _backupEnvironment.ReloadWebProjectOnFolderPathChange = webProjectReloadSetting;
                        }
                    }
                    catch (Exception e)
                    {
                        // An escaping error is logged again here. The writer then gets Cleanup to
                        // discard partial output, and the exception is rethrown.
                        LogCentral.Current.LogError("Fehler beim Backup (2).", e);
                        _targetWriter.Cleanup();
                        throw;
                    }
                }
                finally
                {

                    // The reload flag is restored a second time, and the queued temporary files
                    // and folders are deleted in every outcome.
                    if (_backupEnvironment != null)
                        _backupEnvironment.ReloadWebProjectOnFolderPathChange = webProjectReloadSetting;
                    foreach (var file in tempFileList)
                    {
                        ZspSafeFileOperations.SafeDeleteFile(file);
                    }

                    foreach (var folder in tempFolderList)
                    {
                        ZspSafeFileOperations.SafeDeleteDirectory(folder);
                    }
                }
            }

            // This is reached only when no exception leaves the using block, which includes a
            // swallowed cancellation. Only then is the saved keep-alive state put back.
            _webProject.LockManager.IsKeepAliveActive = oldKeepAliveState;
            
            return createdBackupSourceFilePath;

        }

        /// <summary>
        /// Adds one file at the archive root, with its bare file name as the entry name.
        /// </summary>
        private static void doCollectFile(BackupTargetWriterBase targetWriter, FileInfo filePath,
            Cancelable progress)
        {
            targetWriter.AddFile(filePath.FullName, filePath.Name, progress);
        }

        /// <summary>
        /// Adds every kept file of folderPath, and with recurseFolder every kept file of its
        /// subfolders. A null or empty relativeFolderPath means the entry folder is derived from
        /// the project base folder path. Otherwise relativeFolderPath is used as given.
        /// </summary>
        private void doCollectFiles(
            BackupTargetWriterBase targetWriter,
            DirectoryInfo folderPath,
            bool recurseFolder,
            Cancelable progress, string relativeFolderPath = null)
        {
            // Cancellation is checked on entering each folder and then on every tenth file (the
            // 10th, the 20th and so on), not on each file.
            CancelHelper.CheckThrowCancel(progress);

            int count = 0;
            foreach (FileInfo file in folderPath.GetFiles())
            {
                count++;
                if (count % 10 == 0)
                {
                    CancelHelper.CheckThrowCancel(progress);
                }

                FileAttributes attributes = file.Attributes;
                // The extension is normalised, so ".LDB" becomes "ldb" and the comparisons below
                // ignore case.
                string extension = file.Extension.Trim('.').ToLowerInvariant();
                bool isVistaDb =
                    string.Equals(file.FullName, Path.Combine(_webProject.BaseFolderPath.FullName, Project.FixVistaDBFileName),
                        StringComparison.OrdinalIgnoreCase);
                // Files with the ldb or db extension are left out for every kind of project.
                if ((extension == "ldb") ||
                    (extension == "db"))
                {
                    continue;
                }

                // In a SQL Server project any vdb5 file and the project's own VistaDB file are
                // skipped, because the database goes in through the exported copy.
                if ((extension == "vdb5" || isVistaDb) && _webProject.Settings.IsSqlServerDatabase)
                {
                    // do not collect vdb5 file if webproject is sql server based db
                    continue;
                }

                if (attributes.HasFlag(FileAttributes.Hidden) ||
                    attributes.HasFlag(FileAttributes.System))
                {
                    // do not collect hidden nor system files
                    continue;
                }

                string fileRelativeFolderPath;
                string relativeFilePath;
                // Example: with base folder C:\W\Site and folder C:\W\Site\Attachments\A, the
                // prefix is cut and slashes are trimmed, giving Attachments\A. The base folder
                // itself gives an empty string. A folder outside the base keeps its full path.
                if (string.IsNullOrEmpty(relativeFolderPath))
                {
                    string prefix = _webProject.BaseFolderPath.FullName;

                    if (folderPath.FullName.StartsWithNoCase(prefix))
                    {
                        fileRelativeFolderPath = folderPath.FullName.Substring(prefix.Length)
                            .Trim(new char[] { '\\', '/', });
                    }
                    else
                    {
                        fileRelativeFolderPath = folderPath.FullName;
                    }
                }
                else
                {
                    fileRelativeFolderPath = relativeFolderPath;
                }

                // Leading separators are trimmed, so an empty folder part doesn't make the entry
                // name start with a slash.
                relativeFilePath = ZspPathHelper.Combine(fileRelativeFolderPath, file.Name).TrimStart('/', '\\');

                targetWriter.AddFile(file.FullName, relativeFilePath, progress);
            }

            if (recurseFolder)
            {
                var subFolderList = folderPath.GetDirectories();
                foreach (DirectoryInfo subFolderPath in subFolderList)
                {
                    // When the top call passed no relative path, each subfolder also gets null and
                    // recomputes its path from the base prefix. Otherwise the subfolder name is
                    // appended to the given path.
                    var subFolderRelativeFolderPath = string.IsNullOrEmpty(relativeFolderPath)
                        ? null
                        : ZspPathHelper.Combine(relativeFolderPath, subFolderPath.Name);
                    doCollectFiles(targetWriter, subFolderPath, true, progress,
                        subFolderRelativeFolderPath);
                }
            }

        }


        #endregion

        #region Helper

        /// <summary>
        /// Uses alternativeTitle when it is non-empty and the project's TitleIntelligent otherwise,
        /// made valid as a folder name. Scheduled backup pruning matches old archives by this
        /// title.
        /// </summary>
        internal static string GetTitleForFileName(Project webProject, string alternativeTitle = null)
        {
            return SybeNixStringHelper.MakeValidFolderName(string.IsNullOrEmpty(alternativeTitle) ? webProject.TitleIntelligent : alternativeTitle);
        }

        #endregion
    }
}
