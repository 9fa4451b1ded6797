/*
 * Asks the user for a project file through an open-file dialog, repeating the dialog until a file
 * passes ProjectHelper's check or the user cancels. On success FilePath and FolderPath describe
 * the chosen file and its folder. On cancel they keep whatever an earlier call left, which is null
 * at first.
 */
using ExtendedControlsLibrary.Specialized.MessageBox;
using System;
using System.IO;
using System.Windows.Forms;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    public sealed class SelectProjectHelper
    {
        private readonly string _initialFolderPath;
        private readonly IWin32Window _parentForm;

        public SelectProjectHelper(IWin32Window parentForm, string initialFolderPath)
        {
            _parentForm = parentForm;
            _initialFolderPath = initialFolderPath;
        }

        public DirectoryInfo FolderPath => FilePath?.Directory;

        public FileInfo FilePath { get; private set; }

        public DialogResult ShowDialog()
        {
            DialogResult result;
            // Each pass creates a fresh dialog; an invalid pick shows a notice and continues the
            // loop, so the dialog opens again.
            while (true)
            {
                using (var dialog = new OpenFileDialog())
                {
                    dialog.Filter = Properties.Resources.SR_ProjectsFilter + "|*.ztproj;SybeNix.ztproj";
                    dialog.FilterIndex = 0;
                    dialog.InitialDirectory = _initialFolderPath;
                    dialog.CheckFileExists = true;
                    dialog.Multiselect = false;
                    // Any result other than OK ends the loop and is returned as is, so callers
                    // should read FilePath only after OK.
                    if ((result = dialog.ShowDialog(_parentForm)) != DialogResult.OK)
                    {
                        break;
                    }
                    var helper = new ProjectHelper();
                    var fileInfo = new ZspFileOrDirectoryInfo(dialog.FileName);
                    if (!helper.IsValidFileOrFolderPath(fileInfo))
                    {
                        MyMessageBox.Show(new MyMessageBoxInformation
                        {
                            Owner = _parentForm,
                            Text = Properties.Resources.SR_InvalidFile,
                            Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                            Buttons = MessageBoxButtons.OK,
                            Icon = MessageBoxIcon.Information
                        });
                        continue;
                    }
                    // Set only after validation, so a returned OK always comes with a file that
                    // passed the check.
                    FilePath = new FileInfo(dialog.FileName);
                    break;
                }
            }
            return result;
        }
    }
}
