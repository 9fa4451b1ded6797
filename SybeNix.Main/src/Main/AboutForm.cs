/*
 * Builds a fixed-size dialog that shows the program name, the version line and the licence text in
 * a padded panel above a footer with one close button. The labels get their layout and text in the
 * constructor, except the licence, which FillItemToControls fills from the current licensing
 * manager when the form loads.
 */
using ExtendedControlsLibrary.Specialized;
using SybeNix.AppVersion;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Licensing;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Main;

/// <summary>The program's name, version and licence, from the main window's info button.</summary>
public class AboutForm : ExtendedFormBase
{
    private readonly Label _licence = new() { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 8, 0, 0) };
    private readonly FormBottomPanel _bottom = new();

    public AboutForm()
    {
        var panel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(16) };
        // Controls docked Top are stacked in reverse order of adding, so the name label added last
        // ends up at the top, then the version, and the licence added first sits lowest.
        panel.Controls.Add(_licence);
        panel.Controls.Add(new Label { AutoSize = true, Dock = DockStyle.Top, Text = string.Format(Resources.AboutVersion, AppVersionInfo.Version) });
        panel.Controls.Add(new Label { AutoSize = true, Dock = DockStyle.Top, Text = AppVersionInfo.AppName, Font = new Font(Font.FontFamily, Font.Size * 1.5f, FontStyle.Bold) });
        var closeButton = new Button { Text = Resources.SR_Close, DialogResult = DialogResult.OK };
        _bottom.Controls.Add(closeButton);
        Controls.Add(panel);
        Controls.Add(_bottom);
        // Enter and Escape both close the dialog with OK.
        AcceptButton = closeButton;
        CancelButton = closeButton;
        Text = string.Format(Resources.AboutCaption, AppVersionInfo.AppNameCore);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        MaximizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        var licensing = LicensingManager.Current;
        // The licence text is asked for with the key the same manager returns.
        _licence.Text = licensing.GetLicenseInfo(licensing.GetLicenseKey());
    }

    protected override void OnLoad(EventArgs e)
    {
        // 420 by 150 logical units are scaled to the screen's DPI before the footer's device-pixel
        // height is added; at 200% the text area becomes 840 by 300 pixels.
        ClientSize = new Size(LogicalToDeviceUnits(420), LogicalToDeviceUnits(150) + _bottom.Height);
        // Fills the licence label before base.OnLoad raises Load.
        FillItemToControls();
        base.OnLoad(e);
    }
}
