using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.ExternalTools;

/// <summary>
/// The project's canned external tool calls, to add, edit and delete (the list is <see cref="CannedExternalToolsControl"/>);
/// the main window's tools menu opens it with the project locked.
/// </summary>
public class CannedExternalToolsForm : ExtendedFormBase
{
    private readonly FormBottomPanel _bottom = new();

    public CannedExternalToolsForm()
    {
        var toolsControl = new CannedExternalToolsControl { Dock = DockStyle.Fill };
        var closeButton = new Button { Text = Properties.Resources.SR_Close, DialogResult = DialogResult.OK };
        _bottom.Controls.Add(closeButton);
        Controls.Add(toolsControl);
        Controls.Add(_bottom);
        AcceptButton = closeButton;
        CancelButton = closeButton;
        Text = Properties.Resources.CannedExternalTools;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    protected override void OnLoad(EventArgs e)
    {
        ClientSize = new Size(LogicalToDeviceUnits(640), LogicalToDeviceUnits(400) + _bottom.Height);
        base.OnLoad(e);
    }
}
