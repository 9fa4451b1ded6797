/*
 * Opens modal backup dialogs owned by the given window, and disposes each when it closes. Creating
 * a backup first records the current project folder and user, so the wizard's callbacks can close
 * the project and later reload it under the same user.
 */
using System.Windows.Forms;

using ZetaShortPaths;

using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Backup
{
#nullable disable
    internal static class BackupUIController
    {
        public static void ConfigureBackups(IWin32Window owner)
        {
            using BackupConfigurationForm wi = new();

            _ = wi.ShowDialog(owner);
        }

        public static void CreateBackup(IWin32Window owner)
        {
            // Kept as a plain string so the reload callback can reopen this folder after
            // closeProject has run.
            var currentProjectPath = MainHost.Current.CurrentProject.BaseFolderPath.FullName;

            var currentUser = MainHost.Current.CurrentUser?.SamName;
            MainHost.Current.MainForm.OneTimeLoginUserSamName = currentUser;

            using CreateBackupSkinnedWizardForm wi = new();

            wi.Initialize(closeProject: () =>
            {
                MainHost.Current.MainForm.CloseProjectIntelligent(new AsynchronousCancelTimeOutWrapper(AsynchronousCancelTimeOutWrapper.Normal),
                                                                  blockUntilCloseExecuted: true);
            }, reLoadProject: () =>
            {
                // Reassigned before reloading so LoadProject sees the captured user, whatever the
                // field holds by then.
                MainHost.Current.MainForm.OneTimeLoginUserSamName = currentUser;
                MainHost.Current.MainForm.LoadProject(new ZspFileOrDirectoryInfo(currentProjectPath));
            });

            _ = wi.ShowDialog(owner);
        }

        public static void RestoreBackup(IWin32Window owner, NeedLoadProjectDelegate needLoadProject)
        {
            using RestoreBackupSkinnedWizardForm wi = new();

            var result = wi.ShowDialog(owner);

            // A cancelled dialog, or one leaving no path or an empty path, loads nothing.
            if (result == DialogResult.OK && wi.ProjectPathToLoad != null && !string.IsNullOrEmpty(wi.ProjectPathToLoad.FullName))
            {
                needLoadProject(wi.ProjectPathToLoad);
            }
        }
    }
}
