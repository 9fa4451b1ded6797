namespace ExtendedControlsLibrary.Skinning.CustomSplitContainer;

/// <summary>
/// A plain split container in the skin's colours.
/// </summary>
public class MySimpleSplitContainerControl : SplitContainer
{
    public MySimpleSplitContainerControl()
    {
        BackColor = GarravioSkinHelper.DialogBackgroundColor;
    }
}
