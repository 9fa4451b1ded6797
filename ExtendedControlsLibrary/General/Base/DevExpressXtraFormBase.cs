using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.General.Base;

public class DevExpressXtraFormBase : XtraForm
{
    /// <summary>
    /// Whether F1 may open the program's own help for the form; a form whose content shows its own help
    /// turns it off and handles HelpRequested itself. The program has no help of its own in this build.
    /// </summary>
    public bool AllowF1Help { get; set; } = true;
}
