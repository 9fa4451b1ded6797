using SybeNix.Runtime.Code.BackupAndRestore.Backup;

namespace SybeNix.Main.AppHost;

/// <summary>The host as the backup's environment: the folder storage of the run and the reload flag that the backup sets aside while it works.</summary>
public sealed partial class MainHost : IBackupEnvironment
{
    /// <summary>Whether a web project is reloaded when the project's folder changes; the desktop client holds no web project, so the flag is only kept.</summary>
    public bool ReloadWebProjectOnFolderPathChange { get; set; }
}
