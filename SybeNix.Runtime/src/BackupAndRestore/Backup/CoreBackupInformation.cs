using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BackupAndRestore.Backup
{
    public sealed class CoreBackupInformation
    {
        #region Properties

        public DirectoryInfo BackupDestinationFolderPath { get; set; }

        /// <summary>
        /// export all subfolders from website root folder.
        /// </summary>
        public bool CopyWholeProjectRootTree { get; set; }

        public bool IncludeAttachment { get; set; }

        public bool IncludeProjectResources { get; set; }

        public Cancelable Progress { get; set; }

        public bool DisableDbScaveningPauser { get; set; }

        public Action CloseProjectAction { get; set; }

        public Action OpenProjectAction { get; set; }

        /// <summary>
        /// action to execute after the vistadb database has been closed.
        /// </summary>
        public Action NeedCloseVistaDBAction { get; set; }

        public string VistaDBFilePathStationaryNewBlank { get; set; }

        #endregion
    }
}
