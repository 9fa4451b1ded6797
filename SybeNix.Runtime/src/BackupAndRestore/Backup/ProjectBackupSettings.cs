/*
 * Reads and writes a project's scheduled-backup options as "CreateBackup."-prefixed entries in its
 * dynamic settings. Each getter converts the stored value and falls back to a fixed default when
 * conversion needs one. Nothing is cached, so every access goes to the settings store. The
 * destination folder is stored relative to the backup environment's backup folder and resolved
 * against that same folder on read. ShouldCreateScheduledBackupNow combines the wish flag, the
 * last run date and the frequency to decide whether a backup is due.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Common;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Helper;
using System.IO;
using SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    /// <summary>
    /// Just a wrapper for easy WebProject.Settings.DynamicSettings call.
    /// </summary>
    public sealed class ProjectBackupSettings
    {
        #region Fields (2) 

        /// <summary>
        /// Both fields are assigned only in the constructor and read through on every property
        /// access.
        /// </summary>
        private Project _webProject;
        private IBackupEnvironment _backupEnvironment;

        #endregion Fields 

        #region Constructors (1) 

        public ProjectBackupSettings(Project webProject
            , IBackupEnvironment backupEnvironment)
        {
            this._webProject = webProject;
            _backupEnvironment = backupEnvironment;
        }

        #endregion Constructors 

        public bool WantScheduledBackup
        {
            get { return ConvertHelper.ToBoolean(_webProject.Settings.DynamicSettings["CreateBackup.WantScheduledBackup"], false); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.WantScheduledBackup"] = value; }
        }

        public bool ScheduledBackupIncludeAttachments
        {
            get { return ConvertHelper.ToBoolean(_webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeAttachments"], true); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeAttachments"] = value; }
        }

        public bool ScheduledBackupIncludeProjectResources
        {
            get { return ConvertHelper.ToBoolean(_webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeProjectResources"], true); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeProjectResources"] = value; }
        }

        public void SetDestinationFolderPath(DirectoryInfo value)
        {
            // The path is stored relative to the backup folder, not as an absolute path, so
            // GetDestinationFolderPath must resolve it against that same folder.
            string relativePath = ZspPathHelper.GetRelativePath(_backupEnvironment.FolderStorageManager.BackupFolder.FullName, value.FullName);
            _webProject.Settings.DynamicSettings["CreateBackup.DestinationFolderPath"] = relativePath;
        }

        public DirectoryInfo GetDestinationFolderPath(bool checkCreate = true)
        {
            // When the setting is absent, the fallback is the backup folder's own full path, so
            // the result is the backup folder itself.
            string relativePath = ConvertHelper.ToString(_webProject.Settings.DynamicSettings["CreateBackup.DestinationFolderPath"], _backupEnvironment.FolderStorageManager.BackupFolder.FullName);

            DirectoryInfo result = new DirectoryInfo(ZspPathHelper.GetAbsolutePath(relativePath, _backupEnvironment.FolderStorageManager.BackupFolder.FullName));
            // With checkCreate false, the resolved path is returned without touching the disk;
            // otherwise it passes through SybeNixFileHelper.CheckCreateFolder first.
            if (!checkCreate)
                return result;

            return SybeNixFileHelper.CheckCreateFolder(result);
        }

        public bool PublishToFtp
        {
            get { return ConvertHelper.ToBoolean(_webProject.Settings.DynamicSettings["CreateBackup.PublishToFtp"], true); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.PublishToFtp"] = value; }
        }

        /// <summary>
        /// Daten nach wieviel Tagen die Projekte gebackupt werden
        /// </summary>
        public int ScheduledBackupFrequencyDays
        {
            // Defaults to 7 when the setting is missing or not convertible to an integer.
            get { return ConvertHelper.ToInt32(_webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupFrequencyDays"], 7); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupFrequencyDays"] = value; }
        }

        public bool ScheduledBackupDeleteOldBackups
        {
            get { return ConvertHelper.ToBoolean(_webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupDeleteOldBackups"], true); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupDeleteOldBackups"] = value; }
        }

        public DateTime LastScheduledBackupDate
        {
            // The getter is private; within this class only ShouldCreateScheduledBackupNow reads
            // it.
            private get { return ConvertHelper.ToDateTime(_webProject.Settings.DynamicSettings["CreateBackup.LastScheduledBackupDate"]); }
            set { _webProject.Settings.DynamicSettings["CreateBackup.LastScheduledBackupDate"] = value; }
        }

        public bool ShouldCreateScheduledBackupNow
        {
            get
            {
                // If scheduled backups are turned off, the date and frequency are not read at all.
                if (WantScheduledBackup == false)
                    return false;

                // For example, a last backup on the 1st at 10:00 with a frequency of 7 days
                // becomes due at 10:00 on the 8th local time, and at any time after that.
                return LastScheduledBackupDate.AddDays(ScheduledBackupFrequencyDays) <= DateTime.Now;
            }
        }

        public string VistaDBFilePathStationaryNewBlank
        {
            // This only delegates to BackupHelper, passing the environment's folder storage
            // manager.
            get { return BackupHelper.GetVistaDBFilePathStationaryNewBlank(_backupEnvironment.FolderStorageManager); }
        }
    }
}
