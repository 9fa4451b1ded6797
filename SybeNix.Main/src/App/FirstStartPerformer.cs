/*
 * Decides at startup whether to copy the packaging folder into the current user's storage folder
 * and the stationary standard project into the projects folder, then does both copies inside a
 * worker lambda handed to a progress GUI. Perform computes two flags, copyPackaging and
 * copyStandardProject, and the lambda acts on them in that order. Both copies go through
 * SybeNixFileHelper.CopyFolderTree with this instance as the event sink, so the OnProgressFolder
 * and OnProgressFile callbacks decide which folders and files are skipped. The callbacks read
 * _host, which Perform sets first. After copying, whether it succeeds or fails, the folder storage
 * cache is flushed and the persistent XML storages are reloaded from disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using ZetaShortPaths;

using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.App
{
    using Helper;
    using Helper.Progress;
    using Properties;
    using Runtime.Code.BusinessLogic.Projects;
    using Runtime.Code.Helper;


    /// <summary>
    /// Acts as the copy helper's event sink, where returning false from a folder or file callback
    /// keeps that entry from being copied.
    /// </summary>
    internal sealed class FirstStartPerformer : ICopyFileEventsSink2, ICopyFileEventsSink
    {
        #region Fields

        /// <summary>
        /// Set at the start of Perform and read by the sink callbacks, so the callbacks rely on
        /// Perform having run before any copy starts.
        /// </summary>
        private SybeNix.Main.AppHost.MainHost _host;

        #endregion

        #region ICopyFileEventsSink implementation

        /// <summary>
        /// Always returns true for the one-block flag; per-byte progress is dropped anyway by the
        /// empty OnProgress below.
        /// </summary>
        bool ICopyFileEventsSink.CopyOneFileInOneBlock
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Skips hidden or system folders, and skips folders named Resources or Stationary,
        /// case-insensitively, only when they sit directly under the packaging folder. With
        /// packaging C:\App\Packaging, C:\App\Packaging\Resources is skipped but
        /// C:\App\Packaging\Sub\Resources is copied.
        /// </summary>
        bool ICopyFileEventsSink2.OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath)
        {
            LogCentral.Current.Info("Copying for first start from folder '{0}' to folder '{1}'.", sourceFolderPath, destinationFolderPath);

            var sourceFolderPathAttributes = sourceFolderPath.Attributes;
            if (sourceFolderPathAttributes.HasFlag(FileAttributes.Hidden) || sourceFolderPathAttributes.HasFlag(FileAttributes.System))
            {
                return false;
            }

            bool result = true;
            // Parent.FullName carries no trailing separator, so trimming one from the packaging
            // path lets "C:\App\Packaging\" still match the parent "C:\App\Packaging".
            string directoryPath = Path.TrimEndingDirectorySeparator(_host.PackagingFolder.FullName);
            if (string.Equals(sourceFolderPath.Parent?.FullName, directoryPath, StringComparison.OrdinalIgnoreCase))
            {
                if (sourceFolderPath.Name.EqualsNoCase("Resources") ||
                    sourceFolderPath.Name.EqualsNoCase("Stationary"))
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Skips hidden or system files and, under the condition below, keeps an existing
        /// settings.xml at the destination.
        /// </summary>
        bool ICopyFileEventsSink2.OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath)
        {
            LogCentral.Current.Info("Copying for first start from file '{0}' to file '{1}'.", sourceFilePath, destinationFilePath);

            var sourceFilePathAttributes = sourceFilePath.Attributes;
            if (sourceFilePathAttributes.HasFlag(FileAttributes.Hidden) || sourceFilePathAttributes.HasFlag(FileAttributes.System))
            {
                return false;
            }

            // If file settings.xml and it exists and global settings 
            // file path did belong to an existing file on startup
            // don't overwrite it!
            bool result = true;
            // The name test matches a settings.xml at any depth of the copied tree, not only at
            // its root; all three conditions must hold for the file to be kept.
            if (sourceFilePath.Name.EqualsNoCase("settings.xml") &&
                _host.GlobalSettingsFilePathExistsOnStartup &&
                destinationFilePath.Exists)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Byte-level progress is ignored; the progress GUI shows only the fixed text set in
        /// Perform.
        /// </summary>
        void ICopyFileEventsSink.OnProgress(string sourcePath, string destinationPath, long totalBytes, long bytesCopied)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// force drops the compatibility-mode and first-start conditions from both copy decisions,
        /// but the packaging copy still needs the packaging folder to exist.
        /// </summary>
        public void Perform(AppHost.MainHost host, bool force)
        {
            _host = host;
            LogCentral.Current.Info("[FirstStartPerformer.Perform()] About to start check/perform of first start operations. Force: '{0}'…", force);
            try
            {
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Is Windows Vista compatibility mode: '{0}'.", host.IsWindowsVistaCompatibilityMode);
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Want perform first start operations: '{0}'.", host.PerformFirstStartOperations);

                // If Projects folder does not exist, the user options
                // are corrupt (maybe done by a prior installation of a non-compatible version)
                // So better copy over the example project… to benefit from it
                // and don't get to see an encrypted settings file exception temporarily
                DirectoryInfo projectDestinationFolderPath = new DirectoryInfo(ZetaShortPaths.ZspPathHelper.Combine(host.ProjectsFolder.FullName, "Standard"));
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Project destination path folder is '{0}', exists: '{1}', is valid: '{2}'.", projectDestinationFolderPath, projectDestinationFolderPath.Exists, new ProjectHelper().IsValidFolderPath(projectDestinationFolderPath));
                // The project is copied only in compatibility mode or when forced, and then only
                // if Projects\Standard is missing or fails the ProjectHelper check. With
                // compatibility mode off and force false it is false whatever the folder state.
                bool copyStandardProject = (host.IsWindowsVistaCompatibilityMode || force) && (!projectDestinationFolderPath.Exists || !(new ProjectHelper().IsValidFolderPath(projectDestinationFolderPath)));
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Project destination path folder is '{0}', exists: '{1}', is valid: '{2}', Need to copy: '{3}'.", projectDestinationFolderPath, projectDestinationFolderPath.Exists, new ProjectHelper().IsValidFolderPath(projectDestinationFolderPath), copyStandardProject);

                // And force this too…
                bool copyPackaging = ((host?.IsWindowsVistaCompatibilityMode == true &&
                                        host.PerformFirstStartOperations &&
                                        (host.IsFirstStart || host.IsFirstStartAtNewVersion)
                                     ) ||
                                     areDestinationPackagingRootFoldersMissing(host) ||
                                     force) && host.PackagingFolder.Exists;
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Copy packaging: '{0}'.", copyPackaging);

                if (copyPackaging || copyStandardProject)
                {
                    LogCentral.Current.Info("[FirstStartPerformer.Perform()] Copying, because either standard project or packaging is indicated to be copied.");
                    BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
                    parameters.Worker = (sender, args) =>
                    {
                        try
                        {
                            if (copyPackaging)
                            {
                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Copying packaging, because it is indicated to be copied.");
                                // User packaging
                                DirectoryInfo userPackagingSourceFolderPath = host.PackagingFolder;
                                DirectoryInfo userPackagingDestinationFolderPath = host.CurrentUserStorageBaseFolderPath;
                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] About to copy packaging from '{0}' to '{1}'.", userPackagingSourceFolderPath, userPackagingDestinationFolderPath);

                                // Both paths are lowercased and stripped of trailing backslashes
                                // so the comparison ignores case. The copy is skipped when the
                                // source equals the destination or lies inside it. For example,
                                // source c:\data\packaging with destination c:\data is skipped.
                                string sourcePath = userPackagingSourceFolderPath.FullName.TrimEnd('\\').ToLowerInvariant();
                                string destinationPath = userPackagingDestinationFolderPath.FullName.TrimEnd('\\').ToLowerInvariant();
                                if (!(sourcePath == destinationPath || sourcePath.StartsWith(destinationPath + Path.DirectorySeparatorChar)))
                                {
                                    SybeNixFileHelper.CopyFolderTree(userPackagingSourceFolderPath.FullName,
                                                                      userPackagingDestinationFolderPath.FullName,
                                                                      this);
                                    LogCentral.Current.Info("[FirstStartPerformer.Perform()] Finished copying packaging from '{0}' to '{1}'.", userPackagingSourceFolderPath, userPackagingDestinationFolderPath);
                                }
                                else
                                {
                                    LogCentral.Current.Info("[FirstStartPerformer.Perform()] NOT copying packaging from '{0}' to '{1}', because same folders.", userPackagingSourceFolderPath, userPackagingDestinationFolderPath);
                                }

                                // The double cast throws an InvalidCastException if the storage is
                                // not a PersistentXmlFilePairStorage. Merging pulls the settings
                                // just copied into the in-memory storage.
                                PersistentXmlFilePairStorage storage = (PersistentXmlFilePairStorage)(object)PersistanceHelper.Storage;
                                storage.MergeFromFile();

                                // Have to reset folder storage cache, because it has been
                                // filled with existing values before copying over settings.xml…
                                host.FolderStorageManager.FlushCache();
                            }
                            else
                            {
                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Not copying packaging, because it is not indicated to be copied.");
                            }

                            // Source folder path for standard project
                            DirectoryInfo projectSourceFolderPath = ZetaShortPaths.ZspExtensions.CombineDirectory(host.StationaryFirstStartFolder, "StandardProject");
                            projectSourceFolderPath.Refresh();
                            if (copyStandardProject && projectSourceFolderPath.Exists)
                            {
                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Copying standard project, because it is indicated to be copied.");
                                // Reassigns the captured destination to the folder returned by
                                // CheckCreateFolder before the standard project tree is copied
                                // into it.
                                projectDestinationFolderPath = SybeNix.Runtime.Code.Helper.SybeNixFileHelper.CheckCreateFolder(host.ProjectsFolder.CombineDirectory("Standard"));

                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] About to copy standard project from '{0}' to '{1}'.", projectSourceFolderPath, projectDestinationFolderPath);
                                SybeNixFileHelper.CopyFolderTree(projectSourceFolderPath.FullName, projectDestinationFolderPath.FullName, this);
                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Finished copying standard project from '{0}' to '{1}'.", projectSourceFolderPath, projectDestinationFolderPath);
                            }
                            else
                            {
                                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Not copying standard project, because 'copyStandardProject' is '{0}' and source folder path exists is '{1}'.", copyStandardProject, projectSourceFolderPath.Exists);
                            }
                        }
                        catch (Exception x)
                        {
                            LogCentral.Current.Error(x, "[FirstStartPerformer.Perform()] Error during first start copying.");
                            // Rethrows after logging, so the caller of the progress GUI sees the
                            // failure while the finally block still resyncs the storages.
                            throw;
                        }
                        finally
                        {
                            // Runs on success and failure alike, so the folder cache and both XML
                            // storages match what is on disk after a partial or full copy.
                            // Storages that are not PersistentXmlFilePairStorage are skipped by
                            // the null-conditional calls.
                            host.FolderStorageManager.FlushCache();
                            (host.GlobalPersistentStorage as PersistentXmlFilePairStorage)?.RefreshFromFile();
                            (host.UserPersistentStorage as PersistentXmlFilePairStorage)?.RefreshFromFile();
                        }
                    };
                    parameters.Text = Resources.SR_FirstStartPerformer_Perform_InitializingPleaseWait;
                    // The copy cannot be cancelled from the GUI, so it is not cut off halfway by
                    // the user.
                    parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                    using (BackgroundWorkerLongProgressGui worker = new BackgroundWorkerLongProgressGui(parameters))
                    {
                    }
                    LogCentral.Current.Info("[FirstStartPerformer.Perform()] Finished background worker.");
                }
                else
                {
                    LogCentral.Current.Info("[FirstStartPerformer.Perform()] Copying nothing, because neither standardproject nor packaging is indicated to be copied.");
                }
            }
            finally
            {
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Finished checking/performing of first start operations.");
            }
        }

        /// <summary>
        /// Returns true as soon as one direct subfolder of the packaging folder has no folder of
        /// the same name under the user storage base folder. For example, packaging holding
        /// Templates and Data with only Templates in user storage gives true. Only top-level names
        /// are compared, not their contents, and a missing packaging folder gives false.
        /// </summary>
        private static bool areDestinationPackagingRootFoldersMissing(AppHost.MainHost host)
        {
            DirectoryInfo packagingFolder = host.PackagingFolder;
            DirectoryInfo currentUserFolder = host.CurrentUserStorageBaseFolderPath;
            LogCentral.Current.Info("[FirstStartPerformer.Perform()] Checking whether packaging source folder path '{0}' and destination folder path '{1}' are similar.", packagingFolder, currentUserFolder);

            if (packagingFolder.Exists)
            {
                DirectoryInfo[] packagingSubFolders = packagingFolder.GetDirectories();
                foreach (DirectoryInfo packagingSubFolder in packagingSubFolders)
                {
                    string packagingSubFolderName = packagingSubFolder.Name;
                    DirectoryInfo destinationSubFolder = new DirectoryInfo(ZetaShortPaths.ZspPathHelper.Combine(currentUserFolder.FullName, packagingSubFolderName));
                    if (!destinationSubFolder.Exists)
                    {
                        LogCentral.Current.Info("[FirstStartPerformer.Perform()] Missing destination folder path '{0}'.", destinationSubFolder);
                        return true;
                    }
                }
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Packaging source folder path '{0}' and destination folder path '{1}' appear to be similar.", packagingFolder, currentUserFolder);
                return false;
            }
            else
            {
                LogCentral.Current.Info("[FirstStartPerformer.Perform()] Packaging source folder path '{0}' does not exists. So returning FALSE to indicate being similar.", packagingFolder);
            }
            return false;
        }

        #endregion
    }
}
