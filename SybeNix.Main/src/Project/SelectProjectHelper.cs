/*
 * Lets the user pick a project file through an open-file dialog owned by the given form. The
 * dialog is shown again until the chosen path passes ProjectHelper validation or the user cancels.
 * FilePath is set only when a selection is accepted, so after a cancel it keeps its earlier value,
 * which is null on a new instance. FolderPath follows from it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using ZetaShortPaths;

namespace SybeNix.Main.Project;

public sealed class SelectProjectHelper
{
  #region Private Fields

  private readonly string _initialFolderPath;
  private readonly Form _parentForm;

  #endregion

  #region Construction

  public SelectProjectHelper(Form parentForm, string initialFolderPath)
  {
    _parentForm = parentForm;
    _initialFolderPath = initialFolderPath;
  }

  #endregion

  #region Object Model

  public DirectoryInfo? FolderPath
  {
    get
    {
      // Null while no file has been accepted.
      return FilePath?.Directory;
    }
  }

  public FileInfo? FilePath { get; private set; }

  public DialogResult ShowDialog()
  {
    // If a project is selected ...
    DialogResult dialogResult;
    while (true)
    {
      // A new dialog is built and disposed on each pass, so every retry is set up again with the
      // initial folder and filter.
      using var openFileDialog = new OpenFileDialog
      {
        Filter = Resources.SR_ProjectsFilter + "|*.ztproj;SybeNix.ztproj",
        FilterIndex = 0,
        InitialDirectory = _initialFolderPath,
        CheckFileExists = true,
        Multiselect = false
      };

      dialogResult = openFileDialog.ShowDialog(_parentForm);

      // ... and everything is fine ...
      if (dialogResult == DialogResult.OK)
      {
        // ... then check the file ...
        var helper = new ProjectHelper();
        // A rejected path shows an information box and loops back. The method therefore returns
        // either OK with a validated file or the dialog's own non-OK result.
        if (!helper.IsValidFileOrFolderPath(new ZspFileOrDirectoryInfo(openFileDialog.FileName)))
        {
          // ... and if it is not a file or its name is incorrect ...
          MyMessageBox.Show(new MyMessageBoxInformation
          {
            Owner = _parentForm,
            Text = Resources.SR_InvalidFile,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.OK,
            Icon = MessageBoxIcon.Information
          });

          // ... then try again ...
          continue;
        }
        // ... else keep the file ...
        FilePath = new FileInfo(openFileDialog.FileName);
      }

      // Exit while-true
      break;
    }

    // Return the result
    return dialogResult;
  }

  #endregion
}
