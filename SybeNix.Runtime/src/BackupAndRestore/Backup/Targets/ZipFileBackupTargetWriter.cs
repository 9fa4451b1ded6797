/*
 * Packs a backup into one zip archive. StartBackup must run first: it creates the archive file and
 * opens the stream that AddFile writes each file into as one entry. Finish completes the archive
 * and returns its path, and Cleanup disposes any open stream and deletes the archive file.
 */
using System;
using System.Globalization;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets
{
    /// <summary>
    /// Writes the backup as "Backup - {title} - {date}.zip" into the destination folder; entries
    /// carry the project-relative paths that the restore unpacks again.
    /// </summary>
    public sealed class ZipFileBackupTargetWriter : BackupTargetWriterBase
    {
        private readonly string _alternativeTitle;
        private string _zipFilePath;
        private ZipOutputStream _zipStream;

        public ZipFileBackupTargetWriter(Project webProject, string alternativeTitle = null)
            : base(webProject)
        {
            _alternativeTitle = alternativeTitle;
        }

        public override bool CanPublishToWebserver => true;

        public override void StartBackup(string backupDestinationFolderPath)
        {
            // Underscores stand in for colons, which file names cannot hold (14:05:09 becomes
            // 14_05_09), and the invariant culture keeps the digits the same on any locale.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss", CultureInfo.InvariantCulture);
            _zipFilePath = ZspPathHelper.Combine(backupDestinationFolderPath,
                $"Backup - {CoreBackupController.GetTitleForFileName(WebProject, _alternativeTitle)} - {timestamp}.zip");
            _zipStream = new ZipOutputStream(File.Create(_zipFilePath));
        }

        public override void AddFile(string filePath, string relativeFilePath, Cancelable progress)
        {
            CancelHelper.CheckThrowCancel(progress);
            // CleanName turns the relative path into a zip entry name, with forward slashes and no
            // drive or leading slash, and the entry keeps the file's last write time.
            _zipStream.PutNextEntry(new ZipEntry(ZipEntry.CleanName(relativeFilePath)) { DateTime = File.GetLastWriteTime(filePath) });
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.CopyTo(_zipStream);
            }
            _zipStream.CloseEntry();
        }

        public override string Finish(Cancelable progress)
        {
            // Finish writes the zip's central directory, without which the archive cannot be read;
            // nulling the field keeps Cleanup from disposing the stream again.
            _zipStream.Finish();
            _zipStream.Dispose();
            _zipStream = null;
            return _zipFilePath;
        }

        public override void Cleanup()
        {
            _zipStream?.Dispose();
            _zipStream = null;
            // The path is set only by StartBackup, so before it there is no file to delete.
            if (_zipFilePath != null)
            {
                ZspSafeFileOperations.SafeDeleteFile(_zipFilePath);
            }
        }
    }
}
