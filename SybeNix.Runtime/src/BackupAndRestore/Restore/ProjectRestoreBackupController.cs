/*
 * Restores a project from a ZIP backup into a new folder under the projects folder. When the
 * restored project names an alternative SQL Server connection, its VistaDB file is also loaded
 * into a newly created SQL Server database. RestoreBackup streams each archive entry to disk and
 * collects warnings in the result. It skips entries that resolve outside the destination or into
 * the application, plug-in, stationary or packaging folders. After extraction,
 * checkRestoreSqlServerDatabaseFromVistaDB may call doRestoreSqlServerDatabaseFromVistaDB and
 * write the new connection string back. Any failure deletes the destination folder and rethrows.
 */
using System.ComponentModel;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Data.SqlClient;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.FolderStorages;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using System;
using SybeNix.Runtime.Properties;
using System.IO;

namespace SybeNix.Runtime.Code.BackupAndRestore.Restore
{
    public sealed class ProjectRestoreBackupController
    {
        #region Fields

        /// <summary>
        /// This is handed to ProjectMover.CorrectPossibleErrors before the SQL Server import.
        /// </summary>
        private RuntimeAppBaseHost _host;
        /// <summary>
        /// The environment supplies the folder storage manager used for the projects folder and for
        /// the system folder checks.
        /// </summary>
        private IBackupEnvironment _backupEnvironment;
        private readonly Cancelable _cancelable;

        #endregion

        #region Constructors

        public ProjectRestoreBackupController(RuntimeAppBaseHost host, IBackupEnvironment backupEnvironment, Cancelable cancelable)
        {
            _host = host;
            _backupEnvironment = backupEnvironment;
            _cancelable = cancelable;
        }

        #endregion

        #region Methods

