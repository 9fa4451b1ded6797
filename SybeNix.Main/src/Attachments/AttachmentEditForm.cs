/*
 * Shows one attachment in a resizable dialog with a read-only file name and open button, plus an
 * editable display name and remarks that only OK copies back. InitializeComponent builds the
 * controls and table panels. InitializeAttachmentLayout then moves the remarks beside their label,
 * swaps the designer footer for a FormBottomPanel holding OK and Cancel, and hooks caption, font,
 * DPI, show and resize events. Each of those events reruns UpdateAttachmentMetrics, which resets
 * margins, fonts, button sizes, the label column share and the minimum window size in device
 * units. ClampAttachmentToWorkingArea then keeps the window on its screen. Initialize may come
 * before or after the handle exists, because Load fills the controls from the stored attachment.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SybeNix.Main.Attachments;

// "Main" means the program's namespace here, not its SybeNix.Main.Main part.
using Main = global::SybeNix.Main;

/// <summary>
/// Attachment editing dialog. The designer footer is replaced at construction by a FormBottomPanel,
/// and all spacing is recomputed in device units whenever fonts, DPI or captions change.
/// </summary>
public class AttachmentEditForm : Main.Helper.Base.ExtendedFormBase
{
  /// <summary>
  /// Set only by Initialize. Load and OK read it without a null check, so Initialize must run
  /// before the dialog is shown.
  /// </summary>
  private Runtime.Code.BusinessLogic.Attachments.Attachment _attachment;
  private System.ComponentModel.IContainer components;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
  private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxFileName;
  private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
  private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
  private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxUserReadableName;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOpen;
  private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
  private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit textBoxRemarks;
  private DevExpress.Utils.Layout.TablePanel mainTablePanel;
  private DevExpress.Utils.Layout.TablePanel contentTablePanel;
  private DevExpress.Utils.Layout.TablePanel fileTablePanel;
  private DevExpress.Utils.Layout.TablePanel footerTablePanel;
  private DevExpress.XtraBars.BarManager barManager;
  private DevExpress.XtraBars.BarDockControl barDockControlTop;
  private DevExpress.XtraBars.BarDockControl barDockControlBottom;
  private DevExpress.XtraBars.BarDockControl barDockControlLeft;
  private DevExpress.XtraBars.BarDockControl barDockControlRight;
  private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
  private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
  /// <summary>
  /// Created in InitializeAttachmentLayout. Its Height is part of the minimum form height in
  /// UpdateAttachmentMetrics.
  /// </summary>
  private ExtendedControlsLibrary.Specialized.FormBottomPanel _attachmentFooter;

  /// <summary>
  /// The order matters: InitializeAttachmentLayout rearranges controls that InitializeComponent
  /// creates.
  /// </summary>
  public AttachmentEditForm()
  {
    InitializeComponent();
    InitializeAttachmentLayout();
  }

  /// <summary>
  /// A null attachment throws before _attachment is replaced, so the previous attachment stays in
  /// place.
  /// </summary>
  public void Initialize(Runtime.Code.BusinessLogic.Base.DBObjectBase attachmentParent, Runtime.Code.BusinessLogic.Attachments.Attachment attachment)
  {
    ArgumentNullException.ThrowIfNull(attachment);
    _attachment = attachment;
    // Before the handle exists, Load fills the controls, so an early call only stores the
    // attachment.
    if (IsHandleCreated)
    {
      FillItemToControls();
      UpdateUI();
    }
  }

  /// <summary>
  /// The open button is enabled only when FileExists is true, and buttonOpen_Click checks this
  /// again.
  /// </summary>
  protected override void FillItemToControls()
  {
    base.FillItemToControls();

    textBoxFileName.Text = _attachment.FileName;
    buttonOpen.Enabled = _attachment.FileExists;
    textBoxUserReadableName.Text = _attachment.UserReadableName;
    textBoxRemarks.Text = _attachment.Remarks;
  }

  protected override void FillControlsToItem()
  {
    base.FillControlsToItem();

    // The file name is read-only in the dialog and is never written back.
    _attachment.UserReadableName = textBoxUserReadableName.Text;
    _attachment.Remarks = textBoxRemarks.Text;
  }

  private void AttachmentEditForm_Load(object sender, EventArgs e)
  {
    // In design mode nothing is restored, measured or filled, so the designer never reads
    // _attachment or saved state.
    if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
    {
      // Saved window state is restored through this callback, so the size adjustments that follow
      // work from the restored size.
      Main.Helper.Layout.DialogTableLayout.LoadWithOriginalSize(this, typeof(AttachmentEditForm), new Size(473, 336), () => Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this));
      // Runs before CenterToParent so that centering uses the size after the new minimum is
      // applied.
      UpdateAttachmentMetrics();
      CenterToParent();
      // Lists are filled before the item so that values written into controls have their choices
      // available.
      InitiallyFillLists();
      FillItemToControls();
      UpdateUI();
    }
  }


  private void AttachmentEditForm_FormClosing(object sender, FormClosingEventArgs e)
  {
    // Runs on every close, Cancel included, so the position and size are kept either way.
    Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
  }

  /// <summary>
  /// Only OK writes back. Cancel leaves the attachment untouched.
  /// </summary>
  private void buttonOK_Click(object sender, EventArgs e)
  {
    // buttonOK has DialogResult.OK and is the AcceptButton, so both a click and Enter copy the
    // values here before the form closes.
    FillControlsToItem();
  }

  private void buttonOpen_Click(object sender, EventArgs e)
  {
    // Enabled mirrors FileExists, so a click raised in code cannot open a missing file.
    if (buttonOpen.Enabled)
    {
      OpenAttachment(_attachment);
    }
  }

  /// <summary>
  /// Virtual, so a derived form can replace how the file is opened.
  /// </summary>
  protected virtual void OpenAttachment(Runtime.Code.BusinessLogic.Attachments.Attachment attachment)
  {
    AttachmentMainController.OpenAttachmentLocally(attachment);
  }

  private void AttachmentEditForm_Shown(object sender, EventArgs e)
  {
    // Focus starts on the display name because the file name box is read-only and has TabStop off.
    textBoxUserReadableName.Focus();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      // components owns the bar manager, so disposing the form disposes it too.
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Resource values are applied first, then the table panels are built in code: mainTablePanel
  /// holds contentTablePanel (label and field columns) and footerTablePanel (spacer, OK, Cancel).
  /// InitializeAttachmentLayout overrides several of these settings, so a change here can be undone
  /// there.
  /// </summary>
  private void InitializeComponent()
  {
    components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new(typeof(AttachmentEditForm));
    buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    textBoxUserReadableName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
    buttonOpen = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    textBoxFileName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
    label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
    label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
    label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
    textBoxRemarks = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
    barManager = new DevExpress.XtraBars.BarManager(components);
    barDockControlTop = new DevExpress.XtraBars.BarDockControl();
    barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
    barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
    barDockControlRight = new DevExpress.XtraBars.BarDockControl();
    buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
    buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
    ((System.ComponentModel.ISupportInitialize)(textBoxUserReadableName.Properties)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(textBoxFileName.Properties)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(textBoxRemarks.Properties)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
    mainTablePanel = new DevExpress.Utils.Layout.TablePanel();
    contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
    fileTablePanel = new DevExpress.Utils.Layout.TablePanel();
    footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
    ((System.ComponentModel.ISupportInitialize)(mainTablePanel)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(contentTablePanel)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(fileTablePanel)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(footerTablePanel)).BeginInit();
    SuspendLayout();
    // 
    // buttonCancel
    // 
    resources.ApplyResources(buttonCancel, "buttonCancel");
    buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
    buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
    buttonCancel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
    buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
    buttonCancel.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image");
    buttonCancel.Appearance.Options.UseFont = true;
    buttonCancel.DialogResult = DialogResult.Cancel;
    buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
    buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
    buttonCancel.Name = "buttonCancel";
    buttonCancel.WantDrawFocusRectangle = true;
    // 
    // buttonOK
    // 
    resources.ApplyResources(buttonOK, "buttonOK");
    buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
    buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
    buttonOK.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
    buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
    buttonOK.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonOK.Appearance.Image");
    buttonOK.Appearance.Options.UseFont = true;
    buttonOK.DialogResult = DialogResult.OK;
    buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
    buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
    buttonOK.Name = "buttonOK";
    buttonOK.WantDrawFocusRectangle = true;
    buttonOK.Click += buttonOK_Click;
    // 
    // textBoxUserReadableName
    // 
    resources.ApplyResources(textBoxUserReadableName, "textBoxUserReadableName");
    textBoxUserReadableName.Bold = false;
    textBoxUserReadableName.Name = "textBoxUserReadableName";
    textBoxUserReadableName.Properties.AccessibleDescription = resources.GetString("textBoxUserReadableName.Properties.AccessibleDescription");
    textBoxUserReadableName.Properties.AccessibleName = resources.GetString("textBoxUserReadableName.Properties.AccessibleName");
    textBoxUserReadableName.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxUserReadableName.Properties.Appearance.Font");
    textBoxUserReadableName.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("textBoxUserReadableName.Properties.Appearance.FontSizeDelta");
    textBoxUserReadableName.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("textBoxUserReadableName.Properties.Appearance.FontStyleDelta");
    textBoxUserReadableName.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("textBoxUserReadableName.Properties.Appearance.GradientMode");
    textBoxUserReadableName.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("textBoxUserReadableName.Properties.Appearance.Image");
    textBoxUserReadableName.Properties.Appearance.Options.UseFont = true;
    textBoxUserReadableName.Properties.AutoHeight = (bool)resources.GetObject("textBoxUserReadableName.Properties.AutoHeight");
    textBoxUserReadableName.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("textBoxUserReadableName.Properties.Mask.AutoComplete");
    textBoxUserReadableName.Properties.Mask.BeepOnError = (bool)resources.GetObject("textBoxUserReadableName.Properties.Mask.BeepOnError");
    textBoxUserReadableName.Properties.Mask.EditMask = resources.GetString("textBoxUserReadableName.Properties.Mask.EditMask");
    textBoxUserReadableName.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("textBoxUserReadableName.Properties.Mask.IgnoreMaskBlank");
    textBoxUserReadableName.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("textBoxUserReadableName.Properties.Mask.MaskType");
    textBoxUserReadableName.Properties.Mask.PlaceHolder = (char)resources.GetObject("textBoxUserReadableName.Properties.Mask.PlaceHolder");
    textBoxUserReadableName.Properties.Mask.SaveLiteral = (bool)resources.GetObject("textBoxUserReadableName.Properties.Mask.SaveLiteral");
    textBoxUserReadableName.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("textBoxUserReadableName.Properties.Mask.ShowPlaceHolders");
    textBoxUserReadableName.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("textBoxUserReadableName.Properties.Mask.UseMaskAsDisplayFormat");
    textBoxUserReadableName.Properties.NullValuePrompt = resources.GetString("textBoxUserReadableName.Properties.NullValuePrompt");
    textBoxUserReadableName.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("textBoxUserReadableName.Properties.NullValuePromptShowForEmptyValue");
    // 
    // buttonOpen
    // 
    resources.ApplyResources(buttonOpen, "buttonOpen");
    buttonOpen.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOpen.Appearance.Font");
    buttonOpen.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOpen.Appearance.FontSizeDelta");
    buttonOpen.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonOpen.Appearance.FontStyleDelta");
    buttonOpen.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOpen.Appearance.GradientMode");
    buttonOpen.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonOpen.Appearance.Image");
    buttonOpen.Appearance.Options.UseFont = true;
    buttonOpen.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOpen.ImageOptions.ImageIndex");
    buttonOpen.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOpen.ImageOptions.SvgImage");
    buttonOpen.Name = "buttonOpen";
    buttonOpen.WantDrawFocusRectangle = true;
    buttonOpen.Click += buttonOpen_Click;
    // 
    // textBoxFileName
    // 
    resources.ApplyResources(textBoxFileName, "textBoxFileName");
    textBoxFileName.Bold = false;
    textBoxFileName.Name = "textBoxFileName";
    textBoxFileName.Properties.AccessibleDescription = resources.GetString("textBoxFileName.Properties.AccessibleDescription");
    textBoxFileName.Properties.AccessibleName = resources.GetString("textBoxFileName.Properties.AccessibleName");
    textBoxFileName.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxFileName.Properties.Appearance.Font");
    textBoxFileName.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("textBoxFileName.Properties.Appearance.FontSizeDelta");
    textBoxFileName.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("textBoxFileName.Properties.Appearance.FontStyleDelta");
    textBoxFileName.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("textBoxFileName.Properties.Appearance.GradientMode");
    textBoxFileName.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("textBoxFileName.Properties.Appearance.Image");
    textBoxFileName.Properties.Appearance.Options.UseFont = true;
    textBoxFileName.Properties.AutoHeight = (bool)resources.GetObject("textBoxFileName.Properties.AutoHeight");
    textBoxFileName.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("textBoxFileName.Properties.Mask.AutoComplete");
    textBoxFileName.Properties.Mask.BeepOnError = (bool)resources.GetObject("textBoxFileName.Properties.Mask.BeepOnError");
    textBoxFileName.Properties.Mask.EditMask = resources.GetString("textBoxFileName.Properties.Mask.EditMask");
    textBoxFileName.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("textBoxFileName.Properties.Mask.IgnoreMaskBlank");
    textBoxFileName.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("textBoxFileName.Properties.Mask.MaskType");
    textBoxFileName.Properties.Mask.PlaceHolder = (char)resources.GetObject("textBoxFileName.Properties.Mask.PlaceHolder");
    textBoxFileName.Properties.Mask.SaveLiteral = (bool)resources.GetObject("textBoxFileName.Properties.Mask.SaveLiteral");
    textBoxFileName.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("textBoxFileName.Properties.Mask.ShowPlaceHolders");
    textBoxFileName.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("textBoxFileName.Properties.Mask.UseMaskAsDisplayFormat");
    textBoxFileName.Properties.NullValuePrompt = resources.GetString("textBoxFileName.Properties.NullValuePrompt");
    textBoxFileName.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("textBoxFileName.Properties.NullValuePromptShowForEmptyValue");
    textBoxFileName.Properties.ReadOnly = true;
    textBoxFileName.TabStop = false;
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
    // textBoxRemarks
    // 
    resources.ApplyResources(textBoxRemarks, "textBoxRemarks");
    textBoxRemarks.Name = "textBoxRemarks";
    textBoxRemarks.Properties.AccessibleDescription = resources.GetString("textBoxRemarks.Properties.AccessibleDescription");
    textBoxRemarks.Properties.AccessibleName = resources.GetString("textBoxRemarks.Properties.AccessibleName");
    textBoxRemarks.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxRemarks.Properties.Appearance.Font");
    textBoxRemarks.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("textBoxRemarks.Properties.Appearance.FontSizeDelta");
    textBoxRemarks.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("textBoxRemarks.Properties.Appearance.FontStyleDelta");
    textBoxRemarks.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("textBoxRemarks.Properties.Appearance.GradientMode");
    textBoxRemarks.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("textBoxRemarks.Properties.Appearance.Image");
    textBoxRemarks.Properties.Appearance.Options.UseFont = true;
    textBoxRemarks.Properties.NullValuePrompt = resources.GetString("textBoxRemarks.Properties.NullValuePrompt");
    textBoxRemarks.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("textBoxRemarks.Properties.NullValuePromptShowForEmptyValue");
    textBoxRemarks.TabStop = false;
    // 
    // barManager
    // 
    barManager.DockControls.Add(barDockControlTop);
    barManager.DockControls.Add(barDockControlBottom);
    barManager.DockControls.Add(barDockControlLeft);
    barManager.DockControls.Add(barDockControlRight);
    barManager.Form = this;
    barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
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
    // AttachmentEditForm
    // 
    AcceptButton = buttonOK;
    resources.ApplyResources(this, "$this");
    Appearance.FontSizeDelta = (int)resources.GetObject("AttachmentEditForm.Appearance.FontSizeDelta");
    Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("AttachmentEditForm.Appearance.FontStyleDelta");
    Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("AttachmentEditForm.Appearance.GradientMode");
    Appearance.Image = (System.Drawing.Image)resources.GetObject("AttachmentEditForm.Appearance.Image");
    Appearance.Options.UseFont = true;
    AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    CancelButton = buttonCancel;
    Controls.Add(barDockControlLeft);
    Controls.Add(barDockControlRight);
    Controls.Add(barDockControlBottom);
    Controls.Add(barDockControlTop);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "AttachmentEditForm";
    ShowIcon = false;
    ShowInTaskbar = false;
    FormClosing += AttachmentEditForm_FormClosing;
    Load += AttachmentEditForm_Load;
    Shown += AttachmentEditForm_Shown;
    MinimumSize = new System.Drawing.Size(680, 440);
    ClientSize = new System.Drawing.Size(840, 580);
    Controls.Add(mainTablePanel);
    mainTablePanel.Name = "mainTablePanel";
    mainTablePanel.Dock = DockStyle.Fill;
    mainTablePanel.Padding = new Padding(12);
    mainTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
    mainTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
    mainTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    mainTablePanel.Controls.Add(contentTablePanel);
    mainTablePanel.SetRow(contentTablePanel, 0);
    mainTablePanel.SetColumn(contentTablePanel, 0);
    contentTablePanel.Name = "contentTablePanel";
    contentTablePanel.Dock = DockStyle.Fill;
    contentTablePanel.Padding = new Padding(0, 0, 2, 0);
    contentTablePanel.Margin = new Padding(0, 0, 0, 12);
    contentTablePanel.TabIndex = 0;
    contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 25f));
    contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 75f));
    contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
    contentTablePanel.Controls.Add(fileTablePanel);
    contentTablePanel.SetRow(fileTablePanel, 0);
    contentTablePanel.SetColumn(fileTablePanel, 1);
    fileTablePanel.Name = "fileTablePanel";
    fileTablePanel.Dock = DockStyle.Fill;
    fileTablePanel.AutoSize = true;
    fileTablePanel.Margin = new Padding(0, 0, 0, 8);
    fileTablePanel.Padding = Padding.Empty;
    fileTablePanel.TabIndex = 1;
    fileTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
    fileTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    fileTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    fileTablePanel.Controls.Add(textBoxFileName);
    fileTablePanel.SetRow(textBoxFileName, 0);
    fileTablePanel.SetColumn(textBoxFileName, 0);
    textBoxFileName.Dock = DockStyle.Fill;
    textBoxFileName.Margin = new Padding(0, 0, 8, 0);
    textBoxFileName.Properties.ReadOnly = true;
    textBoxFileName.TabIndex = 0;
    fileTablePanel.Controls.Add(buttonOpen);
    fileTablePanel.SetRow(buttonOpen, 0);
    fileTablePanel.SetColumn(buttonOpen, 1);
    buttonOpen.Dock = DockStyle.Fill;
    buttonOpen.AutoSize = true;
    buttonOpen.MinimumSize = new System.Drawing.Size(75, 28);
    buttonOpen.MaximumSize = System.Drawing.Size.Empty;
    buttonOpen.Margin = Padding.Empty;
    buttonOpen.TabIndex = 1;
    contentTablePanel.Controls.Add(textBoxUserReadableName);
    contentTablePanel.SetRow(textBoxUserReadableName, 1);
    contentTablePanel.SetColumn(textBoxUserReadableName, 1);
    textBoxUserReadableName.Dock = DockStyle.Fill;
    textBoxUserReadableName.Margin = new Padding(0, 0, 0, 8);
    textBoxUserReadableName.TabIndex = 3;
    contentTablePanel.Controls.Add(textBoxRemarks);
    contentTablePanel.SetRow(textBoxRemarks, 3);
    contentTablePanel.SetColumn(textBoxRemarks, 0);
    contentTablePanel.SetColumnSpan(textBoxRemarks, 2);
    textBoxRemarks.Dock = DockStyle.Fill;
    textBoxRemarks.Margin = Padding.Empty;
    textBoxRemarks.TabStop = true;
    textBoxRemarks.TabIndex = 5;
    mainTablePanel.Controls.Add(footerTablePanel);
    mainTablePanel.SetRow(footerTablePanel, 1);
    mainTablePanel.SetColumn(footerTablePanel, 0);
    footerTablePanel.Name = "footerTablePanel";
    footerTablePanel.Dock = DockStyle.Fill;
    footerTablePanel.AutoSize = true;
    footerTablePanel.Padding = Padding.Empty;
    footerTablePanel.Margin = Padding.Empty;
    footerTablePanel.TabIndex = 1;
    footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
    footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
    contentTablePanel.Controls.Add(label1);
    contentTablePanel.SetRow(label1, 0);
    contentTablePanel.SetColumn(label1, 0);
    label1.Dock = DockStyle.Fill;
    label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
    label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    label1.Margin = new Padding(0, 4, 12, 8);
    label1.TabIndex = 0;
    contentTablePanel.Controls.Add(label2);
    contentTablePanel.SetRow(label2, 1);
    contentTablePanel.SetColumn(label2, 0);
    label2.Dock = DockStyle.Fill;
    label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
    label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    label2.Margin = new Padding(0, 4, 12, 8);
    label2.TabIndex = 2;
    contentTablePanel.Controls.Add(label3);
    contentTablePanel.SetRow(label3, 2);
    contentTablePanel.SetColumn(label3, 0);
    label3.Dock = DockStyle.Fill;
    label3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
    label3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    label3.Margin = new Padding(0, 4, 12, 8);
    label3.TabIndex = 4;
    contentTablePanel.SetColumnSpan(label3, 2);
    footerTablePanel.Controls.Add(buttonOK);
    footerTablePanel.SetRow(buttonOK, 0);
    footerTablePanel.SetColumn(buttonOK, 1);
    buttonOK.Dock = DockStyle.Fill;
    buttonOK.AutoSize = true;
    buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
    buttonOK.MaximumSize = System.Drawing.Size.Empty;
    buttonOK.Margin = new Padding(8, 0, 0, 0);
    buttonOK.TabIndex = 0;
    footerTablePanel.Controls.Add(buttonCancel);
    footerTablePanel.SetRow(buttonCancel, 0);
    footerTablePanel.SetColumn(buttonCancel, 2);
    buttonCancel.Dock = DockStyle.Fill;
    buttonCancel.AutoSize = true;
    buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
    buttonCancel.MaximumSize = System.Drawing.Size.Empty;
    buttonCancel.Margin = new Padding(8, 0, 0, 0);
    buttonCancel.TabIndex = 1;
    AcceptButton = buttonOK;
    CancelButton = buttonCancel;
    ((System.ComponentModel.ISupportInitialize)(mainTablePanel)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(contentTablePanel)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(fileTablePanel)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(footerTablePanel)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(textBoxUserReadableName.Properties)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(textBoxFileName.Properties)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(textBoxRemarks.Properties)).EndInit();
    ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
    ResumeLayout(false);
    PerformLayout();
  }

  /// <summary>
  /// Runs once from the constructor. It rearranges the designer layout and wires the events that
  /// keep the metrics current.
  /// </summary>
  private void InitializeAttachmentLayout()
  {
    // The user may resize the window, but only down to the MinimumSize set in
    // UpdateAttachmentMetrics.
    FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

    // The designer footer row is collapsed to zero and its panel removed; _attachmentFooter below
    // replaces it.
    mainTablePanel.Rows[1].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute;
    mainTablePanel.Rows[1].Height = 0f;
    if (mainTablePanel.Controls.Contains(footerTablePanel))
    {
      mainTablePanel.Controls.Remove(footerTablePanel);
    }

    // The 12-unit gap above the removed footer is no longer needed.
    contentTablePanel.Margin = Padding.Empty;
    // Remarks move into row 2 beside label3 and take the stretch. Row 3 is collapsed to zero.
    contentTablePanel.Rows[2].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.Relative;
    contentTablePanel.Rows[2].Height = 100f;
    contentTablePanel.Rows[3].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute;
    contentTablePanel.Rows[3].Height = 0f;
    contentTablePanel.SetRow(label3, 2);
    contentTablePanel.SetColumn(label3, 0);
    contentTablePanel.SetColumnSpan(label3, 1);
    label3.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
    label3.Appearance.Options.UseTextOptions = true;
    label3.Margin = new Padding(0, 4, 12, 0);
    contentTablePanel.SetRow(textBoxRemarks, 2);
    contentTablePanel.SetColumn(textBoxRemarks, 1);
    contentTablePanel.SetColumnSpan(textBoxRemarks, 1);
    textBoxRemarks.Dock = DockStyle.Fill;
    textBoxRemarks.Margin = Padding.Empty;

    _attachmentFooter = new ExtendedControlsLibrary.Specialized.FormBottomPanel
    {
      Name = "formBottomPanel1"
    };
    Controls.Add(_attachmentFooter);
    Main.Helper.Layout.DialogTableLayout.AddFooter(this, _attachmentFooter, buttonOK, buttonCancel, false, typeof(AttachmentEditForm));
    // In WinForms, docking follows reverse z-order, so the fill-docked panel lays out last and
    // gets only the space the other docked controls leave.
    mainTablePanel.BringToFront();

    // This size is in logical units, so it is scaled for the current DPI.
    ClientSize = LogicalToDeviceUnits(new Size(473, 336));
    // This first pass runs before the form is visible, so the clamp inside it returns at once.
    UpdateAttachmentMetrics();
    foreach (var label in new[] { label1, label2, label3 })
    {
      // Any caption change can alter label or button widths, so the metrics are recomputed.
      label.TextChanged += (_, _) => UpdateAttachmentMetrics();
    }
    foreach (var button in new[] { buttonOpen, buttonOK, buttonCancel })
    {
      button.TextChanged += (_, _) => UpdateAttachmentMetrics();
    }
    // After the first show the panels have real sizes, so contentWidth and contentHeight are
    // recomputed from them.
    Shown += (_, _) => UpdateAttachmentMetrics();
    // Only a font change passes true, which also rescales the client area. DPI changes refresh
    // only the margins, sizes and minimums.
    FontChanged += (_, _) => UpdateAttachmentMetrics(true);
    DpiChanged += (_, _) => UpdateAttachmentMetrics();
    // Every resize is checked, including one caused by a raised MinimumSize.
    SizeChanged += (_, _) => ClampAttachmentToWorkingArea();
  }

  /// <summary>
  /// Called many times, so each value is set absolutely from the current Font and DPI and is never
  /// adjusted incrementally.
  /// </summary>
  private void UpdateAttachmentMetrics(bool adjustForFont = false)
  {
    // Text, font and DPI events can arrive during teardown, so nothing is touched once disposal
    // starts.
    if (IsDisposed || Disposing)
    {
      return;
    }
    new System.ComponentModel.ComponentResourceManager(typeof(AttachmentEditForm));
    // LogicalToDeviceUnits scales from 96 DPI. At 144 DPI, 12 becomes 18.
    mainTablePanel.Padding = new Padding(LogicalToDeviceUnits(12));
    fileTablePanel.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(8));
    textBoxFileName.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), 0);
    textBoxUserReadableName.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(8));

    foreach (var label in new[] { label1, label2, label3 })
    {
      // The control font and the skinned Appearance font are both set with UseFont on, so neither
      // keeps an older font.
      label.Font = label.Appearance.Font = Font;
      label.Appearance.Options.UseFont = true;
      // label3 has no bottom margin because remarks fill the rest of its row.
      label.Margin = new Padding(0, LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), label == label3 ? 0 : LogicalToDeviceUnits(8));
    }
    foreach (var edit in new DevExpress.XtraEditors.TextEdit[] { textBoxFileName, textBoxUserReadableName, textBoxRemarks })
    {
      edit.Font = Font;
      edit.Properties.Appearance.Font = Font;
      edit.Properties.Appearance.Options.UseFont = true;
      // The read-only and disabled appearances get the font too, so the read-only file name
      // matches the editable boxes.
      edit.Properties.AppearanceReadOnly.Font = Font;
      edit.Properties.AppearanceReadOnly.Options.UseFont = true;
      edit.Properties.AppearanceDisabled.Font = Font;
      edit.Properties.AppearanceDisabled.Options.UseFont = true;
    }
    foreach (var button in new[] { buttonOpen, buttonOK, buttonCancel })
    {
      button.Font = button.Appearance.Font = Font;
      button.Appearance.Options.UseFont = true;
      var resourceSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceButtonSize(typeof(AttachmentEditForm), button);
      // Old limits are cleared first so they cannot clamp the newly measured size.
      button.MaximumSize = button.MinimumSize = Size.Empty;
      // "&" marks a mnemonic and is not drawn, so it is excluded from the measurement.
      var textSize = System.Windows.Forms.TextRenderer.MeasureText(button.Text.Replace("&", string.Empty), Font);
      // Example: text 50 wide plus 20 gives 70, which is below a resource width of 75, so the
      // width is 75.
      int width = Math.Max(LogicalToDeviceUnits(resourceSize.Width), textSize.Width + LogicalToDeviceUnits(20));
      // Height follows the same rule with 10 units added. At 96 DPI, text 17 high plus 10 gives
      // 27, so a resource height of 28 wins.
      int height = Math.Max(LogicalToDeviceUnits(resourceSize.Height), textSize.Height + LogicalToDeviceUnits(10));
      button.MinimumSize = new Size(width, height);
      // A width of 0 leaves width unbounded and fixes only the height.
      button.MaximumSize = new Size(0, height);
      button.Size = new Size(width, height);
    }

    // SingleLine with NoPadding measures the bare caption. The widest of the three labels sets the
    // label column.
    int longestLabel = new[] { label1, label2, label3 }.Max(l => System.Windows.Forms.TextRenderer.MeasureText(l.Text.Replace("&", string.Empty), Font, Size.Empty, System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.NoPadding).Width);
    // ClientSize is 0 before the first layout, so the form width minus padding is used instead.
    int contentWidth = Math.Max(LogicalToDeviceUnits(360), contentTablePanel.ClientSize.Width > 0 ? contentTablePanel.ClientSize.Width : ClientSize.Width - mainTablePanel.Padding.Horizontal);
    // Example: a 80-pixel label plus 20 over 400 gives 25 percent. The result is always kept
    // between 16 and 30.
    float labelPercent = Math.Clamp((longestLabel + LogicalToDeviceUnits(20)) * 100f / contentWidth, 16f, 30f);
    // Both columns are relative and sum to 100, so the field column gets the rest: 25 percent
    // leaves 75.
    contentTablePanel.Columns[0].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.Relative;
    contentTablePanel.Columns[0].Width = labelPercent;
    contentTablePanel.Columns[1].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.Relative;
    contentTablePanel.Columns[1].Width = 100f - labelPercent;
    // Layout runs now so that the heights read below reflect the new column widths.
    contentTablePanel.PerformLayout();

    // Only the first two rows are summed. The remarks row stretches and is covered by the 96 added
    // below.
    int contentHeight = Math.Max(label1.Height + label1.Margin.Vertical, fileTablePanel.Height + fileTablePanel.Margin.Vertical)
      + Math.Max(label2.Height + label2.Margin.Vertical, textBoxUserReadableName.Height + textBoxUserReadableName.Margin.Vertical);
    // Example at 96 DPI: padding 24 plus 75 and 75 for the buttons plus 48 gives 222, so the floor
    // of 473 wins.
    int preferredWidth = Math.Max(LogicalToDeviceUnits(473), mainTablePanel.Padding.Horizontal + buttonOK.MinimumSize.Width + buttonCancel.MinimumSize.Width + LogicalToDeviceUnits(48));
    int preferredHeight = Math.Max(LogicalToDeviceUnits(336), mainTablePanel.Padding.Vertical + contentHeight + LogicalToDeviceUnits(96) + _attachmentFooter.Height);
    // MinimumSize applies to the whole window, so SizeFromClientSize adds the borders and caption.
    MinimumSize = SizeFromClientSize(new Size(preferredWidth, preferredHeight));
    if (adjustForFont)
    {
      // Fonts at or below 10 points keep scale 1. At 12 points, 473 becomes 568 logical pixels.
      float scale = Math.Max(1f, Font.SizeInPoints / 10f);
      ClientSize = new Size(Math.Max(preferredWidth, (int)Math.Round(LogicalToDeviceUnits(473) * scale)), Math.Max(preferredHeight, (int)Math.Round(LogicalToDeviceUnits(336) * scale)));
    }
    // Clamping comes last, so a window enlarged by the new minimum or font scale stays on screen.
    ClampAttachmentToWorkingArea();
  }

  /// <summary>
  /// Shrinks the window to the working area of its screen, then moves it inside. Example: with a
  /// working area 1920 wide and a window 800 wide at Left 1500, the upper bound is 1120, so Left
  /// becomes 1120.
  /// </summary>
  private void ClampAttachmentToWorkingArea()
  {
    // A hidden, minimized or maximized window is not clamped.
    if (!Visible || WindowState != FormWindowState.Normal)
    {
      return;
    }
    var workingArea = Screen.FromControl(this).WorkingArea;
    if (Width > workingArea.Width || Height > workingArea.Height)
    {
      // Each dimension shrinks only if it exceeds the working area, and WinForms still keeps Size
      // at or above MinimumSize.
      Size = new Size(Math.Min(Width, workingArea.Width), Math.Min(Height, workingArea.Height));
    }
    // Math.Max keeps the upper bound at or above the lower one, which Math.Clamp requires.
    Location = new Point(
      Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)),
      Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
  }
}
