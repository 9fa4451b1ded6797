using ExtendedControlsLibrary.General.Base;

namespace SybeNix.Main.Helper.Base;

/// <summary>The base of the main window: a ribbon form that updates its commands on request.</summary>
public class RibbonFormBase : DevExpressRibbonFormBase
{
    public virtual void UpdateUI() { }

    /// <summary>Fills the window's lists once, when it loads (as <see cref="ExtendedFormBase"/> does).</summary>
    protected virtual void InitiallyFillLists() { }

    /// <summary>Stores a control's layout (such as a splitter's position), as the edit forms do.</summary>
    protected static void SaveState(System.Windows.Forms.Control control) => ExtendedFormBase.SaveState(control);
}
