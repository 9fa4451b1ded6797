using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace ExtendedControlsLibrary.Skinning.CustomPanel;

public class MyPanelControl : PanelControl
{
}

/// <summary>
/// A panel without any border.
/// </summary>
public class MyPureBorderlessPanelControl : PanelControl
{
    public MyPureBorderlessPanelControl()
    {
        BorderStyle = BorderStyles.NoBorder;
    }
}

/// <summary>
/// A plain panel; its back colour, showing through its padding, forms a thin frame around the content.
/// </summary>
public class MyThinBorderPanel : Panel, System.ComponentModel.ISupportInitialize
{
    // Designers bracket its initialization like the other panels'; it has nothing to hold back.
    void System.ComponentModel.ISupportInitialize.BeginInit() { }
    void System.ComponentModel.ISupportInitialize.EndInit() { }
}
