/*
 * Abstract base for a backup target: keeps the project passed to its constructor and declares the
 * steps a target must implement, namely StartBackup with a destination folder, AddFile for each
 * file with its relative path, Finish returning a string, and Cleanup.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets
{
    public abstract class BackupTargetWriterBase
    {
        #region Abstract interface

        public abstract bool CanPublishToWebserver { get; }

        /// <summary>
        /// Because the setter is private, only this base constructor sets the project.
        /// </summary>
        public Project WebProject { get; private set; }

        public abstract void StartBackup(string backupDestinationFolderPath);
        public abstract void AddFile(string filePath, string relativeFilePath, Cancelable progress);
        public abstract string Finish(Cancelable progress);
        public abstract void Cleanup();

        #endregion Abstract interface

        protected BackupTargetWriterBase(Project webProject)
        {
            WebProject = webProject;
        }
    }
}
