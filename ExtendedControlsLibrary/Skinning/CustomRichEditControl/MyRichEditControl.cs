using DevExpress.XtraRichEdit;

namespace ExtendedControlsLibrary.Skinning.CustomRichEditControl;

/// <summary>
/// The rich edit control in the skin's dialog colours.
/// </summary>
public class MyRichEditControl : RichEditControl
{
}
