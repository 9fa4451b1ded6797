/*
 * Shows a report's run permissions as check boxes and writes them back when the user confirms.
 * Initialize keeps a reference to the definition's Permissions object and copies its flags into
 * the boxes; savePermissions, run by the OK click before the dialog closes, copies them back into
 * that same object. Cancel writes nothing. UpdateUI disables the role boxes while the everyone box
 * is checked.
 */
using System;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportDesigner.UI.Helper.Base;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    /// <summary>
    /// Edits who may run the report: everyone, or the chosen project roles; and whether a user also
    /// needs a permission of his own. Written back to the definition only on OK.
    /// </summary>
    public class EditPermissionsForm : FormBase
    {
        /// <summary>
        /// The definition's own permissions object, not a copy; savePermissions changes it in
        /// place. Set by Initialize, which must run before OK is clicked.
        /// </summary>
        private ReportPermissions _permissions;

        private readonly CheckBox _allowEveryoneCheckBox = newCheckBox("allowEveryoneCheckBox", "Everyone may run this report");
        private readonly CheckBox _administratorCheckBox = newCheckBox("administratorCheckBox", "Administrators");
        private readonly CheckBox _projectManagerCheckBox = newCheckBox("projectManagerCheckBox", "Project managers");
        private readonly CheckBox _testManagerCheckBox = newCheckBox("testManagerCheckBox", "Test managers");
        private readonly CheckBox _reqManagerCheckBox = newCheckBox("reqManagerCheckBox", "Requirement managers");
        private readonly CheckBox _testerCheckBox = newCheckBox("testerCheckBox", "Testers");
        private readonly CheckBox _needDirectPermissionsCheckBox = newCheckBox("needDirectPermissionsCheckBox", "A user also needs a permission of his own for this report");

        public EditPermissionsForm()
        {
            Name = "EditPermissionsForm";
            Text = "Report permissions";
            ClientSize = new Size(420, 270);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            var roles = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
            roles.Controls.Add(_allowEveryoneCheckBox);
            foreach (var roleCheckBox in new[] { _administratorCheckBox, _projectManagerCheckBox, _testManagerCheckBox, _reqManagerCheckBox, _testerCheckBox })
            {
                // Indented by a 24-pixel left margin, below the everyone box.
                roleCheckBox.Margin = new Padding(24, 3, 3, 3);
                roles.Controls.Add(roleCheckBox);
            }
            roles.Controls.Add(_needDirectPermissionsCheckBox);

            // OK carries DialogResult.OK itself; its Click handler still runs first, so the values
            // are saved before the form closes.
            var okButton = new MySimpleButton { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
            var cancelButton = new MySimpleButton { Name = "buttonCancel", Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40, Padding = new Padding(8, 4, 8, 4) };
            bottom.Controls.Add(cancelButton);
            bottom.Controls.Add(okButton);
            Controls.Add(roles);
            // Added after the Fill-docked role panel, so it is docked first and the panel fills
            // only the space above it.
            Controls.Add(bottom);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // Toggling the everyone box enables or disables the role boxes at once.
            _allowEveryoneCheckBox.CheckedChanged += (_, _) => UpdateUI();
            okButton.Click += (_, _) => savePermissions();
            Load += (_, _) =>
            {
                CenterToParent();
                // Run again on Load so the enabled state matches the values Initialize set.
                UpdateUI();
            };
        }

        public void Initialize(EvtaLioDesignerDataDefinition definition)
        {
            _permissions = definition.Permissions;
            _allowEveryoneCheckBox.Checked = _permissions.AllowEveryone;
            _administratorCheckBox.Checked = _permissions.CanRoleAdministrator;
            _projectManagerCheckBox.Checked = _permissions.CanRoleProjectManager;
            _testManagerCheckBox.Checked = _permissions.CanRoleTestManager;
            _reqManagerCheckBox.Checked = _permissions.CanRoleReqManager;
            _testerCheckBox.Checked = _permissions.CanRoleTester;
            _needDirectPermissionsCheckBox.Checked = _permissions.NeedDirectPermissions;
        }

        /// <summary>
        /// The roles count only while not everyone may run the report.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            foreach (var roleCheckBox in new[] { _administratorCheckBox, _projectManagerCheckBox, _testManagerCheckBox, _reqManagerCheckBox, _testerCheckBox })
            {
                // A disabled role box keeps its tick, and savePermissions still stores it.
                roleCheckBox.Enabled = !_allowEveryoneCheckBox.Checked;
            }
        }

        private void savePermissions()
        {
            _permissions.AllowEveryone = _allowEveryoneCheckBox.Checked;
            _permissions.CanRoleAdministrator = _administratorCheckBox.Checked;
            _permissions.CanRoleProjectManager = _projectManagerCheckBox.Checked;
            _permissions.CanRoleTestManager = _testManagerCheckBox.Checked;
            _permissions.CanRoleReqManager = _reqManagerCheckBox.Checked;
            _permissions.CanRoleTester = _testerCheckBox.Checked;
            _permissions.NeedDirectPermissions = _needDirectPermissionsCheckBox.Checked;
        }

        private static CheckBox newCheckBox(string name, string text)
        {
            // AutoSize lets the longer texts show in full.
            return new CheckBox { Name = name, Text = text, AutoSize = true };
        }
    }
}
