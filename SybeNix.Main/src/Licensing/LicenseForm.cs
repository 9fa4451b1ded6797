/*
 * A license-key dialog: each edit of the key box re-runs UpdateUI, which checks the stripped key,
 * enables OK and fills the information label with license details or the trial status. OK saves
 * that same stripped key, with the wait flag set through Initialize. Licensing calls go through
 * protected virtual methods that forward to LicensingManager.Current and TrialManager, so a
 * subclass can replace them. The layout code sizes the information row to its measured text within
 * fixed bounds, then sets the table's height from its visible children.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Specialized;
using System.ComponentModel;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Licensing;

public class LicenseForm : ExtendedFormBase
{
  /// <summary>
  /// Set only by Initialize and read only by buttonOK_Click, which passes it to SaveLicenseKey;
  /// false until Initialize is called.
  /// </summary>
  private bool _waitUntilFinished;
  private IContainer components = null;
  private MySimpleButton buttonOK;
  private MySimpleButton buttonCancel;
  private MyLabelControl versionLabel;
  private MyLabelControl label6;
  private MyMemoEdit licenseNoTextBox;
  private MySimpleButton buttonRequestLicense;
  private TablePanel panel3;
  private BarManager barManager;
  private BarDockControl barDockControlTop;
  private BarDockControl barDockControlBottom;
  private BarDockControl barDockControlLeft;
  private BarDockControl barDockControlRight;
  private BarButtonItem buttonMenuImport;
  private BarButtonItem buttonMenuLink;
  private FormBottomPanel formBottomPanel1;
  private TablePanel footerTablePanel;
  private XtraScrollableControl licenseInformationScrollPanel;
  /// <summary>
  /// True only while FitInformationRow is inside its try block; the finally clears it even when
  /// sizing throws.
  /// </summary>
  private bool _fittingInformationRow;

  /// <summary>
  /// Each of these five virtual methods is a single forwarding call, and they are the only way this
  /// form reaches the licensing state.
  /// </summary>
  protected virtual bool IsLicenseKeyValid(string licenseKey)
  {
    return LicensingManager.Current.IsValidLicense(licenseKey);
  }

  /// <summary>
  /// UpdateUI treats any value of zero or less as an ended trial.
  /// </summary>
  protected virtual int GetRemainingTrialDays() => TrialManager.GetTrialDaysLeft();

  protected virtual string GetLicenseInformation(string licenseKey)
  {
    return LicensingManager.Current.GetLicenseInfo(licenseKey);
  }

  protected virtual string ReadLicenseKey() => LicensingManager.Current.GetLicenseKey();

  protected virtual void SaveLicenseKey(string licenseKey, bool waitUntilFinished)
  {
    LicensingManager.Current.SetLicenseKey(licenseKey, waitUntilFinished);
  }

  /// <summary>
  /// ApplyOriginalLayout must follow InitializeComponent because it uses the controls created
  /// there. In design mode the label keeps its resource text.
  /// </summary>
  public LicenseForm()
  {
    this.InitializeComponent();
    this.ApplyOriginalLayout();
    if (DesignModeHelper.IsDesignMode)
      return;
    this.versionLabel.Text = string.Empty;
  }

  /// <summary>
  /// Removes tabs, line breaks and spaces anywhere in the key, so a key pasted across several lines
  /// still checks. A field holding only whitespace counts as empty.
  /// </summary>
  private string getLicenseNo()
  {
    return ((Control) this.licenseNoTextBox).Text.Trim().Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Replace(" ", string.Empty);
  }

  /// <summary>
  /// Re-runs on every key-box change as well as from the load handler.
  /// </summary>
  public override void UpdateUI()
  {
    base.UpdateUI();
    string licenseKey = this.getLicenseNo();
    // An empty field still enables OK, so the dialog can close in trial mode. OK then saves an
    // empty key.
    this.buttonOK.Enabled = string.IsNullOrEmpty(licenseKey) || this.IsLicenseKeyValid(licenseKey);
    if (string.IsNullOrEmpty(licenseKey))
    {
      int trialDaysLeft = this.GetRemainingTrialDays();
      string oneDay;
      // Zero or negative remaining days both show the trial-over text, built from the trial's
      // total length.
      if (trialDaysLeft > 0)
      {
        // For example, 3 days left formats MultipleDay with 3 and places that in TrialLeft;
        // exactly 1 day uses OneDay instead.
        oneDay = trialDaysLeft == 1 ? Resources.OneDay : string.Format(Resources.MultipleDay, trialDaysLeft);
        this.versionLabel.Text = string.Format(Resources.TrialLeft, oneDay);
      }
      else
      {
        string str = TrialManager.TrialTotalDays == 1 ? Resources.OneDay : string.Format(Resources.MultipleDays, TrialManager.TrialTotalDays);
        this.versionLabel.Text = string.Format(Resources.TrialOver, str);
      }
    }
    else
      this.versionLabel.Text = this.GetLicenseInformation(licenseKey);
  }

  /// <summary>
  /// The row is fitted before the key is loaded and fitted again when the new label text raises
  /// TextChanged.
  /// </summary>
  private void licenseForm_Load(object sender, EventArgs e)
  {
    this.CenterToParent();
    this.FitInformationRow();
    // Setting the text raises TextChanged, which already calls UpdateUI. The call below also
    // covers the case where no TextChanged was raised.
    this.licenseNoTextBox.Text = this.ReadLicenseKey();
    this.UpdateUI();
  }

  /// <summary>
  /// Runs on every close, whether by OK, Cancel or the close box, so window state is saved in each
  /// case.
  /// </summary>
  private void licenseForm_FormClosing(object sender, FormClosingEventArgs e)
  {
    Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState((Control) this);
  }

  /// <summary>
  /// buttonOK has DialogResult.OK, so the dialog closes after this handler; the save runs first.
  /// </summary>
  private void buttonOK_Click(object sender, EventArgs e)
  {
    // Saves the stripped key, the same string that was checked.
    this.SaveLicenseKey(this.getLicenseNo(), this._waitUntilFinished);
  }

  private void licenseNoTextBox_TextChanged(object sender, EventArgs e) => this.UpdateUI();

  /// <summary>
  /// Only passes a command name to the host; the dialog stays open and its key is unchanged.
  /// </summary>
  private void buttonRequestLicense_Click(object sender, EventArgs e)
  {
    MainHost.Current.ExecuteOnlineCommand("BuyLicenseInOnlineShop");
  }

  /// <summary>
  /// Call before the dialog is shown. Until then saving does not wait.
  /// </summary>
  public void Initialize(bool waitUntilFinished) => this._waitUntilFinished = waitUntilFinished;

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// Later statements override earlier resource values, for example versionLabel.AutoEllipsis is
  /// set true and then false. Controls added to one parent and later to another move to the second
  /// one. versionLabel ends up inside the scroll panel, and the three buttons inside
  /// footerTablePanel. panel3 rows: 0 label, 1 key box, 2 scroll panel. Footer columns: request
  /// button in column 0, a stretching column 1, OK in column 2, Cancel in column 3.
  /// </summary>
  private void InitializeComponent()
  {
    this.components = new Container();
    ComponentResourceManager resources = new ComponentResourceManager(typeof (LicenseForm));
    this.buttonOK = new MySimpleButton();
    this.buttonCancel = new MySimpleButton();
    this.versionLabel = new MyLabelControl();
    this.label6 = new MyLabelControl();
    this.licenseNoTextBox = new MyMemoEdit();
    this.buttonRequestLicense = new MySimpleButton();
    this.panel3 = new TablePanel();
    this.barManager = new BarManager(this.components);
    this.barDockControlTop = new BarDockControl();
    this.barDockControlBottom = new BarDockControl();
    this.barDockControlLeft = new BarDockControl();
    this.barDockControlRight = new BarDockControl();
    this.buttonMenuImport = new BarButtonItem();
    this.buttonMenuLink = new BarButtonItem();
    this.formBottomPanel1 = new FormBottomPanel();
    ((ISupportInitialize) this.licenseNoTextBox.Properties).BeginInit();
    ((ISupportInitialize) this.panel3).BeginInit();
    this.panel3.SuspendLayout();
    ((ISupportInitialize) this.barManager).BeginInit();
    ((Control) this.formBottomPanel1).SuspendLayout();
    this.footerTablePanel = new TablePanel();
    this.licenseInformationScrollPanel = new XtraScrollableControl();
    ((ISupportInitialize) this.footerTablePanel).BeginInit();
    this.SuspendLayout();
    resources.ApplyResources((object) this.buttonOK, "buttonOK");
    this.buttonOK.Appearance.Font = (System.Drawing.Font) resources.GetObject("buttonOK.Appearance.Font");
    this.buttonOK.Appearance.FontSizeDelta = (int) resources.GetObject("buttonOK.Appearance.FontSizeDelta");
    this.buttonOK.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("buttonOK.Appearance.FontStyleDelta");
    this.buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("buttonOK.Appearance.GradientMode");
    this.buttonOK.Appearance.Image = (System.Drawing.Image) resources.GetObject("buttonOK.Appearance.Image");
    this.buttonOK.Appearance.Options.UseFont = true;
    this.buttonOK.DialogResult = DialogResult.OK;
    this.buttonOK.ImageOptions.ImageIndex = (int) resources.GetObject("buttonOK.ImageOptions.ImageIndex");
    this.buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage) resources.GetObject("buttonOK.ImageOptions.SvgImage");
    this.buttonOK.Name = "buttonOK";
    this.buttonOK.WantDrawFocusRectangle = true;
    this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
    resources.ApplyResources((object) this.buttonCancel, "buttonCancel");
    this.buttonCancel.Appearance.Font = (System.Drawing.Font) resources.GetObject("buttonCancel.Appearance.Font");
    this.buttonCancel.Appearance.FontSizeDelta = (int) resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
    this.buttonCancel.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
    this.buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("buttonCancel.Appearance.GradientMode");
    this.buttonCancel.Appearance.Image = (System.Drawing.Image) resources.GetObject("buttonCancel.Appearance.Image");
    this.buttonCancel.Appearance.Options.UseFont = true;
    this.buttonCancel.DialogResult = DialogResult.Cancel;
    this.buttonCancel.ImageOptions.ImageIndex = (int) resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
    this.buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage) resources.GetObject("buttonCancel.ImageOptions.SvgImage");
    this.buttonCancel.Name = "buttonCancel";
    this.buttonCancel.WantDrawFocusRectangle = true;
    resources.ApplyResources((object) this.versionLabel, "versionLabel");
    this.versionLabel.Appearance.Font = (System.Drawing.Font) resources.GetObject("versionLabel.Appearance.Font");
    this.versionLabel.Appearance.FontSizeDelta = (int) resources.GetObject("versionLabel.Appearance.FontSizeDelta");
    this.versionLabel.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("versionLabel.Appearance.FontStyleDelta");
    this.versionLabel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("versionLabel.Appearance.GradientMode");
    this.versionLabel.Appearance.Image = (System.Drawing.Image) resources.GetObject("versionLabel.Appearance.Image");
    this.versionLabel.Appearance.Options.UseFont = true;
    this.versionLabel.Appearance.Options.UseTextOptions = true;
    this.versionLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
    this.versionLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    this.versionLabel.AutoEllipsis = true;
    this.versionLabel.Name = "versionLabel";
    resources.ApplyResources((object) this.label6, "label6");
    this.label6.Appearance.Font = (System.Drawing.Font) resources.GetObject("label6.Appearance.Font");
    this.label6.Appearance.FontSizeDelta = (int) resources.GetObject("label6.Appearance.FontSizeDelta");
    this.label6.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("label6.Appearance.FontStyleDelta");
    this.label6.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("label6.Appearance.GradientMode");
    this.label6.Appearance.Image = (System.Drawing.Image) resources.GetObject("label6.Appearance.Image");
    this.label6.Appearance.Options.UseFont = true;
    this.label6.Name = "label6";
    resources.ApplyResources((object) this.licenseNoTextBox, "licenseNoTextBox");
    this.licenseNoTextBox.Name = "licenseNoTextBox";
    this.licenseNoTextBox.Properties.AccessibleDescription = resources.GetString("licenseNoTextBox.Properties.AccessibleDescription");
    this.licenseNoTextBox.Properties.AccessibleName = resources.GetString("licenseNoTextBox.Properties.AccessibleName");
    this.licenseNoTextBox.Properties.Appearance.Font = (System.Drawing.Font) resources.GetObject("licenseNoTextBox.Properties.Appearance.Font");
    this.licenseNoTextBox.Properties.Appearance.FontSizeDelta = (int) resources.GetObject("licenseNoTextBox.Properties.Appearance.FontSizeDelta");
    this.licenseNoTextBox.Properties.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("licenseNoTextBox.Properties.Appearance.FontStyleDelta");
    this.licenseNoTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("licenseNoTextBox.Properties.Appearance.GradientMode");
    this.licenseNoTextBox.Properties.Appearance.Image = (System.Drawing.Image) resources.GetObject("licenseNoTextBox.Properties.Appearance.Image");
    this.licenseNoTextBox.Properties.Appearance.Options.UseFont = true;
    this.licenseNoTextBox.Properties.Appearance.Options.UseTextOptions = true;
    this.licenseNoTextBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    this.licenseNoTextBox.Properties.NullValuePrompt = resources.GetString("licenseNoTextBox.Properties.NullValuePrompt");
    this.licenseNoTextBox.Properties.NullValuePromptShowForEmptyValue = (bool) resources.GetObject("licenseNoTextBox.Properties.NullValuePromptShowForEmptyValue");
    this.licenseNoTextBox.TextChanged += new EventHandler(this.licenseNoTextBox_TextChanged);
    resources.ApplyResources((object) this.buttonRequestLicense, "buttonRequestLicense");
    this.buttonRequestLicense.Appearance.Font = (System.Drawing.Font) resources.GetObject("buttonRequestLicense.Appearance.Font");
    this.buttonRequestLicense.Appearance.FontSizeDelta = (int) resources.GetObject("buttonRequestLicense.Appearance.FontSizeDelta");
    this.buttonRequestLicense.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("buttonRequestLicense.Appearance.FontStyleDelta");
    this.buttonRequestLicense.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("buttonRequestLicense.Appearance.GradientMode");
    this.buttonRequestLicense.Appearance.Image = (System.Drawing.Image) resources.GetObject("buttonRequestLicense.Appearance.Image");
    this.buttonRequestLicense.Appearance.Options.UseFont = true;
    this.buttonRequestLicense.ImageOptions.ImageIndex = (int) resources.GetObject("buttonRequestLicense.ImageOptions.ImageIndex");
    this.buttonRequestLicense.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage) resources.GetObject("buttonRequestLicense.ImageOptions.SvgImage");
    this.buttonRequestLicense.Name = "buttonRequestLicense";
    this.buttonRequestLicense.WantDrawFocusRectangle = true;
    this.buttonRequestLicense.Click += new EventHandler(this.buttonRequestLicense_Click);
    resources.ApplyResources((object) this.panel3, "panel3");
    this.panel3.Controls.Add((Control) this.versionLabel);
    this.panel3.Controls.Add((Control) this.label6);
    this.panel3.Controls.Add((Control) this.licenseNoTextBox);
    this.panel3.Name = "panel3";
    this.barManager.DockControls.Add(this.barDockControlTop);
    this.barManager.DockControls.Add(this.barDockControlBottom);
    this.barManager.DockControls.Add(this.barDockControlLeft);
    this.barManager.DockControls.Add(this.barDockControlRight);
    this.barManager.Form = (Control) this;
    this.barManager.Items.AddRange(new BarItem[2]
    {
      this.buttonMenuImport,
      this.buttonMenuLink
    });
    this.barManager.MaxItemId = 2;
    resources.ApplyResources((object) this.barDockControlTop, "barDockControlTop");
    this.barDockControlTop.Appearance.FontSizeDelta = (int) resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
    this.barDockControlTop.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
    this.barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("barDockControlTop.Appearance.GradientMode");
    this.barDockControlTop.Appearance.Image = (System.Drawing.Image) resources.GetObject("barDockControlTop.Appearance.Image");
    this.barDockControlTop.CausesValidation = false;
    this.barDockControlTop.Manager = this.barManager;
    resources.ApplyResources((object) this.barDockControlBottom, "barDockControlBottom");
    this.barDockControlBottom.Appearance.FontSizeDelta = (int) resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
    this.barDockControlBottom.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
    this.barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("barDockControlBottom.Appearance.GradientMode");
    this.barDockControlBottom.Appearance.Image = (System.Drawing.Image) resources.GetObject("barDockControlBottom.Appearance.Image");
    this.barDockControlBottom.CausesValidation = false;
    this.barDockControlBottom.Manager = this.barManager;
    resources.ApplyResources((object) this.barDockControlLeft, "barDockControlLeft");
    this.barDockControlLeft.Appearance.FontSizeDelta = (int) resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
    this.barDockControlLeft.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
    this.barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("barDockControlLeft.Appearance.GradientMode");
    this.barDockControlLeft.Appearance.Image = (System.Drawing.Image) resources.GetObject("barDockControlLeft.Appearance.Image");
    this.barDockControlLeft.CausesValidation = false;
    this.barDockControlLeft.Manager = this.barManager;
    resources.ApplyResources((object) this.barDockControlRight, "barDockControlRight");
    this.barDockControlRight.Appearance.FontSizeDelta = (int) resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
    this.barDockControlRight.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
    this.barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("barDockControlRight.Appearance.GradientMode");
    this.barDockControlRight.Appearance.Image = (System.Drawing.Image) resources.GetObject("barDockControlRight.Appearance.Image");
    this.barDockControlRight.CausesValidation = false;
    this.barDockControlRight.Manager = this.barManager;
    resources.ApplyResources((object) this.buttonMenuImport, "buttonMenuImport");
    this.buttonMenuImport.Id = 0;
    this.buttonMenuImport.ImageOptions.ImageIndex = (int) resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
    this.buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage) resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
    this.buttonMenuImport.Name = "buttonMenuImport";
    resources.ApplyResources((object) this.buttonMenuLink, "buttonMenuLink");
    this.buttonMenuLink.Id = 1;
    this.buttonMenuLink.ImageOptions.ImageIndex = (int) resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
    this.buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage) resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
    this.buttonMenuLink.Name = "buttonMenuLink";
    resources.ApplyResources((object) this.formBottomPanel1, "formBottomPanel1");
    this.formBottomPanel1.Controls.Add((Control) this.buttonRequestLicense);
    this.formBottomPanel1.Controls.Add((Control) this.buttonCancel);
    this.formBottomPanel1.Controls.Add((Control) this.buttonOK);
    this.formBottomPanel1.Name = "formBottomPanel1";
    this.AcceptButton = (IButtonControl) this.buttonOK;
    resources.ApplyResources((object) this, "$this");
    this.Appearance.FontSizeDelta = (int) resources.GetObject("LicenseForm.Appearance.FontSizeDelta");
    this.Appearance.FontStyleDelta = (FontStyle) resources.GetObject("LicenseForm.Appearance.FontStyleDelta");
    this.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode) resources.GetObject("LicenseForm.Appearance.GradientMode");
    this.Appearance.Image = (System.Drawing.Image) resources.GetObject("LicenseForm.Appearance.Image");
    this.Appearance.Options.UseFont = true;
    this.AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.CancelButton = (IButtonControl) this.buttonCancel;
    this.Controls.Add((Control) this.panel3);
    this.Controls.Add((Control) this.formBottomPanel1);
    this.Controls.Add((Control) this.barDockControlLeft);
    this.Controls.Add((Control) this.barDockControlRight);
    this.Controls.Add((Control) this.barDockControlBottom);
    this.Controls.Add((Control) this.barDockControlTop);
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = nameof (LicenseForm);
    this.ShowIcon = false;
    this.ShowInTaskbar = false;
    this.FormClosing += new FormClosingEventHandler(this.licenseForm_FormClosing);
    this.Load += new EventHandler(this.licenseForm_Load);
    this.panel3.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
    this.panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
    this.panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 72f));
    this.panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 104f));
    this.panel3.Dock = DockStyle.Top;
    this.panel3.AutoSize = true;
    this.panel3.Padding = new Padding(16);
    this.panel3.TabIndex = 0;
    this.panel3.SetRow((Control) this.label6, 0);
    this.panel3.SetColumn((Control) this.label6, 0);
    this.label6.Dock = DockStyle.Top;
    this.label6.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
    this.label6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    this.label6.Margin = new Padding(0, 0, 0, 8);
    this.panel3.SetRow((Control) this.licenseNoTextBox, 1);
    this.panel3.SetColumn((Control) this.licenseNoTextBox, 0);
    this.licenseNoTextBox.Dock = DockStyle.Fill;
    this.licenseNoTextBox.Margin = new Padding(0, 0, 0, 12);
    this.licenseNoTextBox.TabIndex = 1;
    this.licenseInformationScrollPanel.Name = "licenseInformationScrollPanel";
    this.licenseInformationScrollPanel.AutoScroll = true;
    this.licenseInformationScrollPanel.Dock = DockStyle.Fill;
    this.licenseInformationScrollPanel.Margin = new Padding(0);
    this.licenseInformationScrollPanel.TabStop = false;
    this.licenseInformationScrollPanel.Controls.Add((Control) this.versionLabel);
    this.panel3.Controls.Add((Control) this.licenseInformationScrollPanel);
    this.panel3.SetRow((Control) this.licenseInformationScrollPanel, 2);
    this.panel3.SetColumn((Control) this.licenseInformationScrollPanel, 0);
    this.versionLabel.Dock = DockStyle.Top;
    this.versionLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
    this.versionLabel.AutoEllipsis = false;
    this.versionLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    this.formBottomPanel1.Controls.Add((Control) this.footerTablePanel);
    this.formBottomPanel1.AutoSize = true;
    this.formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
    this.formBottomPanel1.Padding = new Padding(12);
    this.formBottomPanel1.TabIndex = 1;
    this.footerTablePanel.Name = "footerTablePanel";
    this.footerTablePanel.AutoSize = true;
    this.footerTablePanel.AutoTabOrder = false;
    this.footerTablePanel.Dock = DockStyle.Top;
    this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
    this.footerTablePanel.Appearance.Options.UseBackColor = true;
    this.footerTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
    this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
    this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
    this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
    this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
    this.footerTablePanel.Controls.Add((Control) this.buttonRequestLicense);
    this.footerTablePanel.SetRow((Control) this.buttonRequestLicense, 0);
    this.footerTablePanel.SetColumn((Control) this.buttonRequestLicense, 0);
    this.buttonRequestLicense.Dock = DockStyle.Fill;
    this.buttonRequestLicense.AutoSize = true;
    this.buttonRequestLicense.Margin = new Padding(3);
    this.buttonRequestLicense.MinimumSize = new System.Drawing.Size(75, 28);
    this.buttonRequestLicense.TabIndex = 2;
    this.footerTablePanel.Controls.Add((Control) this.buttonOK);
    this.footerTablePanel.SetRow((Control) this.buttonOK, 0);
    this.footerTablePanel.SetColumn((Control) this.buttonOK, 2);
    this.buttonOK.Dock = DockStyle.Fill;
    this.buttonOK.AutoSize = true;
    this.buttonOK.Margin = new Padding(3);
    this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
    this.buttonOK.TabIndex = 0;
    this.footerTablePanel.Controls.Add((Control) this.buttonCancel);
    this.footerTablePanel.SetRow((Control) this.buttonCancel, 0);
    this.footerTablePanel.SetColumn((Control) this.buttonCancel, 3);
    this.buttonCancel.Dock = DockStyle.Fill;
    this.buttonCancel.AutoSize = true;
    this.buttonCancel.Margin = new Padding(3);
    this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
    this.buttonCancel.TabIndex = 1;
    this.AutoSize = true;
    this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
    this.MinimumSize = new System.Drawing.Size(560, 0);
    this.AcceptButton = (IButtonControl) this.buttonOK;
    this.CancelButton = (IButtonControl) this.buttonCancel;
    this.ActiveControl = (Control) this.licenseNoTextBox;
    ((ISupportInitialize) this.licenseNoTextBox.Properties).EndInit();
    ((ISupportInitialize) this.panel3).EndInit();
    this.panel3.ResumeLayout(false);
    ((Control) this.panel3).PerformLayout();
    ((ISupportInitialize) this.barManager).EndInit();
    ((Control) this.formBottomPanel1).ResumeLayout(false);
    ((ISupportInitialize) this.footerTablePanel).EndInit();
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  /// <summary>
  /// Only the width is raised; the height from the base call is returned unchanged.
  /// </summary>
  public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
  {
    System.Drawing.Size size = base.GetPreferredSize(proposedSize);
    // Guards calls made before InitializeComponent has created the footer.
    if ((object) this.footerTablePanel == null)
      return size;
    // Keeps the form wide enough for the footer buttons. For example, a 400 px footer plus 24 px
    // of bottom-panel padding plus a 16 px frame gives at least 440 px.
    int minimumWidth = this.footerTablePanel.GetPreferredSize(System.Drawing.Size.Empty).Width + this.formBottomPanel1.Padding.Horizontal + (this.Width - this.ClientSize.Width);
    return new System.Drawing.Size(System.Math.Max(size.Width, minimumWidth), size.Height);
  }

  /// <summary>
  /// Replaces the padding and margins set in InitializeComponent with values from
  /// LicensingLayout.P. It then hooks every event that can change the information row's needed
  /// height.
  /// </summary>
  private void ApplyOriginalLayout()
  {
    this.panel3.Padding = LicensingLayout.P(this, 9, 9, 9, 9);
    this.label6.Margin = LicensingLayout.P(this, 3, 6, 3, 3);
    this.licenseNoTextBox.Margin = LicensingLayout.P(this, 3, 0, 3, 15);
    this.licenseInformationScrollPanel.Margin = LicensingLayout.P(this, 3, 0, 3, 0);
    // Refit the information row whenever its text, a font or the available width changes.
    this.versionLabel.TextChanged += (EventHandler) ((_, _) => this.FitInformationRow());
    this.versionLabel.FontChanged += (EventHandler) ((_, _) => this.FitInformationRow());
    this.versionLabel.Appearance.Changed += (EventHandler) ((_, _) => this.FitInformationRow());
    this.label6.FontChanged += (EventHandler) ((_, _) => this.FitInformationRow());
    this.licenseInformationScrollPanel.SizeChanged += (EventHandler) ((_, _) => this.FitInformationRow());
    this.FontChanged += (EventHandler) ((_, _) => this.FitInformationRow());
    this.FitInformationRow();
    LicensingLayout.KeepOriginalClient(this, typeof (LicenseForm));
  }

  /// <summary>
  /// The row height is the measured text height at the available width plus 4 logical units,
  /// clamped to the bounds. For example, text measuring 60 px at 100% gives 64, which is kept; 10
  /// px gives 14, which is raised to 28.
  /// </summary>
  private void FitInformationRow()
  {
    // Changing the sizes below raises SizeChanged on the scroll panel, which calls back in here.
    // The flag stops that recursion.
    if (this._fittingInformationRow || this.IsDisposed)
      return;
    this._fittingInformationRow = true;
    try
    {
      // InitializeComponent gives row 1 a fixed 72, so rows 0 and 1 are switched back to AutoSize
      // here, letting the label and the fixed-height key box decide their heights.
      foreach (int num in new int[2]{ 0, 1 })
      {
        TablePanelRow tablePanelRow = this.panel3.Rows[num];
        if (tablePanelRow.Style != TablePanelEntityStyle.AutoSize)
        {
          tablePanelRow.Style = TablePanelEntityStyle.AutoSize;
          tablePanelRow.Height = 1f;
        }
      }
      // The key box is fixed at 48 logical units, scaled to the current DPI.
      int num1 = this.LogicalToDeviceUnits(48);
      this.licenseNoTextBox.MinimumSize = new System.Drawing.Size(0, num1);
      this.licenseNoTextBox.MaximumSize = new System.Drawing.Size(0, num1);
      // Before the first layout the panel may still be narrow, so the width the form offers is
      // used if it is larger.
      int num2 = Math.Max(this.licenseInformationScrollPanel.ClientSize.Width, this.ClientSize.Width - this.panel3.Padding.Horizontal - this.licenseInformationScrollPanel.Margin.Horizontal);
      // An empty label still yields a positive height here, so the 28-unit minimum applies.
      int num3 = TextRenderer.MeasureText(this.versionLabel.Text, this.versionLabel.Appearance.GetFont(), new System.Drawing.Size(num2, 0), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Height + this.LogicalToDeviceUnits(4);
      // Limits the row to 28–104 logical units. At 150% scaling that is 42–156 px. Longer text
      // scrolls inside the panel.
      int num4 = Math.Min(this.LogicalToDeviceUnits(104), Math.Max(this.LogicalToDeviceUnits(28), num3));
      this.licenseInformationScrollPanel.MinimumSize = new System.Drawing.Size(0, num4);
      this.licenseInformationScrollPanel.MaximumSize = new System.Drawing.Size(0, num4);
      TablePanelRow tablePanelRow1 = this.panel3.Rows[2];
      // The row is written only when it differs, to avoid needless layout passes.
      if (tablePanelRow1.Style != TablePanelEntityStyle.Absolute || (int) tablePanelRow1.Height != num4)
      {
        tablePanelRow1.Style = TablePanelEntityStyle.Absolute;
        tablePanelRow1.Height = (float) num4;
      }
    }
    finally
    {
      this._fittingInformationRow = false;
    }
    // Runs after the flag is cleared, so layout changes made there can refit the row again.
    this.FitTableHeight();
  }

  /// <summary>
  /// For example, a lowest visible child with Bottom 170 and a bottom margin of 3, plus a bottom
  /// padding of 9, gives 182.
  /// </summary>
  private void FitTableHeight()
  {
    if (this.IsDisposed)
      return;
    // AutoSize is turned off so the height set below is kept.
    this.panel3.AutoSize = false;
    // Lays out first so each child's Bottom reflects the current row heights before they are read.
    this.panel3.PerformLayout();
    // Height is the lowest visible child edge, including its margin, plus the bottom padding. With
    // no visible child it is just the padding.
    int tableContentHeight = this.panel3.Controls.Cast<Control>().Where<Control>((Func<Control, bool>) (c => c.Visible)).Select<Control, int>((Func<Control, int>) (c => c.Bottom + c.Margin.Bottom)).DefaultIfEmpty<int>(0).Max() + this.panel3.Padding.Bottom;
    if (this.panel3.Height != tableContentHeight)
      this.panel3.Height = tableContentHeight;
  }
}
