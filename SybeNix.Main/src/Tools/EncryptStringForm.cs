/*
 * Turns the text typed into the top box into a protected string, shown in a read-only box below it
 * and recomputed on every edit. The constructor and several events keep the footer help link sized
 * to its text. Load restores saved window state and width, centers the form, then fills the
 * controls. TextChanged on both boxes routes to UpdateUI. The help link runs an online command
 * instead of opening itself.
 */
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using System.Drawing;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using DevExpress.XtraTabbedMdi;
using DevExpress.XtraBars;

namespace SybeNix.Main.Tools
{
    public partial class EncryptStringForm : ExtendedFormBase
    {
        public EncryptStringForm()
            : base()
        {
            InitializeComponent();

            DialogTableLayout.KeepLabelHeightsCurrent(
                this.panel1,
                this.label2);

            moreInformationLink.TextChanged += (_, _) => FitLinkWidth();
            FontChanged += (_, _) => FitLinkWidth();
            DpiChangedAfterParent += (_, _) => FitLinkWidth();
            Load += (_, _) => FitLinkWidth();
            FitLinkWidth();
        }

        private void FitLinkWidth()
        {
            // The width is the single-line text width, with ampersands removed, plus 12 logical
            // units scaled to the current DPI; for example, at 96 DPI, text 80 px wide gives 80 +
            // 12 = 92.
            var th = TextRenderer.MeasureText(
                moreInformationLink.Text.Replace("&", string.Empty),
                moreInformationLink.Properties.Appearance.GetFont(),
                Size.Empty,
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width + LogicalToDeviceUnits(12);
            // Equal minimum and maximum widths pin the link to that width, while height 0 leaves
            // the height free; the check skips setting the same size again.
            if (moreInformationLink.MinimumSize.Width != th)
            {
                moreInformationLink.MinimumSize = new Size(th, 0);
                moreInformationLink.MaximumSize = new Size(th, 0);
            }
        }

        private void EncryptStringForm_Load(object sender, EventArgs e)
        {
            WinFormsPersistanceHelper.RestoreState(this);
            ResourceWidth.Apply(this, typeof(EncryptStringForm), new Size(362, 173));

            CenterToParent();

            InitiallyFillLists();

            FillItemToControls();
            UpdateUI();
        }

        private void EncryptStringForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void EncryptStringForm_Shown(object sender, EventArgs e)
        {
            nameTextBox.Focus();
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void moreInformationLink_OpenLink(object sender, OpenLinkEventArgs e)
        {
            // Marking the event handled stops the editor from opening the link itself.
            e.Handled = true;
            MainHost.Current.ExecuteOnlineCommand("CmdEncryptMoreInfo");
        }

        private void nameTextBox_EditValueChanged(object sender, EventArgs e)
        {
            // The input is trimmed, so spaces around the text do not change the output.
            encryptedStringTextBox.Text = EncryptionHelper.Protect(nameTextBox.Text.Trim());
        }

        private void encryptedStringTextBox_Enter(object sender, EventArgs e)
        {
            encryptedStringTextBox.SelectAll();
        }

        private void encryptedStringTextBox_Click(object sender, EventArgs e)
        {
            // Click also selects all, because clicking a box that already has focus raises no
            // Enter.
            encryptedStringTextBox.SelectAll();
        }

        private DevExpress.Utils.Layout.TablePanel panel1;
    }
}
