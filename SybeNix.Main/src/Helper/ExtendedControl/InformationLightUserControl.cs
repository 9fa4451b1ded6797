using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>
/// The area of a wizard's welcome page below its text, kept free for information; its callers place it and set only
/// its appearance, so it holds no content of its own.
/// </summary>
public class InformationLightUserControl : XtraUserControl
{
    public InformationLightUserControl()
    {
        TabStop = false;
    }
}
