/*
 * Reports where a restore wrote the project and lists warnings for entries it skipped or couldn't
 * create.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BackupAndRestore.Restore
{
    public sealed class RestoreBackupResult
    {
        #region Properties

        public string DestinationFolderPath { get; internal set; }
        public List<string> Warnings { get; } = new List<string>();
        #endregion
    }
}
