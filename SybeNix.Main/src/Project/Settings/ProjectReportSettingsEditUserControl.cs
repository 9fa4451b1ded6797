using System.ComponentModel;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using static SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings;

namespace SybeNix.Main.Project.Settings;

/// <summary>
/// The project's report settings on the project settings' page: the company logo the reports show (kept as Base64)
/// and the name of the standard report footer. The values go back into <see cref="Settings"/> on FillControlsToItem.
/// </summary>
public class ProjectReportSettingsEditUserControl : ExtendedUserControlBase
{
    private readonly PictureBox _logo = new() { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
    private readonly TextBox _footerName = new() { Dock = DockStyle.Top };
    private ReportingSettings _settings;
    private string _logoBase64;

    public ProjectReportSettingsEditUserControl()
    {
        var chooseButton = new Button { Text = Resources.ReportSettingsChooseLogo, AutoSize = true };
        var removeButton = new Button { Text = Resources.ReportSettingsRemoveLogo, AutoSize = true };
        chooseButton.Click += (_, _) => chooseLogo();
        removeButton.Click += (_, _) => showLogo(null);
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        buttons.Controls.AddRange([chooseButton, removeButton]);
        Controls.Add(_logo);
        Controls.Add(buttons);
        Controls.Add(new Label { Text = Resources.ReportSettingsLogo, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 8, 0, 2) });
        Controls.Add(_footerName);
        Controls.Add(new Label { Text = Resources.ReportSettingsFooterName, AutoSize = true, Dock = DockStyle.Top });
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ReportingSettings Settings
    {
        get => _settings;
        set
        {
            _settings = value;
            _footerName.Text = value?.StandardReportFooterName ?? string.Empty;
            showLogo(value?.CompanyLogoBase64);
        }
    }

    public override void FillControlsToItem()
    {
        base.FillControlsToItem();
        if (_settings == null) return;
        _settings.StandardReportFooterName = _footerName.Text.Trim();
        _settings.CompanyLogoBase64 = _logoBase64;
    }

    private void showLogo(string base64)
    {
        _logoBase64 = string.IsNullOrEmpty(base64) ? null : base64;
        _logo.Image?.Dispose();
        _logo.Image = _logoBase64 == null ? null : Image.FromStream(new MemoryStream(Convert.FromBase64String(_logoBase64)));
    }

    private void chooseLogo()
    {
        using var dialog = new OpenFileDialog { Filter = Resources.ReportSettingsLogoFilter };
        if (dialog.ShowDialog(this) == DialogResult.OK)
            showLogo(Convert.ToBase64String(File.ReadAllBytes(dialog.FileName)));
    }
}
