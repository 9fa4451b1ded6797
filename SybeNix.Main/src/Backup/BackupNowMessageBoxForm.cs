/*
 * A modal dialog that shows a centred, wrapping message with a default button that returns Yes, a
 * Cancel button, and a button that opens BackupConfigurationForm. ShowAsMessageBox creates, shows
 * and disposes it, returning the DialogResult. The constructor builds a key map from the first
 * letter of each button's text, and ProcessDialogKey uses that map to close the dialog with the
 * matching result. In OnLoad, the label's size, text and font events drive fitPanelToLabel, which
 * sets the content panel's height. GetPreferredSize widens the form so the footer buttons fit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main;
using SybeNix.Main.Tools.Splash;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;

namespace SybeNix.Main.Backup
{
	public class BackupNowMessageBoxForm
		: ExtendedFormBase
	{
		private IContainer components = null;
		private MySimpleButton buttonOK;
		private MySimpleButton buttonCancel;
		private MySimpleButton mySimpleButton1;
		private MyLargeLabelControl labelControl1;
		private BarManager barManager;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private BarButtonItem buttonMenuImport;
		private BarButtonItem buttonMenuLink;
		private FormBottomPanel formBottomPanel1;
		private TablePanel contentTablePanel;
		private TablePanel footerTablePanel;

		/// <summary>
		/// Filled only in the constructor and read only by ProcessDialogKey; each letter is stored
		/// twice, once plain and once with Alt.
		/// </summary>
		private readonly Dictionary<Keys, DialogResult> _keyMap = new Dictionary<Keys, DialogResult>();

		public BackupNowMessageBoxForm()
		{
			InitializeComponent();

			// Focus starts on the Yes button, which is also the AcceptButton.
			ActiveControl = buttonOK;

			if (!DesignModeHelper.IsDesignMode)
			{
				// Each shortcut is the first letter of the localized button text, with and without
				// Alt. A character that names no Keys member makes Enum.Parse throw here.
				addKeyMap(buttonOK.Text.Substring(0, 1), buttonOK.DialogResult);
				addKeyMap(buttonCancel.Text.Substring(0, 1), buttonCancel.DialogResult);

				SplashScreenController.HideSplashScreen();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			// Sizes the three footer buttons before the minimum form width is computed.
			ResourceButtonSizes.Bind(typeof(BackupNowMessageBoxForm), [mySimpleButton1, buttonOK, buttonCancel], false, false);

			// 380 logical pixels of client width plus the frame. A height of 0 leaves the height
			// unconstrained.
			this.MinimumSize = LogicalToDeviceUnits(new Size(380, 0)) + (Size - ClientSize);

			// 62 logical pixels, scaled to the current DPI.
			labelControl1.MinimumSize = LogicalToDeviceUnits(new Size(0, 62));
			// Starting at one pixel makes the label grow from fitPanelToLabel to its wrapped height, while the
			// 62 minimum still applies.
			labelControl1.Height = 1;
			// Turned off so the height that fitPanelToLabel sets is the one the panel keeps.
			contentTablePanel.AutoSize = false;
			// Any change to the label's width, text or font can change its wrapped height, so each
			// one refits the panel.
			labelControl1.SizeChanged += (object? _, EventArgs _) => fitPanelToLabel();
			labelControl1.TextChanged += (object? _, EventArgs _) => fitPanelToLabel();
			labelControl1.FontChanged += (object? _, EventArgs _) => fitPanelToLabel();
			fitPanelToLabel();

			base.OnLoad(e);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			var options = base.GetPreferredSize(proposedSize);

			// This can run before InitializeComponent has created the footer panel, and then only
			// the base size counts.
			if (footerTablePanel == null!)
			{
				return options;
			}

			// Width that keeps all footer buttons in one row: footer width plus bottom panel
			// padding plus the window frame.
			var ww = footerTablePanel.GetPreferredSize(Size.Empty).Width +
					 formBottomPanel1.Padding.Horizontal + this.Width - this.ClientSize.Width;

			// Example: a base width of 400 and a footer needing 350 + 24 padding + 16 frame = 390
			// gives 400; the height is always the base height.
			return new Size(Math.Max(options.Width, ww), options.Height);
		}


		/// <summary>
		/// Returns Yes from the default button or its letter, Cancel from Cancel, Escape, its
		/// letter or the options path.
		/// </summary>
		public static DialogResult ShowAsMessageBox(IWin32Window owner)
		{
			using (var dd = new BackupNowMessageBoxForm())
			{
				return dd.ShowDialog(owner);
			}
		}

		private void addKeyMap(string rawKey, DialogResult dr)
		{
			// ignoreCase makes a lowercase letter parse as well, so "y" becomes Keys.Y.
			var kk = (Keys)Enum.Parse(typeof(Keys), rawKey, true);

			_keyMap[kk] = dr;
			// Alt plus the letter maps to the same result as the bare letter.
			_keyMap[kk | Keys.Alt] = dr;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Only exact matches count, so keys with other modifiers such as Ctrl pass on.
			if (_keyMap.TryGetValue(keyData, out DialogResult dr))
			{
				// Setting DialogResult already ends a modal dialog; Close ends it in either case.
				this.DialogResult = dr;
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Virtual, so a derived class can supply a different settings form.
		/// </summary>
		protected virtual BackupConfigurationForm CreateConfigurationForm()
		{
			return new BackupConfigurationForm();
		}

		protected virtual ProjectBackupSettings CreateBackupSettings()
		{
			// Reads the current project's backup settings from MainHost.Current; each call builds
			// a new instance.
			return new ProjectBackupSettings(MainHost.Current.CurrentProject, MainHost.Current);
		}

		private void buttonOptions_Click(object sender, EventArgs e)
		{
			using (var dw = CreateConfigurationForm())
			{
				var was = CreateBackupSettings().WantScheduledBackup;

				// Closes as declined only when the settings dialog returns OK and scheduled
				// backups went from on to off. The settings are read anew before and after that
				// dialog.
				if (dw.ShowDialog(this) == DialogResult.OK &&
					CreateBackupSettings().WantScheduledBackup == false &&
					was)
				{
					this.DialogResult = DialogResult.Cancel;
					this.Close();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the BarManager created in InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert
		/// werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupNowMessageBoxForm));
			this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLargeLabelControl();
			this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.mySimpleButton1 = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
			this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
			this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			this.formBottomPanel1.SuspendLayout();
			this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
			this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
			((System.ComponentModel.ISupportInitialize)this.contentTablePanel).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.footerTablePanel).BeginInit();
			this.SuspendLayout();
			// 
			// labelControl1
			// 
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
			this.labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
			this.labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
			this.labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
			this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
			this.labelControl1.Appearance.Options.UseFont = true;
			this.labelControl1.Appearance.Options.UseTextOptions = true;
			this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControl1.Name = "labelControl1";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
			this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
			this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
			this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
			this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
			this.buttonOK.Appearance.Options.UseFont = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
			this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.WantDrawFocusRectangle = true;
			// 
			// mySimpleButton1
			// 
			resources.ApplyResources(this.mySimpleButton1, "mySimpleButton1");
			this.mySimpleButton1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("mySimpleButton1.Appearance.Font")));
			this.mySimpleButton1.Appearance.FontSizeDelta = ((int)(resources.GetObject("mySimpleButton1.Appearance.FontSizeDelta")));
			this.mySimpleButton1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("mySimpleButton1.Appearance.FontStyleDelta")));
			this.mySimpleButton1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("mySimpleButton1.Appearance.GradientMode")));
			this.mySimpleButton1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("mySimpleButton1.Appearance.Image")));
			this.mySimpleButton1.Appearance.Options.UseFont = true;
			this.mySimpleButton1.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			this.mySimpleButton1.ImageToTextIndent = 6;
			this.mySimpleButton1.ImageOptions.Image = null;
			this.mySimpleButton1.ImageOptions.SvgImage = ModernActionIcons.Vector("equalizer", false);
			this.mySimpleButton1.ImageOptions.SvgImageSize = new Size(16, 16);
			this.mySimpleButton1.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.CommonPalette;
			this.mySimpleButton1.ImageOptions.ImageIndex = ((int)(resources.GetObject("mySimpleButton1.ImageOptions.ImageIndex")));
			this.mySimpleButton1.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopLeft;
			this.mySimpleButton1.Name = "mySimpleButton1";
			this.mySimpleButton1.WantDrawFocusRectangle = true;
			this.mySimpleButton1.Click += new System.EventHandler(this.buttonOptions_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
			this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
			this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
			this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
			this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
			this.buttonCancel.Appearance.Options.UseFont = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
			this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.WantDrawFocusRectangle = true;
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
			resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
			this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
			this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
			this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
			this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Manager = this.barManager;
			// 
			// barDockControlBottom
			// 
			resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
			this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
			this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
			this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
			this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Manager = this.barManager;
			// 
			// barDockControlLeft
			// 
			resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
			this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
			this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
			this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
			this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Manager = this.barManager;
			// 
			// barDockControlRight
			// 
			resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
			this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
			this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
			this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
			this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Manager = this.barManager;
			// 
			// buttonMenuImport
			// 
			resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
			this.buttonMenuImport.Id = 0;
			this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
			this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
			this.buttonMenuImport.Name = "buttonMenuImport";
			// 
			// buttonMenuLink
			// 
			resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
			this.buttonMenuLink.Id = 1;
			this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
			this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
			this.buttonMenuLink.Name = "buttonMenuLink";
			// 
			// formBottomPanel1
			// 
			resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
			this.formBottomPanel1.Controls.Add(this.buttonCancel);
			this.formBottomPanel1.Controls.Add(this.buttonOK);
			this.formBottomPanel1.Controls.Add(this.mySimpleButton1);
			this.formBottomPanel1.Name = "formBottomPanel1";
			// 
			// BackupNowMessageBoxForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupNowMessageBoxForm.Appearance.FontSizeDelta")));
			this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupNowMessageBoxForm.Appearance.FontStyleDelta")));
			this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupNowMessageBoxForm.Appearance.GradientMode")));
			this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupNowMessageBoxForm.Appearance.Image")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(contentTablePanel);
			this.Controls.Add(this.formBottomPanel1);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "BackupNowMessageBoxForm";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			// 
			// contentTablePanel
			// 
			this.contentTablePanel.Name = "contentTablePanel";
			this.contentTablePanel.AutoSize = true;
			this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.contentTablePanel.Padding = new Padding(24);
			this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.contentTablePanel.Controls.Add(this.labelControl1);
			this.contentTablePanel.SetColumn(this.labelControl1, 0);
			this.contentTablePanel.SetRow(this.labelControl1, 0);
			this.labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.labelControl1.Margin = new Padding(0);
			// 
			// footerTablePanel
			// 
			this.formBottomPanel1.Controls.Add(this.footerTablePanel);
			this.formBottomPanel1.AutoSize = true;
			this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.formBottomPanel1.Padding = new Padding(12);
			this.footerTablePanel.Name = "footerTablePanel";
			this.footerTablePanel.AutoSize = true;
			this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.footerTablePanel.Appearance.Options.UseBackColor = true;
			this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Controls.Add(this.mySimpleButton1);
			this.footerTablePanel.SetColumn(this.mySimpleButton1, 0);
			this.footerTablePanel.SetRow(this.mySimpleButton1, 0);
			this.mySimpleButton1.AutoSize = true;
			this.mySimpleButton1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mySimpleButton1.Margin = new Padding(3);
			this.mySimpleButton1.MinimumSize = new Size(28, 28);
			this.mySimpleButton1.TabIndex = 2;
			this.footerTablePanel.Controls.Add(this.buttonOK);
			this.footerTablePanel.SetColumn(this.buttonOK, 2);
			this.footerTablePanel.SetRow(this.buttonOK, 0);
			this.buttonOK.AutoSize = true;
			this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonOK.Margin = new Padding(3);
			this.buttonOK.MinimumSize = new Size(75, 28);
			this.buttonOK.TabIndex = 0;
			this.footerTablePanel.Controls.Add(this.buttonCancel);
			this.footerTablePanel.SetColumn(this.buttonCancel, 3);
			this.footerTablePanel.SetRow(this.buttonCancel, 0);
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonCancel.Margin = new Padding(3);
			this.buttonCancel.MinimumSize = new Size(75, 28);
			this.buttonCancel.TabIndex = 1;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;

			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.formBottomPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The taller of the label's actual height and its preferred height at its current width is
		/// used, so the panel never clips the label or its 62 minimum.
		/// </summary>
		private void fitPanelToLabel()
		{
			// Example: a label at 62 whose wrapped text needs 80 at its current width, with 24
			// padding per side, gives 80 + 48 = 128.
			contentTablePanel.Height = Math.Max(labelControl1.Height, labelControl1.GetPreferredSize(new Size(labelControl1.Width, 0)).Height) + contentTablePanel.Padding.Vertical;
		}
	}
}
