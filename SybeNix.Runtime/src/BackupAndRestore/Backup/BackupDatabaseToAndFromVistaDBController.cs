/*
 * Copies a VistaDB template file into a new temporary folder and moves a project's database
 * contents into that copy, so the data can be stored as a single file. The source side of the move
 * is built from the project when the object is constructed. DoBackup creates the folder and copies
 * the template, then coreDoBackup runs a ProjectMover from the project's configuration into the
 * copy. On success the path of the filled file is returned and its folder is left for the caller
 * to delete. On failure the folder is removed and the exception is rethrown.
 */
using System;
using System.Data.Common;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    public class BackupDatabaseToAndFromVistaDBController
    {
        #region Constructors

        public BackupDatabaseToAndFromVistaDBController(string vdbFilePathToCopyFrom, Project project)
        {
            _vdbFilePathToCopyFrom = vdbFilePathToCopyFrom;
            // The source configuration is built once, here. Every DoBackup call on this instance
            // reads from the database this configuration names.
            _sourceConfiguration = MoveConfigurationHelper.Create(project);
        }

        #endregion

        #region Fields
        
        private string _vdbFilePathToCopyFrom;
        private readonly IMoveConfiguration _sourceConfiguration;

        #endregion

        #region Methods

                public string DoBackup(Cancelable progress)
        {
            // Each call gets its own folder named with a new GUID, so repeated or parallel backups
            // don't write into the same place.
            string tempFolderPath =
                            ZspPathHelper.Combine(
                                ZspPathHelper.GetTempDirectoryPath(), 
                                $"garravio-backup-{Guid.NewGuid()}");
            
            string newFilePath = ZspPathHelper.Combine(
                tempFolderPath, 
                Project.FixVistaDBFileName);
            var newFileInfo = new FileInfo(newFilePath);
            Directory.CreateDirectory(newFileInfo.DirectoryName);
            try
            {
                // The copy overwrites an existing file of that name. The result is the empty
                // target that the move fills.
                File.Copy(
                    _vdbFilePathToCopyFrom,
                    newFilePath, true);
                IMoveConfiguration destinationConfiguration =
                    MoveConfigurationHelper.CreateVistaDBConfiguration(new DirectoryInfo(tempFolderPath));

                coreDoBackup(
                    progress,
                    _sourceConfiguration,
                    destinationConfiguration);
            }
            catch
            {
                // Any failure in the copy or the move removes the whole temporary folder before
                // the exception is rethrown. A caller that gets an exception has nothing to clean
                // up.
                ZspSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
                throw;
            }
            return newFilePath;
        }

        private static void coreDoBackup(Cancelable progress, IMoveConfiguration sourceConfiguration, 
            IMoveConfiguration destinationConfiguration)
        {

            ProjectMover mover = new ProjectMover(
                sourceConfiguration,
                destinationConfiguration,
                _ =>
                {
                    // The mover calls this on each progress report. Throwing here on cancellation
                    // aborts Move, and DoBackup then deletes the temporary folder.
                    CancelHelper.CheckThrowCancel(progress);
                }
            );

            mover.Move();
        }

        #endregion
    }
}
