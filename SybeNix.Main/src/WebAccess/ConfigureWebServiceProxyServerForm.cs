/*
 * A dialog that collects a proxy user name, password and domain, and turns them into credentials
 * on the system web proxy. Callers fill the fields through SetProxySettings and read the result
 * back through GetWebProxy. The constructor builds the designer controls, then moves the three
 * label and editor pairs into a scrollable table and rebuilds the footer. Font, handle, DPI and
 * Shown events all lead into one deferred pass that rescales spacing, sizes the buttons and fixes
 * the window's minimum size and height. Load restores persisted window state and FormClosing saves
 * it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Linq;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.Http;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

namespace SybeNix.Main.WebAccess {
	/// <summary>
	/// CmdOK and CmdCancel carry DialogResult OK and Cancel, and are also the accept and cancel
	/// buttons, so Enter and Escape close the dialog with those results.
	/// </summary>
	public class ConfigureWebServiceProxyServerForm : SybeNix.Main.Helper.Base.ExtendedFormBase {
		#region Constructor, Destructor and Load

		private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
		/// <summary>
		/// Owns the bar manager created in InitializeComponent; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ConfigureWebServiceProxyServerForm() {
			InitializeComponent();
			// Must run after InitializeComponent, because it moves and re-parents the controls
			// created there.
			initializeProxyLayout();
		}

		/// <summary>
		/// Both branches call SafeGetSystemWebProxy, so each call gets its proxy afresh and a null
		/// proxy is returned as is. With a user name of "  bob ", the credentials carry "bob".
		/// </summary>
		public System.Net.IWebProxy GetWebProxy() {
			// Only a non-blank user name attaches credentials; password and domain alone are
			// ignored. All three values are trimmed.
			if (ProxyUserNameTextBox.Text.Trim().Length > 0) {
				System.Net.IWebProxy proxy = WebProxyHelper.SafeGetSystemWebProxy();
				if (proxy != null) proxy.Credentials = new System.Net.NetworkCredential(this.ProxyUserNameTextBox.Text.Trim(), this.ProxyPasswordTextBox.Text.Trim(), this.ProxyDomainNameTextBox.Text.Trim());
				return proxy;
			}
			return WebProxyHelper.SafeGetSystemWebProxy();
		}

		private void SetWebProxy(System.Net.IWebProxy value) {
			// A null proxy or credentials that are not a NetworkCredential leave the fields
			// unchanged.
			System.Net.NetworkCredential creds = value?.Credentials as NetworkCredential;
			if (creds != null) {
				this.ProxyUserNameTextBox.Text = creds.UserName;
				this.ProxyPasswordTextBox.Text = creds.Password;
				this.ProxyDomainNameTextBox.Text = creds.Domain;
			}
			// Runs even when the fields were left unchanged.
			this.PerformUpdateUI(null);
		}

		public void SetProxySettings(System.Net.IWebProxy webProxy) {
			this.SetWebProxy(webProxy);
		}

		private void ConfigureWebServiceProxyServerForm_Load(object sender, System.EventArgs e) {
			// The two sizes go to the size helper together with the restore callback. Because
			// Shown fires later, the deferred metrics pass can still override the minimum size and
			// height set here.
			ResourceFormSize.ApplyStartAndMinimum(this, typeof(ConfigureWebServiceProxyServerForm), new System.Drawing.Size(369, 171), new System.Drawing.Size(385, 210), () => {
				WinFormsPersistanceHelper.RestoreState(this);
			});
			// Centering comes after the size and state restore, so it uses the final size.
			this.CenterToParent();
			UpdateUI();
		}
		private void ConfigureWebServiceProxyServerForm_FormClosing(object sender, FormClosingEventArgs e) {
			// Runs on every close, whether by OK, Cancel or the title bar.
			WinFormsPersistanceHelper.SaveState(this);
		}
		private void ProxyUserNameTextBox_TextChanged(object sender, System.EventArgs e) {
			UpdateUI();
		}

		private void ProxyPasswordTextBox_TextChanged(object sender, System.EventArgs e) {
			UpdateUI();
		}

		/// <summary>
		/// Virtual so a subclass can replace the launch. UseShellExecute is needed because a .cpl
		/// file is opened by the shell, not run as an executable.
		/// </summary>
		protected virtual void OpenSystemProxyControlPanel() {
			Process.Start(new ProcessStartInfo {
				FileName = "inetcpl.cpl",
				Arguments = ",4",
				UseShellExecute = true
			});
		}

		private void myColoredHyperLinkEdit1_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e) {
			OpenSystemProxyControlPanel();
			// Process.Start does not wait, so this runs as soon as the applet starts, not after it
			// closes.
			UpdateUI();
			// Marks the click handled so the hyperlink control does not try to open its caption
			// itself.
			e.Handled = true;
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit ProxyPasswordTextBox;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit ProxyUserNameTextBox;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton CmdOK;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton CmdCancel;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit ProxyDomainNameTextBox;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
		private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyColoredHyperLinkEdit myColoredHyperLinkEdit1;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
		private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
		/// <summary>
		/// True from the moment a metrics pass is queued until it finishes. It is only touched on
		/// the UI thread.
		/// </summary>
		private bool _proxyMetricsQueued;
		/// <summary>
		/// Most texts, fonts, sizes and positions come from the resource file. The positions of the
		/// field and footer controls are then replaced by initializeProxyLayout.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureWebServiceProxyServerForm));
			ProxyPasswordTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
			ProxyUserNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
			CmdOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			CmdCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			ProxyDomainNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
			panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			myColoredHyperLinkEdit1 = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyColoredHyperLinkEdit();
			barManager = new DevExpress.XtraBars.BarManager(components);
			barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
			buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
			formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)ProxyPasswordTextBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)ProxyUserNameTextBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)ProxyDomainNameTextBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
			panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)myColoredHyperLinkEdit1.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
			formBottomPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// ProxyPasswordTextBox
			// 
			resources.ApplyResources(ProxyPasswordTextBox, "ProxyPasswordTextBox");
			ProxyPasswordTextBox.Bold = false;
			ProxyPasswordTextBox.Name = "ProxyPasswordTextBox";
			ProxyPasswordTextBox.Properties.AccessibleDescription = resources.GetString("ProxyPasswordTextBox.Properties.AccessibleDescription");
			ProxyPasswordTextBox.Properties.AccessibleName = resources.GetString("ProxyPasswordTextBox.Properties.AccessibleName");
			ProxyPasswordTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("ProxyPasswordTextBox.Properties.Appearance.Font");
			ProxyPasswordTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("ProxyPasswordTextBox.Properties.Appearance.FontSizeDelta");
			ProxyPasswordTextBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ProxyPasswordTextBox.Properties.Appearance.FontStyleDelta");
			ProxyPasswordTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ProxyPasswordTextBox.Properties.Appearance.GradientMode");
			ProxyPasswordTextBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("ProxyPasswordTextBox.Properties.Appearance.Image");
			ProxyPasswordTextBox.Properties.Appearance.Options.UseFont = true;
			ProxyPasswordTextBox.Properties.AutoHeight = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.AutoHeight");
			ProxyPasswordTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.AutoComplete");
			ProxyPasswordTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.BeepOnError");
			ProxyPasswordTextBox.Properties.Mask.EditMask = resources.GetString("ProxyPasswordTextBox.Properties.Mask.EditMask");
			ProxyPasswordTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.IgnoreMaskBlank");
			ProxyPasswordTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.MaskType");
			ProxyPasswordTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.PlaceHolder");
			ProxyPasswordTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.SaveLiteral");
			ProxyPasswordTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.ShowPlaceHolders");
			ProxyPasswordTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.Mask.UseMaskAsDisplayFormat");
			ProxyPasswordTextBox.Properties.NullValuePrompt = resources.GetString("ProxyPasswordTextBox.Properties.NullValuePrompt");
			ProxyPasswordTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("ProxyPasswordTextBox.Properties.NullValuePromptShowForEmptyValue");
			ProxyPasswordTextBox.Properties.PasswordChar = '\u25CF';
			ProxyPasswordTextBox.TextChanged += new System.EventHandler(ProxyPasswordTextBox_TextChanged);
			// 
			// ProxyUserNameTextBox
			// 
			resources.ApplyResources(ProxyUserNameTextBox, "ProxyUserNameTextBox");
			ProxyUserNameTextBox.Bold = false;
			ProxyUserNameTextBox.Name = "ProxyUserNameTextBox";
			ProxyUserNameTextBox.Properties.AccessibleDescription = resources.GetString("ProxyUserNameTextBox.Properties.AccessibleDescription");
			ProxyUserNameTextBox.Properties.AccessibleName = resources.GetString("ProxyUserNameTextBox.Properties.AccessibleName");
			ProxyUserNameTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("ProxyUserNameTextBox.Properties.Appearance.Font");
			ProxyUserNameTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("ProxyUserNameTextBox.Properties.Appearance.FontSizeDelta");
			ProxyUserNameTextBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ProxyUserNameTextBox.Properties.Appearance.FontStyleDelta");
			ProxyUserNameTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ProxyUserNameTextBox.Properties.Appearance.GradientMode");
			ProxyUserNameTextBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("ProxyUserNameTextBox.Properties.Appearance.Image");
			ProxyUserNameTextBox.Properties.Appearance.Options.UseFont = true;
			ProxyUserNameTextBox.Properties.AutoHeight = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.AutoHeight");
			ProxyUserNameTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.AutoComplete");
			ProxyUserNameTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.BeepOnError");
			ProxyUserNameTextBox.Properties.Mask.EditMask = resources.GetString("ProxyUserNameTextBox.Properties.Mask.EditMask");
			ProxyUserNameTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.IgnoreMaskBlank");
			ProxyUserNameTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.MaskType");
			ProxyUserNameTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.PlaceHolder");
			ProxyUserNameTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.SaveLiteral");
			ProxyUserNameTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.ShowPlaceHolders");
			ProxyUserNameTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.Mask.UseMaskAsDisplayFormat");
			ProxyUserNameTextBox.Properties.NullValuePrompt = resources.GetString("ProxyUserNameTextBox.Properties.NullValuePrompt");
			ProxyUserNameTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("ProxyUserNameTextBox.Properties.NullValuePromptShowForEmptyValue");
			ProxyUserNameTextBox.TextChanged += new System.EventHandler(ProxyUserNameTextBox_TextChanged);
			// 
			// CmdOK
			// 
			resources.ApplyResources(CmdOK, "CmdOK");
			CmdOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("CmdOK.Appearance.Font");
			CmdOK.Appearance.FontSizeDelta = (int)resources.GetObject("CmdOK.Appearance.FontSizeDelta");
			CmdOK.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("CmdOK.Appearance.FontStyleDelta");
			CmdOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("CmdOK.Appearance.GradientMode");
			CmdOK.Appearance.Image = (System.Drawing.Image)resources.GetObject("CmdOK.Appearance.Image");
			CmdOK.Appearance.Options.UseFont = true;
			CmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			CmdOK.ImageOptions.ImageIndex = (int)resources.GetObject("CmdOK.ImageOptions.ImageIndex");
			CmdOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("CmdOK.ImageOptions.SvgImage");
			CmdOK.Name = "CmdOK";
			CmdOK.WantDrawFocusRectangle = true;
			// 
			// CmdCancel
			// 
			resources.ApplyResources(CmdCancel, "CmdCancel");
			CmdCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("CmdCancel.Appearance.Font");
			CmdCancel.Appearance.FontSizeDelta = (int)resources.GetObject("CmdCancel.Appearance.FontSizeDelta");
			CmdCancel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("CmdCancel.Appearance.FontStyleDelta");
			CmdCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("CmdCancel.Appearance.GradientMode");
			CmdCancel.Appearance.Image = (System.Drawing.Image)resources.GetObject("CmdCancel.Appearance.Image");
			CmdCancel.Appearance.Options.UseFont = true;
			CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			CmdCancel.ImageOptions.ImageIndex = (int)resources.GetObject("CmdCancel.ImageOptions.ImageIndex");
			CmdCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("CmdCancel.ImageOptions.SvgImage");
			CmdCancel.Name = "CmdCancel";
			CmdCancel.WantDrawFocusRectangle = true;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Appearance.Font = (System.Drawing.Font)resources.GetObject("label2.Appearance.Font");
			label2.Appearance.FontSizeDelta = (int)resources.GetObject("label2.Appearance.FontSizeDelta");
			label2.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label2.Appearance.FontStyleDelta");
			label2.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label2.Appearance.GradientMode");
			label2.Appearance.Image = (System.Drawing.Image)resources.GetObject("label2.Appearance.Image");
			label2.Appearance.Options.UseFont = true;
			label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Appearance.Font = (System.Drawing.Font)resources.GetObject("label3.Appearance.Font");
			label3.Appearance.FontSizeDelta = (int)resources.GetObject("label3.Appearance.FontSizeDelta");
			label3.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label3.Appearance.FontStyleDelta");
			label3.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label3.Appearance.GradientMode");
			label3.Appearance.Image = (System.Drawing.Image)resources.GetObject("label3.Appearance.Image");
			label3.Appearance.Options.UseFont = true;
			label3.Name = "label3";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Appearance.Font = (System.Drawing.Font)resources.GetObject("label1.Appearance.Font");
			label1.Appearance.FontSizeDelta = (int)resources.GetObject("label1.Appearance.FontSizeDelta");
			label1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label1.Appearance.FontStyleDelta");
			label1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label1.Appearance.GradientMode");
			label1.Appearance.Image = (System.Drawing.Image)resources.GetObject("label1.Appearance.Image");
			label1.Appearance.Options.UseFont = true;
			label1.Name = "label1";
			// 
			// ProxyDomainNameTextBox
			// 
			resources.ApplyResources(ProxyDomainNameTextBox, "ProxyDomainNameTextBox");
			ProxyDomainNameTextBox.Bold = false;
			ProxyDomainNameTextBox.Name = "ProxyDomainNameTextBox";
			ProxyDomainNameTextBox.Properties.AccessibleDescription = resources.GetString("ProxyDomainNameTextBox.Properties.AccessibleDescription");
			ProxyDomainNameTextBox.Properties.AccessibleName = resources.GetString("ProxyDomainNameTextBox.Properties.AccessibleName");
			ProxyDomainNameTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("ProxyDomainNameTextBox.Properties.Appearance.Font");
			ProxyDomainNameTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("ProxyDomainNameTextBox.Properties.Appearance.FontSizeDelta");
			ProxyDomainNameTextBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ProxyDomainNameTextBox.Properties.Appearance.FontStyleDelta");
			ProxyDomainNameTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ProxyDomainNameTextBox.Properties.Appearance.GradientMode");
			ProxyDomainNameTextBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("ProxyDomainNameTextBox.Properties.Appearance.Image");
			ProxyDomainNameTextBox.Properties.Appearance.Options.UseFont = true;
			ProxyDomainNameTextBox.Properties.AutoHeight = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.AutoHeight");
			ProxyDomainNameTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.AutoComplete");
			ProxyDomainNameTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.BeepOnError");
			ProxyDomainNameTextBox.Properties.Mask.EditMask = resources.GetString("ProxyDomainNameTextBox.Properties.Mask.EditMask");
			ProxyDomainNameTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.IgnoreMaskBlank");
			ProxyDomainNameTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.MaskType");
			ProxyDomainNameTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.PlaceHolder");
			ProxyDomainNameTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.SaveLiteral");
			ProxyDomainNameTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.ShowPlaceHolders");
			ProxyDomainNameTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.Mask.UseMaskAsDisplayFormat");
			ProxyDomainNameTextBox.Properties.NullValuePrompt = resources.GetString("ProxyDomainNameTextBox.Properties.NullValuePrompt");
			ProxyDomainNameTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("ProxyDomainNameTextBox.Properties.NullValuePromptShowForEmptyValue");
			// 
			// panelControl1
			// 
			resources.ApplyResources(panelControl1, "panelControl1");
			panelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor");
			panelControl1.Appearance.FontSizeDelta = (int)resources.GetObject("panelControl1.Appearance.FontSizeDelta");
			panelControl1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("panelControl1.Appearance.FontStyleDelta");
			panelControl1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("panelControl1.Appearance.GradientMode");
			panelControl1.Appearance.Image = (System.Drawing.Image)resources.GetObject("panelControl1.Appearance.Image");
			panelControl1.Appearance.Options.UseBackColor = true;
			panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			panelControl1.Controls.Add(label1);
			panelControl1.Controls.Add(ProxyUserNameTextBox);
			panelControl1.Controls.Add(ProxyDomainNameTextBox);
			panelControl1.Controls.Add(ProxyPasswordTextBox);
			panelControl1.Controls.Add(label3);
			panelControl1.Controls.Add(label2);
			panelControl1.Name = "panelControl1";
			// 
			// myColoredHyperLinkEdit1
			// 
			myColoredHyperLinkEdit1.AllowAutoWidth = true;
			resources.ApplyResources(myColoredHyperLinkEdit1, "myColoredHyperLinkEdit1");
			myColoredHyperLinkEdit1.CausesValidation = false;
			myColoredHyperLinkEdit1.Name = "myColoredHyperLinkEdit1";
			myColoredHyperLinkEdit1.Properties.AccessibleDescription = resources.GetString("myColoredHyperLinkEdit1.Properties.AccessibleDescription");
			myColoredHyperLinkEdit1.Properties.AccessibleName = resources.GetString("myColoredHyperLinkEdit1.Properties.AccessibleName");
			myColoredHyperLinkEdit1.Properties.AllowFocused = false;
			myColoredHyperLinkEdit1.Properties.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("myColoredHyperLinkEdit1.Properties.Appearance.BackColor");
			myColoredHyperLinkEdit1.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("myColoredHyperLinkEdit1.Properties.Appearance.Font");
			myColoredHyperLinkEdit1.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("myColoredHyperLinkEdit1.Properties.Appearance.FontSizeDelta");
			myColoredHyperLinkEdit1.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("myColoredHyperLinkEdit1.Properties.Appearance.FontStyleDelta");
			myColoredHyperLinkEdit1.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myColoredHyperLinkEdit1.Properties.Appearance.GradientMode");
			myColoredHyperLinkEdit1.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("myColoredHyperLinkEdit1.Properties.Appearance.Image");
			myColoredHyperLinkEdit1.Properties.Appearance.Options.UseBackColor = true;
			myColoredHyperLinkEdit1.Properties.Appearance.Options.UseFont = true;
			myColoredHyperLinkEdit1.Properties.AutoHeight = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.AutoHeight");
			myColoredHyperLinkEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			myColoredHyperLinkEdit1.Properties.Caption = resources.GetString("myColoredHyperLinkEdit1.Properties.Caption");
			myColoredHyperLinkEdit1.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.AutoComplete");
			myColoredHyperLinkEdit1.Properties.Mask.BeepOnError = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.BeepOnError");
			myColoredHyperLinkEdit1.Properties.Mask.EditMask = resources.GetString("myColoredHyperLinkEdit1.Properties.Mask.EditMask");
			myColoredHyperLinkEdit1.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.IgnoreMaskBlank");
			myColoredHyperLinkEdit1.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.MaskType");
			myColoredHyperLinkEdit1.Properties.Mask.PlaceHolder = (char)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.PlaceHolder");
			myColoredHyperLinkEdit1.Properties.Mask.SaveLiteral = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.SaveLiteral");
			myColoredHyperLinkEdit1.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.ShowPlaceHolders");
			myColoredHyperLinkEdit1.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.Mask.UseMaskAsDisplayFormat");
			myColoredHyperLinkEdit1.Properties.NullValuePrompt = resources.GetString("myColoredHyperLinkEdit1.Properties.NullValuePrompt");
			myColoredHyperLinkEdit1.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("myColoredHyperLinkEdit1.Properties.NullValuePromptShowForEmptyValue");
			myColoredHyperLinkEdit1.Properties.ReadOnly = true;
			myColoredHyperLinkEdit1.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(myColoredHyperLinkEdit1_OpenLink);
			// 
			// barManager
			// 
			barManager.DockControls.Add(barDockControlTop);
			barManager.DockControls.Add(barDockControlBottom);
			barManager.DockControls.Add(barDockControlLeft);
			barManager.DockControls.Add(barDockControlRight);
			barManager.Form = this;
			barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			buttonMenuImport,
			buttonMenuLink});
			barManager.MaxItemId = 2;
			// 
			// barDockControlTop
			// 
			resources.ApplyResources(barDockControlTop, "barDockControlTop");
			barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
			barDockControlTop.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
			barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
			barDockControlTop.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlTop.Appearance.Image");
			barDockControlTop.CausesValidation = false;
			barDockControlTop.Manager = barManager;
			// 
			// barDockControlBottom
			// 
			resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
			barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
			barDockControlBottom.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
			barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
			barDockControlBottom.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlBottom.Appearance.Image");
			barDockControlBottom.CausesValidation = false;
			barDockControlBottom.Manager = barManager;
			// 
			// barDockControlLeft
			// 
			resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
			barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
			barDockControlLeft.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
			barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
			barDockControlLeft.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlLeft.Appearance.Image");
			barDockControlLeft.CausesValidation = false;
			barDockControlLeft.Manager = barManager;
			// 
			// barDockControlRight
			// 
			resources.ApplyResources(barDockControlRight, "barDockControlRight");
			barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
			barDockControlRight.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
			barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
			barDockControlRight.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlRight.Appearance.Image");
			barDockControlRight.CausesValidation = false;
			barDockControlRight.Manager = barManager;
			// 
			// buttonMenuImport
			// 
			resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
			buttonMenuImport.Id = 0;
			buttonMenuImport.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
			buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
			buttonMenuImport.Name = "buttonMenuImport";
			// 
			// buttonMenuLink
			// 
			resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
			buttonMenuLink.Id = 1;
			buttonMenuLink.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
			buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
			buttonMenuLink.Name = "buttonMenuLink";
			// 
			// formBottomPanel1
			// 
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Controls.Add(CmdCancel);
			formBottomPanel1.Controls.Add(CmdOK);
			formBottomPanel1.Controls.Add(myColoredHyperLinkEdit1);
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// ConfigureWebServiceProxyServerForm
			// 
			AcceptButton = CmdOK;
			resources.ApplyResources(this, "$this");
			Appearance.FontSizeDelta = (int)resources.GetObject("ConfigureWebServiceProxyServerForm.Appearance.FontSizeDelta");
			Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ConfigureWebServiceProxyServerForm.Appearance.FontStyleDelta");
			Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ConfigureWebServiceProxyServerForm.Appearance.GradientMode");
			Appearance.Image = (System.Drawing.Image)resources.GetObject("ConfigureWebServiceProxyServerForm.Appearance.Image");
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = CmdCancel;
			Controls.Add(panelControl1);
			Controls.Add(formBottomPanel1);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ConfigureWebServiceProxyServerForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(ConfigureWebServiceProxyServerForm_FormClosing);
			Load += new System.EventHandler(ConfigureWebServiceProxyServerForm_Load);
			((System.ComponentModel.ISupportInitialize)ProxyPasswordTextBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)ProxyUserNameTextBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)ProxyDomainNameTextBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
			panelControl1.ResumeLayout(false);
			panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)myColoredHyperLinkEdit1.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)barManager).EndInit();
			formBottomPanel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

		}

		private void initializeProxyLayout() {
			SuspendLayout();
			try {
				// The scroll panel added next fills this panel. The table inside it is docked to
				// the top and sizes itself to its rows.
				panelControl1.Dock = DockStyle.Fill;
				// The scroll panel lets the fields scroll when the window is smaller than the
				// content.
				System.Windows.Forms.Panel scrollPanel = new System.Windows.Forms.Panel {
					Name = "proxyScrollPanel",
					Dock = DockStyle.Fill,
					AutoScroll = true
				};
				panelControl1.Controls.Add(scrollPanel);
				scrollPanel.BringToFront();
				DevExpress.Utils.Layout.TablePanel table = new DevExpress.Utils.Layout.TablePanel {
					Name = "proxyTablePanel",
					Dock = DockStyle.Top,
					AutoSize = true,
					AutoSizeMode = AutoSizeMode.GrowAndShrink,
					Padding = new Padding(12),
					Margin = System.Windows.Forms.Padding.Empty,
					Size = System.Drawing.Size.Empty
				};
				scrollPanel.Controls.Add(table);
				table.BringToFront();
				// A fixed 84-pixel label column, with the editor column taking the rest of the
				// width.
				table.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 84f));
				table.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
				// Labels pair with editors by index; label3 belongs to the user name box, label2
				// to the password, label1 to the domain.
				ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl[] labels = new[] {
					label3,
					label2,
					label1
				};
				ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit[] editors = new[] {
					ProxyUserNameTextBox,
					ProxyPasswordTextBox,
					ProxyDomainNameTextBox
				};
				// Adds one auto-sized row per editor, three in all, with the label in column 0 and
				// the editor in column 1.
				for (int i = 0; i < editors.Length; i++) {
					table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
					DialogTableLayout.AddCell(table, labels[i], i, 0, new Padding(0, 4, 6, 6));
					DialogTableLayout.AddCell(table, editors[i], i, 1, new Padding(0, 0, 0, 6));
					// Tab order runs label, editor per row, giving 0 to 5.
					labels[i].TabIndex = i * 2;
					editors[i].TabIndex = i * 2 + 1;
					// Lets each editor's height follow its font, so rows grow and shrink with font
					// or DPI changes.
					editors[i].UseContentBasedHeight = true;
					editors[i].Properties.AutoHeight = true;
				}
				DialogTableLayout.BindLabelColumn(table, labels, 72, 0.40);
				PresetLayout.Footer(formBottomPanel1, new DevExpress.XtraEditors.SimpleButton[] { CmdCancel, CmdOK });
				// Single throws unless the footer holds exactly one TablePanel.
				DevExpress.Utils.Layout.TablePanel footerTable = formBottomPanel1.Controls.OfType<DevExpress.Utils.Layout.TablePanel>().Single();
				// Columns: link, a relative filler that pushes the buttons right, OK, Cancel.
				footerTable.Columns.Clear();
				footerTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
				footerTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
				footerTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
				footerTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
				// Column 1 stays empty, so it takes the remaining width.
				footerTable.SetColumn(CmdOK, 2);
				footerTable.SetColumn(CmdCancel, 3);
				DialogTableLayout.AddCell(footerTable, myColoredHyperLinkEdit1, 0, 0, new Padding(0, 0, 12, 0));
				myColoredHyperLinkEdit1.Dock = DockStyle.None;
				myColoredHyperLinkEdit1.Anchor = AnchorStyles.Left;
				// Sits after the editors' tab indices, which run 0 to 5.
				myColoredHyperLinkEdit1.TabIndex = 8;
				// Set again after InitializeComponent, because the footer controls were
				// rearranged.
				AcceptButton = CmdOK;
				CancelButton = CmdCancel;
				FontChanged += (_, __) => applyProxyFont();
				HandleCreated += (_, __) => applyProxyFont();
				DpiChanged += (_, __) => applyProxyFont();
				Shown += (_, __) => queueProxyMetrics();
				// At construction no handle exists yet, so this call only sets fonts, and
				// queueProxyMetrics returns early. The later HandleCreated event queues the first
				// real pass.
				applyProxyFont();
			} finally {
				// The true argument makes the suspended layout run at once with the new docking
				// and table.
				ResumeLayout(true);
			}
		}

		/// <summary>
		/// Copies the form's font to all nine dialog controls, so they follow form-level font and
		/// DPI changes, then queues a metrics pass.
		/// </summary>
		private void applyProxyFont() {
			foreach (Control c in new Control[] {
				label1,
				label2,
				label3,
				ProxyDomainNameTextBox,
				ProxyUserNameTextBox,
				ProxyPasswordTextBox,
				myColoredHyperLinkEdit1,
				CmdOK,
				CmdCancel
			}) {
				c.Font = this.Font;
			}
			queueProxyMetrics();
		}

		private void queueProxyMetrics() {
			// FontChanged, HandleCreated, DpiChanged and Shown can fire in a burst; the flag
			// coalesces them into one deferred pass. BeginInvoke needs a handle, so nothing is
			// queued before one exists.
			if (_proxyMetricsQueued || !IsHandleCreated || IsDisposed || Disposing) {
				return;
			}
			_proxyMetricsQueued = true;
			// Runs after the current message finishes, so the sizes it measures already reflect
			// the new font and DPI.
			BeginInvoke(() => {
				try {
					// The form may have closed between queueing and running.
					if (IsDisposed || Disposing) {
						return;
					}
					foreach (ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit editor in new[] {
						ProxyDomainNameTextBox,
						ProxyUserNameTextBox,
						ProxyPasswordTextBox
					}) {
						// Sets the font on the editors' appearance too, with UseFont on, so it
						// takes effect there as well as on Control.Font.
						editor.Properties.Appearance.Font = this.Font;
						editor.Properties.Appearance.Options.UseFont = true;
					}
					panelControl1.Padding = System.Windows.Forms.Padding.Empty;
					// Single throws unless exactly one scroll panel holding exactly one table
					// exists, as built in initializeProxyLayout.
					var table = panelControl1.Controls.OfType<System.Windows.Forms.Panel>().Single().Controls.OfType<DevExpress.Utils.Layout.TablePanel>().Single();
					// Logical values become device pixels here; for example 12 becomes 18 at 150 %
					// scaling.
					table.Padding = new System.Windows.Forms.Padding(LogicalToDeviceUnits(12));
					foreach (Control row in table.Controls) {
						// Re-applies the same 4/6/6 label and 6 editor bottom spacing set in
						// initializeProxyLayout, now scaled to the current DPI.
						row.Margin = row is DevExpress.XtraEditors.LabelControl
							? new System.Windows.Forms.Padding(0, LogicalToDeviceUnits(4), LogicalToDeviceUnits(6), LogicalToDeviceUnits(6))
							: new System.Windows.Forms.Padding(0, 0, 0, LogicalToDeviceUnits(6));
					}
					// Turning AutoSize off, collapsing to 1 pixel and turning it back on makes the
					// table shrink and re-measure; with AutoSize alone it would only grow after a
					// font or DPI drop.
					table.AutoSize = false;
					table.Height = 1;
					table.AutoSize = true;
					table.PerformLayout();
					// Measured content height is the lowest editor's bottom plus its bottom margin
					// plus the table's bottom padding, e.g. 100 + 6 + 12 = 118.
					int contentHeight = new[] { ProxyUserNameTextBox, ProxyPasswordTextBox, ProxyDomainNameTextBox }.Max(c => c.Bottom + c.Margin.Bottom) + table.Padding.Bottom;
					// The measured height is then frozen so the scroll panel, not the table,
					// absorbs later resizes.
					table.AutoSize = false;
					table.Height = contentHeight;
					var footer = formBottomPanel1.Controls.OfType<DevExpress.Utils.Layout.TablePanel>().Single();
					myColoredHyperLinkEdit1.Margin = new System.Windows.Forms.Padding(0, 0, LogicalToDeviceUnits(12), 0);
					var buttonPadding = new System.Windows.Forms.Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
					foreach (var button in new[] { CmdOK, CmdCancel }) {
						// The old minimum is cleared before measuring, because GetPreferredSize
						// honours MinimumSize and would otherwise return the previous pass's size.
						button.MinimumSize = System.Drawing.Size.Empty;
						button.Padding = buttonPadding;
						button.Margin = new System.Windows.Forms.Padding(0, 0, LogicalToDeviceUnits(6), 0);
					}
					// Both buttons get the larger preferred width, never below 75 logical units
					// (150 at 200 %).
					int buttonMinWidth = System.Math.Max(LogicalToDeviceUnits(75), System.Math.Max(CmdOK.GetPreferredSize(System.Drawing.Size.Empty).Width, CmdCancel.GetPreferredSize(System.Drawing.Size.Empty).Width));
					// The height floor is 28 logical units, for example 56 at 200 %.
					int buttonMinHeight = System.Math.Max(LogicalToDeviceUnits(28), System.Math.Max(CmdOK.GetPreferredSize(System.Drawing.Size.Empty).Height, CmdCancel.GetPreferredSize(System.Drawing.Size.Empty).Height));
					foreach (var button in new[] { CmdOK, CmdCancel }) {
						button.MinimumSize = new System.Drawing.Size(buttonMinWidth, buttonMinHeight);
					}
					formBottomPanel1.NormalizeFooterLayout();
					// Lays out the footer first, so formBottomPanel1.Height is current when it is
					// read below.
					footer.PerformLayout();
					// At 200 % scaling the floor is 342 pixels, or content plus footer if that is
					// taller.
					int minClientHeight = System.Math.Max(LogicalToDeviceUnits(171), contentHeight + formBottomPanel1.Height);
					// Width must fit the link, two buttons of equal minimum width and 60 logical
					// units of gap; at 200 % the floor is 738.
					int minClientWidth = System.Math.Max(LogicalToDeviceUnits(369), myColoredHyperLinkEdit1.GetPreferredSize(System.Drawing.Size.Empty).Width + buttonMinWidth * 2 + LogicalToDeviceUnits(60));
					// The maximum size is lifted first so the new minimum and client size are not
					// clamped by a height fixed in an earlier pass.
					MaximumSize = new System.Drawing.Size(int.MaxValue, int.MaxValue);
					// SizeFromClientSize adds the border and caption, so the minimum applies to
					// the whole window.
					MinimumSize = SizeFromClientSize(new System.Drawing.Size(minClientWidth, minClientHeight));
					// Width keeps the user's current width if it is already wider, while height is
					// forced to the computed minimum.
					ClientSize = new System.Drawing.Size(System.Math.Max(ClientSize.Width, minClientWidth), minClientHeight);
					// Locks the height to the size just computed, so the user can resize only the
					// width.
					MaximumSize = new System.Drawing.Size(int.MaxValue, Height);
				} finally {
					// Cleared in finally so an exception does not block every later pass.
					_proxyMetricsQueued = false;
				}
			});
		}
		#endregion
	}
}
