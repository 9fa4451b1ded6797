/*
 * Asks the user for a VistaDB file with an open-file dialog owned by the given form and filtered
 * to the project's fixed VistaDB extension. The dialog repeats until the user cancels or picks a
 * name that ends in that extension, compared without regard to case. Only then is FilePath set,
 * and FolderPath gives its directory.
 */
using System.IO;
using System.Windows.Forms;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Main.Project;

public sealed class SelectVistaDBHelper
{
  #region Private Fields

  private readonly string _initialFolderPath;
  private readonly Form _parentForm;

  #endregion

  #region Construction

  public SelectVistaDBHelper(Form parentForm, string initialFolderPath)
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
      // Null until a file has been accepted.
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
      using var openFileDialog = new OpenFileDialog
      {
        Filter = PopupMenuResources.VistaDBFilesName + "|*" + SybeNix.Runtime.Code.BusinessLogic.Projects.Project.FixVistaDBFileExtension,
        FilterIndex = 0,
        InitialDirectory = _initialFolderPath,
        CheckFileExists = true,
        Multiselect = false
      };

      // A non-OK result skips the check and ends the loop, leaving FilePath unchanged.
      dialogResult = openFileDialog.ShowDialog(_parentForm);

      // ... and everything is fine ...
      if (dialogResult == DialogResult.OK)
      {
        // ... then check the file ...
        if (openFileDialog.FileName.EndsWith(SybeNix.Runtime.Code.BusinessLogic.Projects.Project.FixVistaDBFileExtension, System.StringComparison.OrdinalIgnoreCase))
        {
          // ... then keep the file ...
          FilePath = new FileInfo(openFileDialog.FileName);
        }
        // ... else try again ...
        else
        {
          // A name without the extension, such as data.txt, shows a hint, and continue reopens the
          // dialog. An uppercase extension is still accepted.
          MyMessageBox.Show(new MyMessageBoxInformation
          {
            Owner = _parentForm,
            Text = PopupMenuResources.SelectVistaDBFile,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.OK,
            Icon = MessageBoxIcon.Information
          });
          continue;
        }
      }

      // Exit while true
      break;
    }

    // Return the result
    return dialogResult;
  }

  #endregion
}
