using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.ReportDesigner.Code;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportDesigner.UI.Helper.Base;

namespace SybeNix.ReportDesigner.UI.Main
{
    /// <summary>
    /// The designer's own settings: whether saving a report first keeps a copy of the file it
    /// overwrites (in "_Backup" beside it).
    /// </summary>
    public class OptionsForm : FormBase
    {
        private readonly CheckBox _createBackupsCheckBox = new CheckBox
        {
            Name = "createBackupsCheckBox",
            Text = "Keep a backup copy when a report file is overwritten",
            AutoSize = true,
            Location = new Point(12, 16),
        };

        public OptionsForm()
        {
            Name = "OptionsForm";
            Text = "Options";
            ClientSize = new Size(400, 96);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            var okButton = new MySimpleButton { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
            var cancelButton = new MySimpleButton { Name = "buttonCancel", Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40, Padding = new Padding(8, 4, 8, 4) };
            bottom.Controls.Add(cancelButton);
            bottom.Controls.Add(okButton);
            Controls.Add(_createBackupsCheckBox);
            Controls.Add(bottom);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            okButton.Click += (_, _) => ReportDesignerHost.WantCreateBackups = _createBackupsCheckBox.Checked;
            Load += (_, _) =>
            {
                CenterToParent();
                _createBackupsCheckBox.Checked = ReportDesignerHost.WantCreateBackups;
            };
        }
    }
}
