/*
 * Asks the user for a folder: the constructor stores the owner form and a start folder, and
 * ShowDialog loads that folder and the localized prompt into the dialog, hides the new-folder
 * button and shows the dialog modally over the owner.
 */
namespace SybeNix.Main.Helper;

/// <summary>
/// Ordner-Auswahldialog
/// </summary>
public class FolderSelector
{
    #region Attributes

    private Form _mother;
    private string _folderPath;

    private readonly FolderBrowserDialog _dialog;
    private readonly string _text;

    #endregion

    #region Constructors, Initialization

    public FolderSelector(Form parent, string initialFolderPath)
    {
        _mother = parent;
        _folderPath = initialFolderPath;

        _dialog = new FolderBrowserDialog();
        _text = Properties.Resources.PleaseSelectAFolder;
    }

    #endregion

    public DialogResult ShowDialog()
    {
        _dialog.SelectedPath = _folderPath;
        _dialog.ShowNewFolderButton = false;
        _dialog.Description = _text;

        return _dialog.ShowDialog(_mother);
    }

    /// <summary>
    /// Reads the dialog's SelectedPath again on every access, so the result reflects the user's
    /// last choice.
    /// </summary>
    public DirectoryInfo FolderPath => new DirectoryInfo(_dialog.SelectedPath);
}