        public RestoreBackupResult RestoreBackup(RestoreBackupInformation information)
        {
            // A null or empty name throws ArgumentNullException, naming the whole information
            // object.
            if (string.IsNullOrEmpty(information.NewWebName))
                throw new ArgumentNullException(nameof(information));

            // The name is made folder-safe and combined with the full projects folder path to form
            // the destination. The result reports that destination.
            string newWebName = SybeNixStringHelper.MakeValidFolderName(information.NewWebName);
            DirectoryInfo destinationFolderPath = new DirectoryInfo(Path.GetFullPath(_backupEnvironment.FolderStorageManager.ProjectsFolder.FullName)).
                CombineDirectory(newWebName).
                CheckCreate();

            var result = new RestoreBackupResult
            {
                DestinationFolderPath = destinationFolderPath.FullName
            };

            CancelHelper.CheckThrowCancel(information.Progress);

            try
            {
                DirectoryInfo baseFolderPathNew = destinationFolderPath;
                using (FileStream zipFileStream = File.OpenRead(information.BackupZipFilePath.FullName))
                using (ZipInputStream zipInputStream = new ZipInputStream(zipFileStream))
                {
                    ZipEntry zipEntry;
                    // Entries are read in sequence. After GetNextEntry, Read on the stream returns
                    // the current entry's data.
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        CancelHelper.CheckThrowCancel(information.Progress);
                        // The entry name is resolved against the destination. The base gets
                        // exactly one trailing separator so that C:\P\Shop\ does not match a
                        // sibling such as C:\P\Shop2\x.
                        string systemDestinationFilePath = Path.GetFullPath(ZspPathHelper.GetAbsolutePath(zipEntry.Name, baseFolderPathNew.FullName));
                        string baseFolderFullPath = Path.GetFullPath(baseFolderPathNew.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        // An entry resolving outside the destination folder is skipped with a
                        // warning, and the restore carries on.
                        if (!systemDestinationFilePath.StartsWith(baseFolderFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            string outsideMessage = $"Skipping entry '{zipEntry.Name}' because it is outside of the destination folder.";
                            result.Warnings.Add(outsideMessage);
                            LogCentral.Current.LogInfo(outsideMessage);
                            continue;
                        }
                        string systemDestinationFilePathFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(systemDestinationFilePath);
                        if (systemDestinationFilePathFolderPath != null)
                        {
                            // Entries whose folder lies inside an application, plug-in, stationary
                            // or packaging folder are skipped with a formatted warning.
                            if (isSystemFolder(systemDestinationFilePathFolderPath))
                            {
                                // do not create system folder
                                string warningMessage = string.Format(Resources.Warn1, systemDestinationFilePathFolderPath);
                                result.Warnings.Add(warningMessage);
                                LogCentral.Current.LogInfo(warningMessage);
                                continue;
                            }

                            LogCentral.Current.LogInfo(
                                $"Creating folder '{systemDestinationFilePathFolderPath}' for entry name '{zipEntry.Name}', with base folder '{baseFolderPathNew}' and absolute path '{systemDestinationFilePath}'.");
                            try
                            {
                                SybeNixFileHelper.CheckCreateFolder(new DirectoryInfo(systemDestinationFilePathFolderPath));
                            }
                            catch (Win32Exception ex)
                            {
                                LogCentral.Current.LogWarn("Exception during folder creation.", ex);
                                // A folder creation error is tolerated only for entries whose name
                                // is an absolute path; such an entry becomes a warning and is
                                // skipped. For relative names the exception propagates and the
                                // restore is rolled back.
                                if (ZspPathHelper.IsAbsolutePath(zipEntry.Name))
                                {
                                    // if the zip file tries to create a folder outside of the main folder, it cannot be deleted in a secure manner
                                    // so we only create it on local safe situation, when the full folder path is explicitly designated into the zip file.
                                    result.Warnings.Add(ex.Message);
                                    continue;
                                }

                                throw;
                            }
                        }

                        // Directory entries only need their folder created; they carry no data.
                        if (zipEntry.IsDirectory)
                        {
                            SybeNixFileHelper.CheckCreateFolder(new DirectoryInfo(systemDestinationFilePath));
                            continue;
                        }

                        // File.Create replaces an existing file at that path. Data is copied in
                        // 4096-byte chunks until Read returns 0, which marks the end of this
                        // entry.
                        using (FileStream fileStream = File.Create(systemDestinationFilePath))
                        {
                            int size = 4096;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    fileStream.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // This runs after every entry is on disk. It sits inside the try, so a failed SQL
                // Server import also removes the restored folder.
                checkRestoreSqlServerDatabaseFromVistaDB(destinationFolderPath.FullName);
            }
            catch (Exception)
            {
                // Any failure, including cancellation, deletes the whole destination folder before
                // the exception is rethrown.
                ZspSafeFileOperations.SafeDeleteDirectory(destinationFolderPath);
                throw;
            }

            return result;
        }

        private void checkRestoreSqlServerDatabaseFromVistaDB(string destinationFolderPath)
        {
            // Only the first vdbx file and the first ztproj file found are used. If either is
            // missing, or the project file holds no alternative connection string, nothing is
            // changed.
            FileInfo[] files = ZetaShortPaths.ZspIOHelper.GetFiles(destinationFolderPath, "*.vdbx");
            if (files.Length != 0)
            {
                FileInfo vdbFilePath = files[0];
                FileInfo[] proj = ZetaShortPaths.ZspIOHelper.GetFiles(destinationFolderPath, "*.ztproj");
                if (proj.Length != 0)
                {
                    FileInfo projFile = proj[0];
                    SmartConnectionString sqlServerConnectionString = ProjectSettings.ConfigurationFileSettings.GetAlternativeConnectionString(projFile.FullName);
                    if (sqlServerConnectionString != null)
                    {
                        SmartConnectionString newConnectionStringSettings = this.doRestoreSqlServerDatabaseFromVistaDB(vdbFilePath, sqlServerConnectionString);
                        // The project file is rewritten to point at the newly created database.
                        ProjectSettings.ConfigurationFileSettings.SetAlternativeConnectionString(projFile.FullName, newConnectionStringSettings);
                    }
                }
            }
        }

        private SmartConnectionString doRestoreSqlServerDatabaseFromVistaDB(FileInfo vdbFilePath,
            SmartConnectionString sqlServerConnectionString)
        {
            Microsoft.Data.SqlClient.SqlConnectionStringBuilder sqlServerConnectionStringBuilder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(sqlServerConnectionString.ConnectionString);
            // The flag is set on the builder, so both the CREATE DATABASE connection and the
            // returned connection string carry it.
            sqlServerConnectionStringBuilder.TrustServerCertificate = true;
            var now = DateTime.Now;
            // The new catalog name appends the local time to the original: a catalog Shop becomes
            // "Shop - " plus a stamp shaped yyyy-MM-dd_HH-mm-ss. Each restore therefore creates
            // its own database.
            string newInitialCatalog = $"{sqlServerConnectionStringBuilder.InitialCatalog} - {now.Year:0000}-{now.Month:00}-{now.Day:00}_{now.Hour:00}-{now.Minute:00}-{now.Second:00}";
            using (SqlConnection connection =
                new SqlConnection(sqlServerConnectionStringBuilder.ConnectionString))
            {
                // The connection uses the catalog from the stored string. The builder switches to
                // the new catalog only after CREATE DATABASE.
                connection.Open();
                // The name is bracket-quoted with each ] doubled, so a catalog name containing ]
                // stays one identifier.
                using (SqlCommand cmd = new SqlCommand("CREATE DATABASE [" + newInitialCatalog.Replace("]", "]]") + "]", connection))
                    cmd.ExecuteNonQuery();
            }

            sqlServerConnectionStringBuilder.InitialCatalog = newInitialCatalog;

            IMoveConfiguration sourceConfiguration = MoveConfigurationHelper.CreateVistaDBConfiguration(vdbFilePath.Directory!);
            IMoveConfiguration destinationConfiguration = MoveConfigurationHelper.CreateSqlServerConfiguration(sqlServerConnectionStringBuilder.ConnectionString);

            // Temporär .ztproj Dateien umbenennen
            vdbFilePath.Directory.GetFiles("*.ztproj").ForEach(projFile =>
            {
                // Project files carry the .temp-ztproj extension only while CorrectPossibleErrors
                // runs on the folder. The finally renames them back even if the correction throws.
                var temp = projFile.ChangeExtension(".temp-ztproj");
                projFile.MoveTo(temp.FullName);
            });
            try
            {
                ProjectMover.CorrectPossibleErrors(_host, vdbFilePath.Directory!);
            }
            finally
            {
                vdbFilePath.Directory.GetFiles("*.temp-ztproj").ForEach(projFile =>
                {
                    var temp = projFile.ChangeExtension(".ztproj");
                    projFile.MoveTo(temp.FullName);
                });
            }

            // The data move gets an empty progress callback, so the restore's progress object
            // cannot cancel it.
            ProjectMover mover = new ProjectMover(
                sourceConfiguration,
                destinationConfiguration,
                _ => { }
            );
            mover.Move();
            var resultConnectionString = new SmartConnectionString(sqlServerConnectionStringBuilder.ConnectionString,
                sqlServerConnectionString.ProviderName ?? string.Empty);
            resultConnectionString = resultConnectionString.CheckAddSqlServerTrustServerCertificate();
            // If CheckAddSqlServerTrustServerCertificate returns null, an empty
            // SmartConnectionString is returned and written to the project file instead.
            if (resultConnectionString == null)
            {
                resultConnectionString = new SmartConnectionString();
            }

            return resultConnectionString;
        }

        private bool isSystemFolder(string folderPath)
        {
            // A null or empty path is never a system folder. Otherwise a case-insensitive prefix
            // match against any of the four folder storage paths decides.
            if (string.IsNullOrEmpty(folderPath))
                return false;
            FolderStorageManager fsm = _backupEnvironment.FolderStorageManager;
            return folderPath.StartsWithNoCase(fsm.ApplicationsFolder.FullName) ||
                   folderPath.StartsWithNoCase(fsm.ApplicationPlugInsFolder.FullName) ||
                   folderPath.StartsWithNoCase(fsm.StationaryFolder.FullName) ||
                   folderPath.StartsWithNoCase(fsm.PackagingFolder.FullName);
        }

        #endregion
    }
}
