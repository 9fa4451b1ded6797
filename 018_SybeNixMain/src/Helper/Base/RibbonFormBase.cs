using ExtendedControlsLibrary.General.Base;

namespace SybeNix.Main.Helper.Base;

/// <summary>The base of the main window: a ribbon form that updates its commands on request.</summary>
public class RibbonFormBase : DevExpressRibbonFormBase
{
    public virtual void UpdateUI() { }
}
