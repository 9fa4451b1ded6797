using ExtendedControlsLibrary.General.Base;

namespace SybeNix.ReportDesigner.UI.Helper.Base
{
    /// <summary>
    /// The report designer's dialogs: a skinned form whose <see cref="UpdateUI"/> brings the
    /// controls' states in line with what has been entered.
    /// </summary>
    public class FormBase : DevExpressXtraFormBase
    {
        public virtual void UpdateUI()
        {
        }
    }
}
