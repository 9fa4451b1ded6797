using System.ComponentModel;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Helper;

/// <summary>
/// Shows an object's properties in a property grid: an exception's details, an issue, or settings that
/// the user edits in place (the grid writes each changed value into the object).
/// </summary>
public class ObjectInspectorForm : ExtendedFormBase
{
    public ObjectInspectorForm(string caption, object selectedObject)
    {
        var grid = new PropertyGrid
        {
            Dock = DockStyle.Fill,
            SelectedObject = selectedObject,
            PropertySort = PropertySort.Categorized,
            ToolbarVisible = true,
        };
        var closeButton = new Button { Text = Properties.Resources.SR_Close, DialogResult = DialogResult.OK };
        var bottom = new FormBottomPanel();
        bottom.Controls.Add(closeButton);
        Controls.Add(grid);
        Controls.Add(bottom);
        AcceptButton = closeButton;
        CancelButton = closeButton;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        // Without a caption the window names the inspected object's type.
        Text = caption ?? (selectedObject == null ? string.Empty : TypeDescriptor.GetClassName(selectedObject));
        bottom.Height = bottom.GetPreferredSize(Size.Empty).Height;
        bottom.NormalizeFooterLayout();
        ClientSize = LogicalToDeviceUnits(new Size(520, 560));
    }
}
