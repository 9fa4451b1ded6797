/*
 * Carries a restore's inputs: the ZIP archive to read, the name for the new project folder, a
 * progress handle and an overwrite flag.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BackupAndRestore.Restore
{
    public sealed class RestoreBackupInformation
    {
        #region Properties

        public FileInfo BackupZipFilePath { get; set; }

        public string NewWebName { get; set; }

        public Cancelable Progress { get; set; }

        public bool AllowOverrideExisting { get; set; }

        #endregion
    }
}
