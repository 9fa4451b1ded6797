/*
 * Exports a test run's test result attachments to disk. Export first asks the server backend, in a
 * blocking call, for a root folder name and the list of attachments. It then creates and clears
 * that root folder under the chosen base folder and downloads each attachment into it.
 * isInsideFolder checks the root folder and every file path against their parent folder. The
 * cancelable is checked between steps, so cancelling stops the export between downloads.
 */
using System;
using System.IO;
using ZetaShortPaths;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeClientServerShared.CommunicationModels.TestRunTestResultAttachmentsExport;

using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Main.Properties;
using System.Windows.Forms;
using SybeNix.RuntimeBase.Code.Collections;


namespace SybeNix.Main.TestPlansAndRuns.TestRuns.AttachmentsExport
{
    #region Helper objects

    /// <summary>
    /// Input for Export: the run whose attachments are fetched, the folder under which the
    /// server-named root folder is created, and a flag passed on unchanged to the server.
    /// </summary>
    internal sealed class ExportInfos
    {
        public TestRun TestRun
        {
            get;
            set;
        }

        public string BaseFolderPath
        {
            get;
            set;
        }

        public bool CreateChildFoldersForTestUnits
        {
            get;
            set;
        }
    }

    internal class ExportResults
    {
        public string FullFolderPath
        {
            get;
            set;
        }
    }

    #endregion

    internal sealed class TestRunAttachmentsExportController
    {
        #region Export

        public ExportResults Export(Cancelable cancelable, ExportInfos infos)
        {
            TestRunTestResultAttachmentsExportResultModel result = ServerBackendCallerUiHelper.CallServerBackendService<
                TestRunTestResultAttachmentsExportInfoModel,
                TestRunTestResultAttachmentsExportResultModel
            >(
                new ServerBackendCallerUiJsonInformation<
                    TestRunTestResultAttachmentsExportInfoModel,
                    TestRunTestResultAttachmentsExportResultModel
                >
                {
                    CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                    MethodName = "ExportTestRunTestResultAttachments",
                    InputModel = new TestRunTestResultAttachmentsExportInfoModel
                    {
                        TestRunID = infos.TestRun.ID,
                        CreateChildFoldersForTestUnits = infos.CreateChildFoldersForTestUnits
                    }
                }
            );
            CancelHelper.CheckThrowCancel(cancelable);

            // Throws before any folder is created or cleared, so a result with no attachments
            // leaves the disk untouched.
            if (result.Attachments.None())
            {
                throw new Exception(Resources.NoAttachments);
            }

            DirectoryInfo baseFolder = new DirectoryInfo(infos.BaseFolderPath);
            DirectoryInfo folder = baseFolder.CombineDirectory(result.RootFolderName);
            // Checked before CheckCreate and SafeDeleteContents, so clearing never happens in a
            // folder that lies outside the base folder.
            if (!isInsideFolder(baseFolder.FullName, folder.FullName))
            {
                throw new IOException("Export folder '" + folder.FullName + "' lies outside of '" + baseFolder.FullName + "'.");
            }
            folder.CheckCreate();
            CancelHelper.CheckThrowCancel(cancelable);

            folder.SafeDeleteContents();
            CancelHelper.CheckThrowCancel(cancelable);

            foreach (var a in result.Attachments)
            {
                // Checked before each file, so cancelling leaves the files downloaded so far in
                // place.
                CancelHelper.CheckThrowCancel(cancelable);
                FileInfo file = folder.CombineFile(a.RelativeFolderName, a.FileName);
                if (!isInsideFolder(folder.FullName, file.FullName))
                {
                    throw new IOException("Attachment file '" + file.FullName + "' lies outside of '" + folder.FullName + "'.");
                }
                file.Directory.CheckCreate();

                ServerBackendDirectAttachmentCommunicationHelper.DownloadAttachment(a.AttachmentUniqueID, file);
            }
            CancelHelper.CheckThrowCancel(cancelable);

            return new ExportResults
            {
                FullFolderPath = folder.FullName
            };
        }

        private static bool isInsideFolder(string parentFolderPath, string childPath)
        {
            string parent = Path.GetFullPath(parentFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string child = Path.GetFullPath(childPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return child.Length >= parent.Length && child.StartsWith(parent, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
