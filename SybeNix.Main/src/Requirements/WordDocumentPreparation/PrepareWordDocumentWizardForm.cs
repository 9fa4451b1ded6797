/*
 * Runs a wizard dialog that lets the user pick a Word file, prepares it on a background worker
 * against the current project, and then shows either a success page or an error page. Load
 * restores the saved size and last path, and UpdateUI then enables or disables the wizard buttons
 * for each page. Next on the source page switches to the processing page and starts
 * importBackgroundWorker with the trimmed path. DoWork stores the controller's result in
 * _importResult, and RunWorkerCompleted reads it on the UI thread to pick the final page, or
 * stores the failure in _exception for the error page's menu. A user close is refused while the
 * worker runs, and any other close cancels the worker and waits for it before saving state.
 */
using DevExpress.Utils.Layout;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Print;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Requirements.WordDocumentPreparation
{
  public class PrepareWordDocumentWizardForm : SybeNix.Main.Helper.Base.ExtendedFormBase
  {
    private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
    private DevExpress.XtraWizard.WelcomeWizardPage sourceSelectWizardPage;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonBrowseForFile;
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit sourceFilePathTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl14;
    private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
    private System.Windows.Forms.PictureBox pictureBox2;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelSuccessCount;
    private DevExpress.XtraWizard.WizardPage processingWizardPage;
    private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarMarquee;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl statusLabel;
    private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
    private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControl3;
    private DevExpress.XtraBars.BarDockControl barDockControl4;
    private DevExpress.XtraBars.BarDockControl barDockControl2;
    private DevExpress.XtraBars.BarDockControl barDockControl1;
    private DevExpress.XtraBars.BarDockControl barDockControl5;
    private DevExpress.XtraBars.BarDockControl barDockControl6;
    private DevExpress.XtraBars.BarDockControl barDockControl7;
    private DevExpress.XtraBars.BarDockControl barDockControl8;
    private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
    private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
    private DevExpress.XtraBars.BarButtonItem underylingExceptionButton;
    private DevExpress.XtraBars.BarManager barManager;
    private System.ComponentModel.BackgroundWorker importBackgroundWorker;
    /// <summary>
    /// Set only when the worker ends with a non-cancel error; the two error-menu handlers read it,
    /// and it stays null until then.
    /// </summary>
    private Exception _exception;
    /// <summary>
    /// Written on the worker thread in DoWork and read in RunWorkerCompleted, which runs only after
    /// DoWork has returned.
    /// </summary>
    private SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation.WordDocumentPreparationResult _importResult;
    private SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder _parentFolder;
    private SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument _parentDocument;
    /// <summary>
    /// Target for Back on the error page; RunWorkerCompleted resets it to null on every error, so
    /// Back then falls through to the source page.
    /// </summary>
    private DevExpress.XtraWizard.BaseWizardPage _backWizardPageAfterError;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    private DevExpress.Utils.SvgImageCollection htmlImages;
    /// <summary>
    /// True while a metrics pass has been posted but has not run yet, so bursts of font, DPI, show
    /// and page events produce a single pass.
    /// </summary>
    private bool _wordPreparationMetricsQueued;
    /// <summary>
    /// InitializeComponent must run first, because the layout method moves the designer-created
    /// controls into table panels.
    /// </summary>
    public PrepareWordDocumentWizardForm()
    {
      InitializeComponent();
      InitializeWordPreparationLayout();
    }

    public void Initialize(SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder parentFolder, SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument parentDocument)
    {
      _parentFolder = parentFolder;
      _parentDocument = parentDocument;
    }

    /// <summary>
    /// Each flag left null keeps the page's current setting; only the flags a branch assigns are
    /// written to the selected page.
    /// </summary>
    public override void UpdateUI()
    {
      // Events such as EditValueChanged and worker completion can reach this during teardown, so
      // it returns before touching disposed controls.
      if(IsDisposed || Disposing || wizardControl == null || wizardControl.IsDisposed) return;
      base.UpdateUI();
      bool? allowNext = null;
      bool? allowBack = null;
      bool? allowCancel = null;

      if(wizardControl.SelectedPage == sourceSelectWizardPage)
      {
        // Only the folder is checked, not the file: for "C:\Docs\spec.docx" Next is enabled when
        // C:\Docs exists; a bare name gives an empty directory, which fails Directory.Exists.
        allowNext = !String.IsNullOrEmpty(sourceFilePathTextBox.Text) && Directory.Exists(Path.GetDirectoryName(sourceFilePathTextBox.Text));
      }
      else if(wizardControl.SelectedPage == processingWizardPage)
      {
        allowNext = false;
        allowBack = false;
        allowCancel = true;
      }
      else if(wizardControl.SelectedPage == errorOccurredWizardPage)
      {
        allowNext = false;
      }
      else if(wizardControl.SelectedPage == successWizardPage)
      {
        allowBack = false;
      }
      else
      {
        // Any page other than the four known ones throws, so a new page needs a branch here and in
        // wizardControl_CustomizeCommandButtons.
        throw new Exception();
      }

      if(allowCancel != null) wizardControl.SelectedPage.AllowCancel = allowCancel.Value;
      if(allowNext != null) wizardControl.SelectedPage.AllowNext = allowNext.Value;
      if(allowBack != null) wizardControl.SelectedPage.AllowBack = allowBack.Value;
    }

    /// <summary>
    /// Finish is hidden on every page; the success page relabels Cancel as Close, and
    /// wizardControl_CancelClick turns that click into an OK close.
    /// </summary>
    private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
    {
      e.FinishButton.Visible = false;

      if (wizardControl.SelectedPage == sourceSelectWizardPage)
      {
        SybeNix.Main.Helper.WizardPageLayout.ShowDisabledBack(e);
        e.NextButton.Text = Resources.SR_Start;
      }
      else if(wizardControl.SelectedPage != sourceSelectWizardPage)
      {
        if(wizardControl.SelectedPage == processingWizardPage)
        {
          e.CancelButton.Visible = true;
          e.PrevButton.Visible = false;
          e.NextButton.Visible = false;
        }
        else if(wizardControl.SelectedPage == errorOccurredWizardPage)
        {
          e.NextButton.Visible = false;
        }
        else if(wizardControl.SelectedPage == successWizardPage)
        {
          e.CancelButton.Visible = true;
          e.CancelButton.Text = Resources.SR_Close;
          e.PrevButton.Visible = false;
          e.NextButton.Visible = false;
        }
        else
        {
          throw new Exception();
        }
      }
    }

    protected override void InitiallyFillLists()
    {
      base.InitiallyFillLists();
      // The key must match the one saved in the FormClosing handler, otherwise the last path is
      // not restored.
      sourceFilePathTextBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("PrepareWordDocumentWizardForm.sourceFilePathTextBox.Text", sourceFilePathTextBox.Text));
    }

    private void PrepareWordDocumentWizardForm_Load(object sender, EventArgs e)
    {
      if(DesignModeHelper.IsDesignMode != true)
      {
        // Restores the persisted window size, using 549×454 as the default, and runs the callback
        // to restore the other saved form state.
        SybeNix.Main.Helper.Layout.WizardOriginalSize.Load(this, typeof(PrepareWordDocumentWizardForm), new System.Drawing.Size(549, 454), () =>
        { WinFormsPersistanceHelper.RestoreState(this); });
        CenterToParent();
        // The path is restored before FillItemToControls and UpdateUI, so the Next button already
        // reflects a remembered path.
        InitiallyFillLists();
        this.FillItemToControls();
        UpdateUI();
      }
    }

    private void PrepareWordDocumentWizardForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      // Only a user close is refused while the worker runs; other close reasons continue and stop
      // the worker below.
      if(e.CloseReason == CloseReason.UserClosing && importBackgroundWorker.IsBusy)
      {
        e.Cancel = true;
        return;
      }

      // Blocks until the worker has stopped, so the state and path are saved after processing
      // ends.
      checkStopProcessingBackgroundWorker();

      WinFormsPersistanceHelper.SaveState(this);
      PersistanceHelper.SaveValue("PrepareWordDocumentWizardForm.sourceFilePathTextBox.Text", sourceFilePathTextBox.Text);
      storeChapterTreeState();
    }

    private void storeChapterTreeState()
    {
    }

    /// <summary>
    /// The initial folder starts at the shared remembered folder, is overridden by the current
    /// path's folder if that exists, and the file is preselected only if it still exists.
    /// </summary>
    private void buttonBrowseForFile_Click(object sender, EventArgs e)
    {
      using(var dlg = new OpenFileDialog()
      {
        AddExtension = true,
        DereferenceLinks = true,
        ValidateNames = true,
        Filter = Resources.SR_ImportTestCasesFromExcelWizardForm_buttonBrowseForFileClick_DocumentsWord + "|*.doc;*.docx",
        FilterIndex = 0
      })
      {
        var defaultImportFolder = PrintingHelper.InitialStoreFolderPath;
        if (!String.IsNullOrEmpty(defaultImportFolder) && Directory.Exists(defaultImportFolder))
        {
          dlg.InitialDirectory = defaultImportFolder;
        }

        if (!String.IsNullOrEmpty(sourceFilePathTextBox.Text) && Directory.Exists(Path.GetDirectoryName(sourceFilePathTextBox.Text)))
        {
          dlg.InitialDirectory = Path.GetDirectoryName(sourceFilePathTextBox.Text);
        }

        if(!String.IsNullOrEmpty(sourceFilePathTextBox.Text) && File.Exists(sourceFilePathTextBox.Text))
        {
          dlg.FileName = sourceFilePathTextBox.Text;
        }

        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
          sourceFilePathTextBox.Text = dlg.FileName;
          // Stores the folder in PrintingHelper so the next browse starts there, even after the
          // path box changes.
          PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(dlg.FileName); ;
          UpdateUI();
        }
      }
    }

    private void sourceFilePathTextBox_EditValueChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      // Reachable only from the error page's menu, which is shown after _exception has been set.
      var info = Logger.MakeTraceMessage(_exception);
      
      using(var f = new TextBoxForm())
      {
        f.Initialize(false, info, detailedErrorsButton.Caption);
        f.ShowDialog(this);
      }

    }

    private void underylingExceptionButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      using(var f = new ObjectInspectorForm(null, _exception))
      {
        f.ShowDialog(this);
      }
    }

    private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
    {
      if(e.Page == errorOccurredWizardPage)
      {
        // Because each error resets _backWizardPageAfterError, this normally returns to the source
        // page, where the user can pick another file and start again.
        wizardControl.SelectedPage = _backWizardPageAfterError ?? sourceSelectWizardPage;
        e.Handled = true;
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

    #region Vom Windows Form-Designer generierter Code

    private System.ComponentModel.IContainer components;

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrepareWordDocumentWizardForm));
      wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
      sourceSelectWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
      buttonBrowseForFile = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      sourceFilePathTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
      myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      htmlImages = new DevExpress.Utils.SvgImageCollection(components);
      labelControl14 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
      pictureBox2 = new System.Windows.Forms.PictureBox();
      labelSuccessCount = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      processingWizardPage = new DevExpress.XtraWizard.WizardPage();
      progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
      statusLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
      optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
      optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
      detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
      underylingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
      barManager = new DevExpress.XtraBars.BarManager(components);
      barDockControl5 = new DevExpress.XtraBars.BarDockControl();
      barDockControl6 = new DevExpress.XtraBars.BarDockControl();
      barDockControl7 = new DevExpress.XtraBars.BarDockControl();
      barDockControl8 = new DevExpress.XtraBars.BarDockControl();
      errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
      barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      barDockControl3 = new DevExpress.XtraBars.BarDockControl();
      barDockControl4 = new DevExpress.XtraBars.BarDockControl();
      barDockControl2 = new DevExpress.XtraBars.BarDockControl();
      barDockControl1 = new DevExpress.XtraBars.BarDockControl();
      importBackgroundWorker = new System.ComponentModel.BackgroundWorker();
      panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
      ((System.ComponentModel.ISupportInitialize)(wizardControl)).BeginInit();
      wizardControl.SuspendLayout();
      sourceSelectWizardPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(sourceFilePathTextBox.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(htmlImages)).BeginInit();
      successWizardPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
      processingWizardPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(progressBarMarquee.Properties)).BeginInit();
      errorOccurredWizardPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(optionsPopupMenu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(errorTextMemoEdit.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
      panelControl1.SuspendLayout();
      SuspendLayout();
      // 
      // wizardControl
      // 
      resources.ApplyResources(wizardControl, "wizardControl");
      wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
      wizardControl.AllowTransitionAnimation = false;
      wizardControl.Controls.Add(sourceSelectWizardPage);
      wizardControl.Controls.Add(successWizardPage);
      wizardControl.Controls.Add(processingWizardPage);
      wizardControl.Controls.Add(errorOccurredWizardPage);
      wizardControl.Name = "wizardControl";
      wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            sourceSelectWizardPage,
            processingWizardPage,
            errorOccurredWizardPage,
            successWizardPage});
      wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
      wizardControl.CancelClick += new CancelEventHandler(wizardControl_CancelClick);
      wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(wizardControl_NextClick);
      wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(wizardControl_PrevClick);
      wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
      // 
      // sourceSelectWizardPage
      // 
      resources.ApplyResources(sourceSelectWizardPage, "sourceSelectWizardPage");
      sourceSelectWizardPage.Controls.Add(buttonBrowseForFile);
      sourceSelectWizardPage.Controls.Add(sourceFilePathTextBox);
      sourceSelectWizardPage.Controls.Add(myLabelControl1);
      sourceSelectWizardPage.Controls.Add(labelControl14);
      sourceSelectWizardPage.Name = "sourceSelectWizardPage";
      // 
      // buttonBrowseForFile
      // 
      resources.ApplyResources(buttonBrowseForFile, "buttonBrowseForFile");
      buttonBrowseForFile.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonBrowseForFile.Appearance.Font")));
      buttonBrowseForFile.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonBrowseForFile.Appearance.GradientMode")));
      buttonBrowseForFile.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseForFile.Appearance.Image")));
      buttonBrowseForFile.Appearance.Options.UseFont = true;
      buttonBrowseForFile.Name = "buttonBrowseForFile";
      buttonBrowseForFile.WantDrawFocusRectangle = true;
      buttonBrowseForFile.Click += new EventHandler(buttonBrowseForFile_Click);
      // 
      // sourceFilePathTextBox
      // 
      resources.ApplyResources(sourceFilePathTextBox, "sourceFilePathTextBox");
      sourceFilePathTextBox.Name = "sourceFilePathTextBox";
      sourceFilePathTextBox.Properties.AccessibleDescription = resources.GetString("sourceFilePathTextBox.Properties.AccessibleDescription");
      sourceFilePathTextBox.Properties.AccessibleName = resources.GetString("sourceFilePathTextBox.Properties.AccessibleName");
      sourceFilePathTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.Font")));
      sourceFilePathTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.GradientMode")));
      sourceFilePathTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.Image")));
      sourceFilePathTextBox.Properties.Appearance.Options.UseFont = true;
      sourceFilePathTextBox.Properties.NullValuePrompt = resources.GetString("sourceFilePathTextBox.Properties.NullValuePrompt");
      sourceFilePathTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("sourceFilePathTextBox.Properties.NullValuePromptShowForEmptyValue")));
      sourceFilePathTextBox.Properties.ReadOnly = true;
      sourceFilePathTextBox.UseOptimizedRendering = true;
      sourceFilePathTextBox.EditValueChanged += new EventHandler(sourceFilePathTextBox_EditValueChanged);
      // 
      // myLabelControl1
      // 
      resources.ApplyResources(myLabelControl1, "myLabelControl1");
      myLabelControl1.AllowHtmlString = true;
      myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
      myLabelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl1.Appearance.GradientMode")));
      myLabelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl1.Appearance.Image")));
      myLabelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
      myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      myLabelControl1.HtmlImages = htmlImages;
      myLabelControl1.Name = "myLabelControl1";
      htmlImages.ImageSize = new System.Drawing.Size(16, 16);
      htmlImages.Add("information", ExtendedControlsLibrary.Skinning.SemanticIcons.Get("information").Clone());
      // 
      // labelControl14
      // 
      resources.ApplyResources(labelControl14, "labelControl14");
      labelControl14.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl14.Appearance.Font")));
      labelControl14.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl14.Appearance.GradientMode")));
      labelControl14.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl14.Appearance.Image")));
      labelControl14.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
      labelControl14.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      labelControl14.Name = "labelControl14";
      // 
      // successWizardPage
      // 
      resources.ApplyResources(successWizardPage, "successWizardPage");
      successWizardPage.Controls.Add(pictureBox2);
      successWizardPage.Controls.Add(labelSuccessCount);
      successWizardPage.Name = "successWizardPage";
      // 
      // pictureBox2
      // 
      resources.ApplyResources(pictureBox2, "pictureBox2");
      pictureBox2.BackColor = System.Drawing.Color.Transparent;
      pictureBox2.Name = "pictureBox2";
      pictureBox2.TabStop = false;
      // 
      // labelSuccessCount
      // 
      resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
      labelSuccessCount.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelSuccessCount.Appearance.Font")));
      labelSuccessCount.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelSuccessCount.Appearance.GradientMode")));
      labelSuccessCount.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelSuccessCount.Appearance.Image")));
      labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      labelSuccessCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
      labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      labelSuccessCount.Name = "labelSuccessCount";
      // 
      // processingWizardPage
      // 
      resources.ApplyResources(processingWizardPage, "processingWizardPage");
      processingWizardPage.Controls.Add(progressBarMarquee);
      processingWizardPage.Controls.Add(statusLabel);
      processingWizardPage.Name = "processingWizardPage";
      // 
      // progressBarMarquee
      // 
      resources.ApplyResources(progressBarMarquee, "progressBarMarquee");
      progressBarMarquee.Name = "progressBarMarquee";
      progressBarMarquee.Properties.AccessibleDescription = resources.GetString("progressBarMarquee.Properties.AccessibleDescription");
      progressBarMarquee.Properties.AccessibleName = resources.GetString("progressBarMarquee.Properties.AccessibleName");
      progressBarMarquee.Properties.AutoHeight = ((bool)(resources.GetObject("progressBarMarquee.Properties.AutoHeight")));
      // 
      // statusLabel
      // 
      resources.ApplyResources(statusLabel, "statusLabel");
      statusLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("statusLabel.Appearance.Font")));
      statusLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("statusLabel.Appearance.GradientMode")));
      statusLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("statusLabel.Appearance.Image")));
      statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
      statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      statusLabel.Name = "statusLabel";
      // 
      // errorOccurredWizardPage
      // 
      resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
      errorOccurredWizardPage.Controls.Add(optionsButton);
      errorOccurredWizardPage.Controls.Add(errorTextMemoEdit);
      errorOccurredWizardPage.Controls.Add(barDockControlLeft);
      errorOccurredWizardPage.Controls.Add(barDockControlRight);
      errorOccurredWizardPage.Controls.Add(barDockControlBottom);
      errorOccurredWizardPage.Controls.Add(barDockControlTop);
      errorOccurredWizardPage.Controls.Add(barDockControl3);
      errorOccurredWizardPage.Controls.Add(barDockControl4);
      errorOccurredWizardPage.Controls.Add(barDockControl2);
      errorOccurredWizardPage.Controls.Add(barDockControl1);
      errorOccurredWizardPage.Controls.Add(barDockControl7);
      errorOccurredWizardPage.Controls.Add(barDockControl8);
      errorOccurredWizardPage.Controls.Add(barDockControl6);
      errorOccurredWizardPage.Controls.Add(barDockControl5);
      errorOccurredWizardPage.Name = "errorOccurredWizardPage";
      // 
      // optionsButton
      // 
      resources.ApplyResources(optionsButton, "optionsButton");
      optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
      optionsButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("optionsButton.Appearance.GradientMode")));
      optionsButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("optionsButton.Appearance.Image")));
      optionsButton.Appearance.Options.UseFont = true;
      optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
      optionsButton.DropDownControl = optionsPopupMenu;
      optionsButton.ImageOptions.Image = null;
      optionsButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopRight;
      optionsButton.Name = "optionsButton";
      // 
      // optionsPopupMenu
      // 
      optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton),
            new DevExpress.XtraBars.LinkPersistInfo(underylingExceptionButton)});
      optionsPopupMenu.Manager = barManager;
      optionsPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode")));
      optionsPopupMenu.MenuAppearance.HeaderItemAppearance.Image = ((System.Drawing.Image)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.Image")));
      optionsPopupMenu.Name = "optionsPopupMenu";
      // 
      // detailedErrorsButton
      // 
      resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
      detailedErrorsButton.Id = 0;
      detailedErrorsButton.ImageIndex = 1;
      detailedErrorsButton.Name = "detailedErrorsButton";
      detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(detailedErrorsButton_ItemClick);
      // 
      // underylingExceptionButton
      // 
      resources.ApplyResources(underylingExceptionButton, "underylingExceptionButton");
      underylingExceptionButton.Id = 1;
      underylingExceptionButton.ImageIndex = 0;
      underylingExceptionButton.Name = "underylingExceptionButton";
      underylingExceptionButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(underylingExceptionButton_ItemClick);
      // 
      // barManager
      // 
      barManager.DockControls.Add(barDockControl5);
      barManager.DockControls.Add(barDockControl6);
      barManager.DockControls.Add(barDockControl7);
      barManager.DockControls.Add(barDockControl8);
      barManager.Form = errorOccurredWizardPage;
      barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            detailedErrorsButton,
            underylingExceptionButton});
      barManager.MaxItemId = 5;
      // 
      // barDockControl5
      // 
      resources.ApplyResources(barDockControl5, "barDockControl5");
      barDockControl5.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl5.Appearance.GradientMode")));
      barDockControl5.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl5.Appearance.Image")));
      barDockControl5.CausesValidation = false;
      // 
      // barDockControl6
      // 
      resources.ApplyResources(barDockControl6, "barDockControl6");
      barDockControl6.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl6.Appearance.GradientMode")));
      barDockControl6.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl6.Appearance.Image")));
      barDockControl6.CausesValidation = false;
      // 
      // barDockControl7
      // 
      resources.ApplyResources(barDockControl7, "barDockControl7");
      barDockControl7.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl7.Appearance.GradientMode")));
      barDockControl7.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl7.Appearance.Image")));
      barDockControl7.CausesValidation = false;
      // 
      // barDockControl8
      // 
      resources.ApplyResources(barDockControl8, "barDockControl8");
      barDockControl8.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl8.Appearance.GradientMode")));
      barDockControl8.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl8.Appearance.Image")));
      barDockControl8.CausesValidation = false;
      // 
      // errorTextMemoEdit
      // 
      resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
      errorTextMemoEdit.Name = "errorTextMemoEdit";
      errorTextMemoEdit.Properties.AccessibleDescription = resources.GetString("errorTextMemoEdit.Properties.AccessibleDescription");
      errorTextMemoEdit.Properties.AccessibleName = resources.GetString("errorTextMemoEdit.Properties.AccessibleName");
      errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
      errorTextMemoEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.GradientMode")));
      errorTextMemoEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Image")));
      errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
      errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
      errorTextMemoEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("errorTextMemoEdit.Properties.NullValuePromptShowForEmptyValue")));
      errorTextMemoEdit.UseOptimizedRendering = true;
      // 
      // barDockControlLeft
      // 
      resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
      barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
      barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
      barDockControlLeft.CausesValidation = false;
      // 
      // barDockControlRight
      // 
      resources.ApplyResources(barDockControlRight, "barDockControlRight");
      barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
      barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
      barDockControlRight.CausesValidation = false;
      // 
      // barDockControlBottom
      // 
      resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
      barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
      barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
      barDockControlBottom.CausesValidation = false;
      // 
      // barDockControlTop
      // 
      resources.ApplyResources(barDockControlTop, "barDockControlTop");
      barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
      barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
      barDockControlTop.CausesValidation = false;
      // 
      // barDockControl3
      // 
      resources.ApplyResources(barDockControl3, "barDockControl3");
      barDockControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl3.Appearance.GradientMode")));
      barDockControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl3.Appearance.Image")));
      barDockControl3.CausesValidation = false;
      // 
      // barDockControl4
      // 
      resources.ApplyResources(barDockControl4, "barDockControl4");
      barDockControl4.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl4.Appearance.GradientMode")));
      barDockControl4.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl4.Appearance.Image")));
      barDockControl4.CausesValidation = false;
      // 
      // barDockControl2
      // 
      resources.ApplyResources(barDockControl2, "barDockControl2");
      barDockControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl2.Appearance.GradientMode")));
      barDockControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl2.Appearance.Image")));
      barDockControl2.CausesValidation = false;
      // 
      // barDockControl1
      // 
      resources.ApplyResources(barDockControl1, "barDockControl1");
      barDockControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl1.Appearance.GradientMode")));
      barDockControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl1.Appearance.Image")));
      barDockControl1.CausesValidation = false;
      // 
      // importBackgroundWorker
      // 
      importBackgroundWorker.WorkerReportsProgress = true;
      importBackgroundWorker.WorkerSupportsCancellation = true;
      importBackgroundWorker.DoWork += importBackgroundWorker_DoWork;
      importBackgroundWorker.ProgressChanged += importBackgroundWorker_ProgressChanged;
      importBackgroundWorker.RunWorkerCompleted += importBackgroundWorker_RunWorkerCompleted;
      // 
      // panelControl1
      // 
      resources.ApplyResources(panelControl1, "panelControl1");
      panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
      panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
      panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
      panelControl1.Appearance.Options.UseBackColor = true;
      panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      panelControl1.Controls.Add(wizardControl);
      panelControl1.Name = "panelControl1";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      Appearance.Font = ((System.Drawing.Font)(resources.GetObject("PrepareWordDocumentWizardForm.Appearance.Font")));
      Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("PrepareWordDocumentWizardForm.Appearance.GradientMode")));
      Appearance.Image = ((System.Drawing.Image)(resources.GetObject("PrepareWordDocumentWizardForm.Appearance.Image")));
      Appearance.Options.UseFont = true;
      AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(panelControl1);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "PrepareWordDocumentWizardForm";
      ShowInTaskbar = false;
      FormClosing += new System.Windows.Forms.FormClosingEventHandler(PrepareWordDocumentWizardForm_FormClosing);
      Load += new System.EventHandler(PrepareWordDocumentWizardForm_Load);
      ((System.ComponentModel.ISupportInitialize)(wizardControl)).EndInit();
      wizardControl.ResumeLayout(false);
      sourceSelectWizardPage.ResumeLayout(false);
      sourceSelectWizardPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(sourceFilePathTextBox.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(htmlImages)).EndInit();
      successWizardPage.ResumeLayout(false);
      successWizardPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
      processingWizardPage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(progressBarMarquee.Properties)).EndInit();
      errorOccurredWizardPage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(optionsPopupMenu)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(errorTextMemoEdit.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
      panelControl1.ResumeLayout(false);
      ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// Rebuilds each designer page as a table layout, drops page padding, and hooks the events that
    /// requeue font and size metrics.
    /// </summary>
    private void InitializeWordPreparationLayout()
    {
      panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
      FormBorderStyle = FormBorderStyle.Sizable;

      foreach(BaseWizardPage page in wizardControl.Pages)
      {
        page.Padding = Padding.Empty;
      }

      var sourcePage = WizardPageLayout.CreateTable(sourceSelectWizardPage, true);
      WizardPageLayout.AddRow(sourcePage, labelControl14, false);
      WizardPageLayout.AddRow(sourcePage, sourceFilePathTextBox, false);
      var sourceActionButtons = PresetLayout.Actions("wordPreparationSourceActions", buttonBrowseForFile);
      WizardPageLayout.AddRow(sourcePage, sourceActionButtons, false);
      WizardPageLayout.AlignActionsRight(sourceActionButtons);
      sourceFilePathTextBox.Properties.AppearanceReadOnly.BackColor = System.Drawing.SystemColors.Window;
      sourceFilePathTextBox.Properties.AppearanceReadOnly.Options.UseBackColor = true;
      // The hint strip docks to the bottom of the source page and grows with its label; SendToBack
      // puts it first in docking order, so it takes the bottom edge before the filled table lays
      // out.
      var hintStrip = new TablePanel
      {
        Name = "wordPreparationHintStrip",
        Dock = DockStyle.Bottom,
        AutoSize = true,
        AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
        Padding = new Padding(12)
      };
      hintStrip.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
      hintStrip.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
      sourceSelectWizardPage.Controls.Add(hintStrip);
      hintStrip.SendToBack();
      WizardPageLayout.AddRow(hintStrip, myLabelControl1, false);
      DialogTableLayout.KeepLabelHeightsCurrent(hintStrip, myLabelControl1);

      var processingPage = WizardPageLayout.CreateTable(processingWizardPage, true);
      WizardPageLayout.AddRow(processingPage, progressBarMarquee, false);
      WizardPageLayout.AddRow(processingPage, statusLabel, false);

      var errorPage = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
      WizardPageLayout.AddRow(errorPage, errorTextMemoEdit, true);
      errorTextMemoEdit.Properties.ReadOnly = true;
      WizardPageLayout.AddRow(errorPage, PresetLayout.Actions("wordPreparationErrorActions", optionsButton), false);

      var successPage = WizardPageLayout.CreateTable(successWizardPage, true);
      // Adds an auto-sized column in front, so the picture sits in column 0 and the count label in
      // column 1 of the same row.
      successPage.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
      successPage.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
      WizardPageLayout.PlaceControl(successPage, pictureBox2, 0, 0);
      WizardPageLayout.ConfigurePicture(pictureBox2);
      WizardPageLayout.PlaceControl(successPage, labelSuccessCount, 0, 1);

      FontChanged += (_, _) => QueueWordPreparationMetrics();
      DpiChanged += (_, _) => QueueWordPreparationMetrics();
      Shown += (_, _) => QueueWordPreparationMetrics();
      wizardControl.SelectedPageChanged += (_, _) => QueueWordPreparationMetrics();
    }

    /// <summary>
    /// BeginInvoke needs a window handle, hence the IsHandleCreated check; the flag is cleared at
    /// the start of the callback, so an event arriving during the pass queues a new one.
    /// </summary>
    private void QueueWordPreparationMetrics()
    {
      if(_wordPreparationMetricsQueued || !IsHandleCreated || IsDisposed || Disposing) return;

      _wordPreparationMetricsQueued = true;
      BeginInvoke(new Action(() =>
      {
        _wordPreparationMetricsQueued = false;
        // A hidden form is skipped; the Shown event queues another pass once it becomes visible.
        if(IsDisposed || Disposing || !Visible) return;

        ApplyWordPreparationControlMetrics(panelControl1);
        // Minimum heights are the larger of a scaled logical size and font lines: at 144 DPI, 40
        // logical pixels scale to 60, and with a 23-pixel font two lines give 46, so 60 wins.
        sourceFilePathTextBox.MinimumSize = new System.Drawing.Size(0, Math.Max(LogicalToDeviceUnits(40), Font.Height * 2));
        progressBarMarquee.MinimumSize = new System.Drawing.Size(0, Math.Max(LogicalToDeviceUnits(24), Font.Height));
        // Sizes the form so it is at least large enough for its content, using 549×454 as the
        // design-time base.
        DialogMinimum.Fit(this, typeof(PrepareWordDocumentWizardForm), new System.Drawing.Size(549, 454), 0, 0);
      }));
    }

    /// <summary>
    /// Walks the control tree depth-first and copies the form font onto every control; DevExpress
    /// editors, labels and buttons also need UseFont set, so their appearance font takes effect.
    /// </summary>
    private void ApplyWordPreparationControlMetrics(Control parent)
    {
      foreach(Control control in parent.Controls)
      {
        control.Font = Font;
        if(control is DevExpress.XtraEditors.BaseEdit edit)
        {
          edit.Properties.Appearance.Font = Font;
          edit.Properties.Appearance.Options.UseFont = true;
        }
        if(control is DevExpress.XtraEditors.LabelControl label)
        {
          label.Appearance.Font = Font;
          label.Appearance.Options.UseFont = true;
        }
        if(control is DevExpress.XtraEditors.SimpleButton button)
        {
          button.Appearance.Font = Font;
          button.Appearance.Options.UseFont = true;
        }
        ApplyWordPreparationControlMetrics(control);
      }
    }

    /// <summary>
    /// Completion of the worker is delivered on the UI thread, so the wait loop pumps messages with
    /// DoEvents every 200 ms; blocking without pumping could keep IsBusy true forever. Cancellation
    /// takes effect only when the controller checks its cancelable.
    /// </summary>
    private void checkStopProcessingBackgroundWorker()
    {
      if(importBackgroundWorker.IsBusy)
      {
        importBackgroundWorker.CancelAsync();
        while(importBackgroundWorker.IsBusy)
        {
          Thread.Sleep(200);
          Application.DoEvents();
        }
      }
    }

    private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
    {
      // The page switches before the work starts, so the processing page is visible while the
      // worker runs; Handled stops the wizard's own navigation.
      if(e.Page == sourceSelectWizardPage)
      {
        e.Handled = true;
        wizardControl.SelectedPage = processingWizardPage;
        coreProcessImport();
      }
    }

    private void coreProcessImport()
    {
      var preparationInfo = new WordDocumentPreparationInformation()
      {
        WordDocumentFilePath = sourceFilePathTextBox.Text.Trim()
      };

      // Next and Back are hidden on the processing page, so the UI cannot start a second run while
      // this one is busy.
      importBackgroundWorker.RunWorkerAsync(preparationInfo);
    }

    private void importBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      var arg = (WordDocumentPreparationInformation)e.Argument;

      // Runs off the UI thread; the cancelable wraps the worker so the controller can see
      // CancelAsync, and any exception thrown here reaches RunWorkerCompleted as e.Error.
      var cntrl = new WordDocumentPreparationController(MainHost.Current.CurrentProject, CancelHelper.ToCancelable(importBackgroundWorker));
      _importResult = cntrl.Prepare(arg);
    }

    private void importBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // A null, empty or non-string UserState hides the status label and clears its text.
      string info = e.UserState as string;

      if(String.IsNullOrEmpty(info))
      {
        statusLabel.Visible = false;
        statusLabel.Text = String.Empty;
      }
      else
      {
        statusLabel.Visible = true;
        statusLabel.Text = info;
      }
    }

    private void importBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // Cancellation may arrive as the worker's Cancelled flag or as an OperationCanceledException
      // from the controller; both close the dialog with Cancel.
      if(e.Cancelled || (e.Error is OperationCanceledException))
      {
        DialogResult = DialogResult.Cancel;
        Close();
        return;
      }

      if(e.Error != null)
      {
        _exception = e.Error;

        errorTextMemoEdit.Text = LoggerExtensions.GetMessageIntelligent(e.Error);

        _backWizardPageAfterError = null;

        wizardControl.SelectedPage = errorOccurredWizardPage;

        UpdateUI();
      }
      else
      {
        // A count of zero or less shows the no-items text, a warning picture and the Finished
        // title; otherwise only the picture is restored and the label keeps its text.
        if(_importResult.ProcessedItemCount <= 0)
        {
          labelSuccessCount.Text = Resources.NoProcessableItemsFound;
          WizardPageLayout.SetWarningPicture(pictureBox2);
          successWizardPage.Text = Resources.Finished;
        }
        else
        {
          WizardPageLayout.RestorePicture(pictureBox2);
        }
        wizardControl.SelectedPage = successWizardPage;
        UpdateUI();
      }
    }

    /// <summary>
    /// On the processing page the user must confirm. Yes stops the worker, and its completion then
    /// closes the form with Cancel. On the success page the click acts as Close and returns OK, and
    /// other pages close with Cancel.
    /// </summary>
    private void wizardControl_CancelClick(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if(wizardControl.SelectedPage == processingWizardPage)
      {
        if(MyMessageBox.Show(new MyMessageBoxInformation()
        {
          Owner = this,
          Text = Resources.SR_ConfirmCancelCopying,
          Caption = AppVersionInfo.AppName,
          Buttons = MessageBoxButtons.YesNo,
          Icon = MessageBoxIcon.Question,
          DefaultButton = MessageBoxDefaultButton.Button2
        }) == DialogResult.Yes)
        {
          checkStopProcessingBackgroundWorker();
        }
        else
        {
          e.Cancel = true;
          // Resetting DialogResult to None keeps a modal form open after a declined confirmation.
          DialogResult = DialogResult.None;
        }
      }
      else if(wizardControl.SelectedPage == successWizardPage)
      {
        // Cancelling the event suppresses the wizard's own cancel handling, so the explicit OK
        // result set next is kept.
        e.Cancel = true;
        DialogResult = DialogResult.OK;
        Close();
      }
      else
      {
        DialogResult = DialogResult.Cancel;
        Close();
      }

      UpdateUI();
    }

  }
}
