using ExtendedControlsLibrary.General.Base;

namespace ExtendedControlsLibrary.Skinning.CustomUserControl;

/// <summary>
/// A user control that edits an item: its form asks it to show the item and to take the edits back.
/// </summary>
public class MyUserControl : DevExpressXtraUserControlBase
{
    public virtual void FillItemToControls()
    {
    }

    public virtual void FillControlsToItem()
    {
    }
}
