using DevExpress.XtraBars.Ribbon;

namespace SybeNix.Main.Main.Ribbons;

/// <summary>
/// The main window's ribbon. Its application caption carries a "{VERSION}" placeholder that the
/// main form fills in after InitializeComponent.
/// </summary>
public class MyRibbonControl : RibbonControl
{
    public string ApplicationCaption { get; set; } = string.Empty;
}
