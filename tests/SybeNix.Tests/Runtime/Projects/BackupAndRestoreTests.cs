/*
 * Round-trips project data through the backup and restore controllers of a temporary project. One
 * test stores a test unit, writes a zip backup with CoreBackupController, restores it under a new
 * web name and reloads the restored folder to find the unit. Another builds a zip by hand with an
 * explicit directory entry and checks that the file beneath it is restored. A third expects an
 * empty project name to be refused with ArgumentNullException. Each restore gets a GUID-suffixed
 * name so runs do not collide, and its destination folder is deleted in a finally block even when
 * an assertion fails.
 */
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets;
using SybeNix.Runtime.Code.BackupAndRestore.Restore;
using SybeNix.Runtime.Code.FolderStorages;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class BackupAndRestoreTests
{
    /// <summary>
    /// Minimal IBackupEnvironment for the controllers: it exposes the folder storage manager passed
    /// to its constructor, and the reload flag is a plain settable property that stays false unless
    /// set.
    /// </summary>
    sealed class Environment(FolderStorageManager folderStorageManager) : IBackupEnvironment
    {
        public bool ReloadWebProjectOnFolderPathChange { get; set; }
        public FolderStorageManager FolderStorageManager => folderStorageManager;
    }

    [Fact]
    public void A_project_backup_is_restored_into_a_new_folder_with_its_data()
    {
        using var p = new TemporaryProject();
        var unit = p.Project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        // Store persists the unit so that the backup has stored data to carry into the restored
        // folder.
        unit.Store();
        var environment = new Environment(p.Host.FolderStorageManager);

        // CreateBackup returns the archive's path, which the restore below reads as its input zip.
        var archive = new CoreBackupController(p.Project, environment, new ZipFileBackupTargetWriter(p.Project)).CreateBackup(new CoreBackupInformation
        {
            BackupDestinationFolderPath = p.Root.CreateSubdirectory("Backups"),
            Progress = p.Cancelable
        });
        var restored = new ProjectRestoreBackupController(p.Host, environment, p.Cancelable).RestoreBackup(new RestoreBackupInformation
        {
            BackupZipFilePath = new FileInfo(archive),
            NewWebName = "Restored " + Guid.NewGuid().ToString("N"),
            Progress = p.Cancelable
        });

        try
        {
            // The test expects the written archive's file name to begin with the "Backup - "
            // prefix.
            Assert.StartsWith("Backup - ", Path.GetFileName(archive));
            // The restored folder is loaded as a separate project, so the unit found there must
            // have come through the archive and not from the live project in memory.
            var project = p.Load(new DirectoryInfo(restored.DestinationFolderPath));
            Assert.Contains(project.TestUnitManager.GetAllTestUnits(), item => item.Title == "Checkout");
        }
        finally
        {
            Directory.Delete(restored.DestinationFolderPath, true);
        }
    }

    [Fact]
    public void A_restore_without_a_project_name_is_refused()
    {
        using var p = new TemporaryProject();

        // Only an empty NewWebName is supplied, with no archive path or progress, and the call is
        // expected to throw ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => new ProjectRestoreBackupController(p.Host, new Environment(p.Host.FolderStorageManager), p.Cancelable)
            .RestoreBackup(new RestoreBackupInformation { NewWebName = "" }));
    }

    [Fact]
    public void A_backup_with_a_folder_entry_is_restored_with_its_files()
    {
        using var p = new TemporaryProject();
        var archive = Path.Combine(p.Root.FullName, "folders.zip");
        // The archive is written directly with SharpZipLib so that it holds an explicit "Notes/"
        // directory entry ahead of the file entry inside it.
        using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(archive)))
        {
            zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("Notes/"));
            zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("Notes/a.txt"));
            // The UTF-8 literal becomes the content of the entry opened just before it,
            // Notes/a.txt; the directory entry gets no data.
            zip.Write("note"u8);
        }

        var restored = new ProjectRestoreBackupController(p.Host, new Environment(p.Host.FolderStorageManager), p.Cancelable).RestoreBackup(new RestoreBackupInformation
        {
            BackupZipFilePath = new FileInfo(archive),
            NewWebName = "Restored " + Guid.NewGuid().ToString("N"),
            Progress = p.Cancelable
        });

        try
        {
            // The file must come back under the Notes subfolder of the destination with its text
            // unchanged.
            Assert.Equal("note", File.ReadAllText(Path.Combine(restored.DestinationFolderPath, "Notes", "a.txt")));
        }
        finally
        {
            Directory.Delete(restored.DestinationFolderPath, true);
        }
    }
}
