/*
 * Returns the full path of the first vdbx file in the blank stationary folder, or null when there
 * is none.
 */
using System.Linq;
using SybeNix.Runtime.Code.FolderStorages;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    public static class BackupHelper
    {
        #region Static Methods

        public static string GetVistaDBFilePathStationaryNewBlank(FolderStorageManager fsm)
        {
            return fsm.StationaryNewBlankFolder.GetFiles("*.vdbx").FirstOrDefault()?.FullName;
        }

        #endregion
    }
}
