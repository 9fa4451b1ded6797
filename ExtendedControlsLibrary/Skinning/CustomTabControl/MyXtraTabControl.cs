using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;

namespace ExtendedControlsLibrary.Skinning.CustomTabControl;

public class MyXtraTabControl : XtraTabControl
{
    private bool _isForMainWindow;

    /// <summary>
    /// The tabs of the main window's right area: no frame around the pages.
    /// </summary>
    public bool IsForMainWindow
    {
        get => _isForMainWindow;
        set
        {
            _isForMainWindow = value;
            if (value) RemovePageFrame(this);
        }
    }

    public static void RemovePageFrame(MyXtraTabControl tabControl)
    {
        tabControl.BorderStylePage = BorderStyles.NoBorder;
        ((TabControl)tabControl).Padding = new System.Drawing.Point(0, 0); // the tab headers' padding
    }
}

public class MyXtraTabPage : XtraTabPage
{
}
