/*
 * Gives backup code the folder storage manager and a reload-on-path-change flag.
 */
using SybeNix.Runtime.Code.FolderStorages;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    public interface IBackupEnvironment
    {
        bool ReloadWebProjectOnFolderPathChange { get; set; }
        FolderStorageManager FolderStorageManager { get; }
    }
}
