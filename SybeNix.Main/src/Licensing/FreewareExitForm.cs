/*
 * Shows a modal dialog to freeware users whose link runs the host's online command for buying a
 * license. CheckShow is the entry point. It returns early when a config switch disables the form
 * or when the host is restarting or being forced to exit. Otherwise, for freeware licenses or when
 * a config flag forces it, it stores the current time under a persistence key and shows the form
 * modally over the active form. The constructor builds the designer layout, lets
 * ApplyOriginalLayout override paddings and minimum heights, and outside design mode puts the
 * major version number in place of the {Major} placeholder in the headline and the caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.RuntimeBase.Code.Config;


namespace SybeNix.Main.Licensing
{
    public partial class FreewareExitForm : ExtendedFormBase
    {
        public FreewareExitForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites the padding and margins
            // that method sets on the content table panel and both labels.
            ApplyOriginalLayout();
            this.BackgroundImageLayout = ImageLayout.None;
            
            // In the designer this block is skipped, so the placeholder stays visible and
            // AppVersionInfo is not read at design time.
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                // With major version 5, a text reading "Version {Major}" becomes "Version 5"; text
                // without the placeholder is left as it is.
                this.myLargeLabelControl1.Text = this.myLargeLabelControl1.Text.Replace("{Major}", AppVersionInfo.VersionMajor.ToString());
                this.Text = this.Text.Replace("{Major}", AppVersionInfo.VersionMajor.ToString());
            }
        }

        
        /// <summary>
        /// Evaluated again on every access; when this config value converts to true, CheckShow
        /// shows the form even for licenses that are not freeware.
        /// </summary>
        private static bool forceShow => Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["FreewarePleaseBeFairForm.forceShow"]);
        

        
        public static void CheckShow()
        {
            if (Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["disableTrialVersionForm"]))
            {
                return;
            }
            // No dialog is opened while the host is restarting or exiting by force, so no modal
            // window blocks shutdown.
            if (MainHost.Current.IsRestarting || MainHost.Current.ForcedApplicationExit)
            {
                return;
            }
            
            if(LicensingManager.Current.IsFreeware || forceShow)
            {
                // The timestamp is saved before the dialog opens, so it is recorded even if the
                // user closes the form at once.
                PersistanceHelper.SaveValue("FreewarePleaseBeFairForm.LastShown", DateTime.Now);
                using FreewareExitForm objFreewareExitForm = new FreewareExitForm();
                // The using declaration disposes the form when CheckShow returns, which is after
                // the modal loop has ended.
                objFreewareExitForm.ShowDialog(Form.ActiveForm);
            }
        }



        private void FreewareExitForm_Load(object sender, EventArgs e)
        {
            // Centers on the screen rather than on the owner that CheckShow passes to ShowDialog.
            this.CenterToScreen();
            
            UpdateUI();
        }

        
        private void linkLabel1_OpenLink(object sender, OpenLinkEventArgs e)
        {
            // Clicking the link only runs this named host command; the dialog stays open.
            MainHost.Current.ExecuteOnlineCommand("BuyLicenseInOnlineShop");
        }

        


        /// <summary>
        /// KeyPreview is set in InitializeComponent, so Escape reaches this handler even when a
        /// child control has focus.
        /// </summary>
        private void FreewareExitForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components              = new System.ComponentModel.Container();
            this.contentTablePanel       = new DevExpress.Utils.Layout.TablePanel();
            this.footerTablePanel        = new DevExpress.Utils.Layout.TablePanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FreewareExitForm));
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            this.pictureBox2             = new System.Windows.Forms.PictureBox();
            this.pictureBox1             = new System.Windows.Forms.PictureBox();
            this.labelControl2            = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.linkLabel1              = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyBoldHyperLinkEdit();
            this.barManager              = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop      = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom   = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft     = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight    = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport        = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink          = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1        = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            this.myLargeLabelControl1    = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLargeLabelControl();
            this.lineUserControl1        = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.linkLabel1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Appearance.Options.UseTextOptions = true;
            this.labelControl2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            //
            // linkLabel1
            // 
            this.linkLabel1.AllowAutoWidth = true;
            this.linkLabel1.CausesValidation = false;
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Properties.AllowFocused = false;
            this.linkLabel1.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("linkLabel1.Properties.Appearance.BackColor")));
            this.linkLabel1.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("linkLabel1.Properties.Appearance.Font")));
            this.linkLabel1.Properties.Appearance.Options.UseBackColor = true;
            this.linkLabel1.Properties.Appearance.Options.UseFont = true;
            this.linkLabel1.Properties.Appearance.Options.UseTextOptions = true;
            this.linkLabel1.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.linkLabel1.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.linkLabel1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.linkLabel1.Properties.Mask.EditMask = resources.GetString("linkLabel1.Properties.Mask.EditMask");
            this.linkLabel1.Properties.NullValuePrompt = resources.GetString("linkLabel1.Properties.NullValuePrompt");
            this.linkLabel1.Properties.ReadOnly = true;
            this.linkLabel1.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.linkLabel1_OpenLink);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.pictureBox2);
            this.formBottomPanel1.Controls.Add(this.pictureBox1);
            this.formBottomPanel1.Controls.Add(this.linkLabel1);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // myLargeLabelControl1
            // 
            this.myLargeLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLargeLabelControl1.Appearance.Font")));
            this.myLargeLabelControl1.Appearance.Options.UseFont = true;
            this.myLargeLabelControl1.Appearance.Options.UseTextOptions = true;
            this.myLargeLabelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.myLargeLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.myLargeLabelControl1, "myLargeLabelControl1");
            this.myLargeLabelControl1.Name = "myLargeLabelControl1";
            // 
            // lineUserControl1
            // 
            this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            this.lineUserControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
            this.lineUserControl1.Name = "lineUserControl1";
            this.lineUserControl1.TabStop = false;
            // 
            // FreewareExitForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lineUserControl1);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.myLargeLabelControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox     = false;
            this.MinimizeBox     = false;
            this.Name            = "FreewareExitForm";
            this.ShowIcon        = false;
            this.ShowInTaskbar   = false;
            this.Load           += new System.EventHandler(this.FreewareExitForm_Load);
            this.KeyDown        += new System.Windows.Forms.KeyEventHandler(this.FreewareExitForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.linkLabel1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.formBottomPanel1.PerformLayout();
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            contentTablePanel.Controls.Add(this.myLargeLabelControl1);
            contentTablePanel.Controls.Add(this.lineUserControl1);
            contentTablePanel.Controls.Add(this.labelControl2);
            contentTablePanel.SetColumn(this.myLargeLabelControl1, 0);
            contentTablePanel.SetRow(this.myLargeLabelControl1, 0);
            contentTablePanel.SetColumn(this.lineUserControl1, 0);
            contentTablePanel.SetRow(this.lineUserControl1, 1);
            contentTablePanel.SetColumn(this.labelControl2, 0);
            contentTablePanel.SetRow(this.labelControl2, 2);
            contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
            contentTablePanel.AutoSize = true;
            contentTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            myLargeLabelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            myLargeLabelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            myLargeLabelControl1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 16);
            lineUserControl1.Margin = new System.Windows.Forms.Padding(0);
            labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            labelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            labelControl2.Margin = new System.Windows.Forms.Padding(0, 16, 0, 0);
            //
            // footerTablePanel
            //
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Controls.Add(this.pictureBox1);
            footerTablePanel.Controls.Add(this.linkLabel1);
            footerTablePanel.Controls.Add(this.pictureBox2);
            footerTablePanel.SetColumn(this.pictureBox1, 0);
            footerTablePanel.SetRow(this.pictureBox1, 0);
            footerTablePanel.SetColumn(this.linkLabel1, 1);
            footerTablePanel.SetRow(this.linkLabel1, 0);
            footerTablePanel.SetColumn(this.pictureBox2, 2);
            footerTablePanel.SetRow(this.pictureBox2, 0);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.Anchor = AnchorStyles.None;
            this.pictureBox2.Anchor = AnchorStyles.None;
            this.linkLabel1.AllowAutoWidth = false;
            this.linkLabel1.Dock = DockStyle.Top;
            this.linkLabel1.Margin = new Padding(6, 3, 6, 3);
            this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Dock = DockStyle.Top;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            // 
            // contentTablePanel
            // 
            this.Controls.Add(this.contentTablePanel);
            this.ClientSize = new System.Drawing.Size(420, 0);
            this.MinimumSize = new System.Drawing.Size(420, 0);
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.KeyPreview = true;
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Applies fixed sizes on top of the table layout: the headline keeps at least 92 and the
        /// body label at least 153 logical units of height. LogicalToDeviceUnits scales these to
        /// the form's DPI, so at 150% scaling 92 becomes 138 pixels.
        /// </summary>
        private void ApplyOriginalLayout()
        {
            this.contentTablePanel.Padding = Padding.Empty;
            this.myLargeLabelControl1.MinimumSize = new Size(0, this.LogicalToDeviceUnits(92));
            this.myLargeLabelControl1.Margin = Padding.Empty;
            this.labelControl2.Margin = Padding.Empty;
            this.labelControl2.Padding = LicensingLayout.P(this, 18, 18, 18, 18);
            this.labelControl2.MinimumSize = new Size(0, this.LogicalToDeviceUnits(153));
            LicensingLayout.KeepOriginalClient(this, typeof(FreewareExitForm));
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox2;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
        private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyBoldHyperLinkEdit linkLabel1;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLargeLabelControl myLargeLabelControl1;
        private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl1;
    }
}
