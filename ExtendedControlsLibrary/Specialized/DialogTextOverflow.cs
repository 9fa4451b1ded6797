using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Specialized;

/// <summary>
/// Switches a dialog's message text between fitting its panel and scrolling inside it.
/// </summary>
public static class DialogTextOverflow
{
    /// <summary>
    /// Without overflow the label wraps to the panel's width and the panel grows with it; with
    /// overflow the scrolling parent of the panel shows scroll bars for the rest of the text.
    /// </summary>
    public static void SetOverflow(Control contentPanel, LabelControl textControl, bool overflow)
    {
        textControl.AutoSizeMode = LabelAutoSizeMode.Vertical;
        textControl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        if (contentPanel.Parent is ScrollableControl scroller)
        {
            scroller.AutoScroll = overflow;
        }
    }
}
