/*
 * Runs scheduled ZIP backups of a project and recovers project names from backup file names. A
 * backup is made when it is forced or when the project's backup settings say one is due.
 * CoreBackupController then writes an archive through ZipFileBackupTargetWriter into the
 * destination folder named by those settings. Older archives of the same project may then be
 * pruned, and the backup time is recorded. The static name parser accepts two file name styles.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    public sealed class ProjectBackupController
    {
        #region Constructors

        public ProjectBackupController(Project webProject, IBackupEnvironment backupEnvironment)
        {
            _webProject = webProject;
            _backupEnvironment = backupEnvironment;
        }

        #endregion

        #region Fields

        private Project _webProject;
        private IBackupEnvironment _backupEnvironment;

        #endregion

        #region Methods

        public void CreateScheduledBackup(Cancelable progress, bool force = false)
        {
            createScheduledBackup(progress, force);
        }

        /// <summary>
        /// Archives younger than this many backup intervals are kept. With a frequency of 7 days,
        /// files last written more than 28 days ago are deleted.
        /// </summary>
        internal const int KeepOldBackupsInDays = 4;
        public const string AllBackupsSearchFileNameWildcard = "Backup - *.zip";

        private void createScheduledBackup(Cancelable progress, bool force)
        {
            var scheduledBackupInfo =
                new ProjectBackupSettings(_webProject, _backupEnvironment);
            // The settings object decides whether a backup is due; force skips that test.
            if (force || scheduledBackupInfo.ShouldCreateScheduledBackupNow)
            {

                CoreBackupController coreBackupController = new CoreBackupController(_webProject, _backupEnvironment,
                    new ZipFileBackupTargetWriter(_webProject, null));

                coreBackupController.CreateBackup(new CoreBackupInformation
                {
                    BackupDestinationFolderPath =
                        scheduledBackupInfo.GetDestinationFolderPath(true),
                    IncludeAttachment =
                        scheduledBackupInfo.ScheduledBackupIncludeAttachments,
                    IncludeProjectResources = scheduledBackupInfo.ScheduledBackupIncludeProjectResources,
                    Progress = progress,
                    VistaDBFilePathStationaryNewBlank = scheduledBackupInfo.VistaDBFilePathStationaryNewBlank
                });

                // CreateBackup returns rather than throws when cancelled. This check stops pruning
                // and the created-mark after a cancelled run.
                CancelHelper.CheckThrowCancel(progress);

                if (scheduledBackupInfo.ScheduledBackupDeleteOldBackups)
                {
                    // clean up the destination folder
                    string searchFileNameWildcard = $"Backup - {CoreBackupController.GetTitleForFileName(_webProject)} - *.zip";

                    DateTime date = DateTime.Now.AddDays(-1 * KeepOldBackupsInDays * scheduledBackupInfo.ScheduledBackupFrequencyDays);
                    // Only archives named "Backup - " plus the current title are candidates. Age
                    // is judged by last write time, and each deletion step checks for cancellation
                    // first.
                    FileInfo[] matches = scheduledBackupInfo.GetDestinationFolderPath(true).GetFiles(searchFileNameWildcard);
                    foreach (FileInfo file in matches)
                    {
                        CancelHelper.CheckThrowCancel(progress);
                        if (file.LastWriteTime < date)
                        {
                            ZspSafeFileOperations.SafeDeleteFile(file.FullName);
                        }
                    }
                }

                // The backup time is recorded only after the archive was written and any pruning
                // finished.
                MarkScheduledBackupCreated();
            }
        }

        /// <summary>
        /// Tries the "Backup - name - stamp" style first. The "Backup---name---stamp" style is
        /// tried only if the first try left the input unchanged and usePatternWebLike is set. Null
        /// or empty input is returned as is.
        /// </summary>
        public static string ExtractWebProjectNameFromZipFileName(string zipFileName, bool removeDatePartToo = false, bool usePatternWebLike = true)
        {
            if (string.IsNullOrEmpty(zipFileName))
            {
                return zipFileName;
            }
            string result = doExtractWebProjectNameFromZipFileName(zipFileName, removeDatePartToo, "Backup - ", " - ",
                " \\- \\d{4}\\-\\d{2}\\-\\d{2} \\d{2}_\\d{2}_\\d{2}");
            if (result == zipFileName && usePatternWebLike)
            {
                return doExtractWebProjectNameFromZipFileName(zipFileName, removeDatePartToo, "Backup---", "---",
                    "\\-\\-\\-\\d{4}\\-\\d{2}\\-\\d{2}\\-\\d{2}_\\d{2}_\\d{2}");
            }

            return result;
        }

        private static string doExtractWebProjectNameFromZipFileName(string zipFileName, bool removeDatePartToo,
            string pattern1, string pattern2, string regex)
        {
            if (string.IsNullOrEmpty(zipFileName))
            {
                return zipFileName;
            }
            // The name must start with the prefix, compared without regard to case. Otherwise it
            // is returned whole, or with the date part removed.
            if (zipFileName.IndexOf(pattern1, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return removeDatePartToo ? removeDatePart(zipFileName, regex) : zipFileName;
            }

            int endPos = zipFileName.LastIndexOf(pattern2, StringComparison.InvariantCultureIgnoreCase);
            // endPos must lie past the prefix. In "Backup - .zip" the only " - " is the one inside
            // the prefix, at index 6, so the input comes back unchanged.
            if (endPos <= 0 || endPos <= pattern1.Length)
            {
                return removeDatePartToo ? removeDatePart(zipFileName, regex) : zipFileName;
            }

            // Example: for "Backup - Shop - stamp.zip" the prefix length is 9 and the last " - "
            // is at 13, so Substring(9, 4) gives "Shop". Because the last separator is used, a
            // title that itself contains " - " stays whole.
            var extractedWebProjectName = zipFileName.Substring(pattern1.Length, endPos - pattern1.Length);
            return removeDatePartToo ? removeDatePart(extractedWebProjectName, regex) : extractedWebProjectName;

        }


        #region Helper

        internal void MarkScheduledBackupCreated()
        {
            var scheduledBackupInfo =
                new ProjectBackupSettings(_webProject, _backupEnvironment);
            // Records the current local time as the last scheduled backup, through a fresh
            // settings object for this project.
            scheduledBackupInfo.LastScheduledBackupDate = DateTime.Now;
        }

        private static string removeDatePart(string webProjectName, string regex)
        {
            // Removes every match of the date pattern anywhere in the name. The pattern is a
            // separator followed by a date and time stamp.
            var reg = new Regex(regex);
            return reg.Replace(webProjectName, string.Empty);
        }

        #endregion

        #endregion
    }
}
