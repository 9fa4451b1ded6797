using ExtendedControlsLibrary.General;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Win32;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime;
using DevExpress.Utils.Layout;
namespace SybeNix.Main.Tools;

public partial class QueryNameForm : ExtendedFormBase
{
    private TablePanel panel1;
    private MySimpleButton buttonCancel;
    /// <summary>
    /// This is the AcceptButton and returns DialogResult.OK; UpdateUI enables it only while the
    /// trimmed name is non-empty.
    /// </summary>
    private MySimpleButton buttonOK;
    /// <summary>
    /// The entry is read through Value, which trims it. Its CueText backs Label.
    /// </summary>
    private MyTextEdit nameTextBox;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private TablePanel footerTablePanel;
}
