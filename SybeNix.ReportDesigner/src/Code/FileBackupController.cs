/*
 * Copies an existing file into a "_Backup" folder beside it when the persisted backup setting is
 * on; each copy is named from the file's base name and a timestamp to the second, with a ".bak"
 * extension.
 */
using System;
using System.IO;

namespace SybeNix.ReportDesigner.Code
{
    internal static class FileBackupController
    {
        public static void CheckCreateBackupOfFile(string filePath)
        {
            if (!ReportDesignerHost.WantCreateBackups)
            {
                return;
            }
            if (!File.Exists(filePath))
            {
                return;
            }
            // A null directory leaves nowhere to put the backup, so nothing is copied.
            var folderPath = Path.GetDirectoryName(filePath);
            if (folderPath == null)
            {
                return;
            }
            folderPath = Path.Combine(folderPath, "_Backup");
            Directory.CreateDirectory(folderPath);
            var fileNameOnly = Path.GetFileNameWithoutExtension(filePath);
            var newFileName = $"{fileNameOnly} - {DateTime.Now:yyyy-MM-dd HH-mm-ss}.bak";
            var backupFileName = Path.Combine(folderPath, newFileName);
            // Two saves within the same second would share a name, so the tick count is appended
            // to keep the earlier copy.
            if (File.Exists(backupFileName))
            {
                newFileName = $"{fileNameOnly} - {DateTime.Now:yyyy-MM-dd HH-mm-ss} - {DateTime.Now.Ticks}.bak";
                backupFileName = Path.Combine(folderPath, newFileName);
            }
            File.Copy(filePath, backupFileName, true);
        }
    }
}
