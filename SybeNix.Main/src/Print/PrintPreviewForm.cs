/*
 * Shows a modal window that renders a generated HTML document in an embedded browser and lets the
 * user refresh it, save it as a PDF, or mail it as a PDF attachment. When the form is first shown,
 * the refresh handler runs and asks PrintInformation to run the generator and navigate the browser
 * to the resulting URL. PDF export goes through doGeneratePdfFile, which sets the shared
 * _exporting flag so that refresh, a second export and closing are all blocked until the export
 * ends. UpdateExportState copies that flag and the browser's loaded state onto the buttons. DPI,
 * font, size and show events are merged into one queued layout pass through _printMetricsQueued.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.AppHost;
using SybeNix.Main.EMail;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Main;
using SybeNix.Main.Project.Settings;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeClientServerShared.Helpers;

namespace SybeNix.Main.Print;

public class PrintPreviewForm : ExtendedFormBase
{
    /// <summary>
    /// Holds the generator passed in through SetGenerator and the URL of the last generated
    /// document; each refresh reuses it.
    /// </summary>
    private readonly PrintInformation _info = new();
    /// <summary>
    /// True while a PDF export is awaiting the browser; closing, refresh and export all check it.
    /// </summary>
    private bool _exporting;
    /// <summary>
    /// Set while a layout pass is already posted, so a burst of events leads to only one
    /// BeginInvoke.
    /// </summary>
    private bool _printMetricsQueued;

    private System.ComponentModel.IContainer components = null!;
    private MySimpleButton buttonClose = null!;
    private ExtendedWebBrowserWebView2UserControl webBrowser = null!;
    private DevExpress.Utils.Layout.TablePanel printTablePanel = null!;
    private BarManager barManager = null!;
    private BarDockControl barDockControlTop = null!;
    private BarDockControl barDockControlBottom = null!;
    private BarDockControl barDockControlLeft = null!;
    private BarDockControl barDockControlRight = null!;
    private BarButtonItem buttonSavePdf = null!;
    private PopupMenu printPopupMenu = null!;
    private BarButtonItem buttonRefresh = null!;
    private MyDropDownButton buttonNew = null!;
    private BarButtonItem buttonMail = null!;
    private FormBottomPanel formBottomPanel1 = null!;

    public PrintPreviewForm()
    {
        InitializeComponent();
        InitializePrintLayout();

        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            // 1. There is no print preview in WebView2;
            // 2. WebView2 printing stopped working as of 2021-09-15.
            webBrowser.AllowPrint = false;
            // Save and mail depend on whether the browser holds a printable document, so the
            // buttons are re-evaluated whenever its view changes.
            webBrowser.ViewStateChanged += (object _, EventArgs _) => UpdateExportState();

            //
            // Check rights
            //
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonMail, GuiElement.MailSendButton);
            // Sets the initial button state before any document has been loaded.
            UpdateExportState();
        }
    }

    /// <summary>
    /// Must be called before the form is shown, because Shown starts generation; with no generator,
    /// a refresh does nothing.
    /// </summary>
    public void SetGenerator(HtmlFileGenerator generator)
    {
        _info.Generator = generator;
    }

    private void PrintPreviewForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Closing is refused while an export runs; buttonClose is disabled then, and this also
        // blocks other ways of closing.
        if (_exporting)
        {
            e.Cancel = true;
            return;
        }

        // Window placement is saved only when the close actually goes ahead.
        WinFormsPersistanceHelper.SaveState(this);
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        webBrowser.UpdateUI();
        UpdateExportState();
    }

    private void PrintPreviewForm_Load(object sender, EventArgs e)
    {
        RestoreInformation par = new()
        {
            SuggestZoomPercent = 70,
            RespectWindowRatio = false
        };
        RestoreResult res = WinFormsPersistanceHelper.RestoreState(this, par);
        // When no saved placement moved the form, it is centred instead.
        if (!res.DidMoveForm)
        {
            CenterToScreen();
        }

        UpdateUI();
    }

    private void PrintPreviewForm_Shown(object sender, EventArgs e)
    {
        // Generates the first document once the form is visible; passing null is harmless because
        // the handler ignores both arguments.
        buttonRefresh_ItemClick(null, null);
    }

    #region Handling button events

    /// <summary>
    /// The PDF is written to a temporary path named after the current time and then handed to the
    /// mail controller.
    /// </summary>
    private async void buttonMail_ItemClick(object sender, ItemClickEventArgs e)
    {
        using ZetaTemporaryFileCreator tfc = new(".pdf", PrintingHelper.CurrentDateAsFileName);
        await doGeneratePdfFile(tfc.FilePath);

        EMailSendingHighLevelController.SendEMail(this, tfc.FilePath);
    }

    private async void buttonSavePdf_ItemClick(object sender, ItemClickEventArgs e)
    {
        using SaveFileDialog dialog = new()
        {
            AddExtension = true,
            DefaultExt = ".pdf",
            DereferenceLinks = true,
            FileName = PrintingHelper.CurrentDateAsFileName + ".pdf",
            ValidateNames = true,
            OverwritePrompt = true
        };
        // The last used folder, or Documents by default, is preselected only if it still exists.
        string? folderPath = PrintingHelper.InitialStoreFolderPath;
        if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
        {
            dialog.InitialDirectory = folderPath;
        }

        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            await doGeneratePdfFile(dialog.FileName);
            // The folder is remembered only after a successful export, because an exception from
            // the await skips this line.
            PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(dialog.FileName);

            if (MainHost.Current.Options.OpenExportDocumentsAfterExporting)
            {
                MainHost.Current.ShellExecute(dialog.FileName);
            }
        }
    }

    private async Task doGeneratePdfFile(string pdfFilePath)
    {
        // A second export started while one is running is rejected with an exception, not queued.
        if (_exporting)
        {
            throw new InvalidOperationException(DesktopPreviewText.Get("PrintUnavailable"));
        }

        // The flag is set and the buttons are locked before the await, so the UI is blocked from
        // the first moment.
        _exporting = true;
        UpdateExportState();
        try
        {
            await webBrowser.ExportLoadedViewToPdfAsync(pdfFilePath);
        }
        finally
        {
            _exporting = false;
            // The form may have been disposed while the export was awaited, so the button update
            // is skipped in that case.
            if (!IsDisposed)
            {
                UpdateExportState();
            }
        }
    }

    private void UpdateExportState()
    {
        // Save and mail need both no running export and a loaded printable document; refresh and
        // close need only no running export.
        buttonSavePdf.Enabled = buttonMail.Enabled = !_exporting && webBrowser.HasLoadedPrintableDocument;
        buttonRefresh.Enabled = buttonClose.Enabled = !_exporting;
    }

    private void buttonRefresh_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Refresh is ignored during an export so that the browser does not navigate away from the
        // view being exported.
        if (_exporting)
        {
            return;
        }

        _info.GenerateDocument(webBrowser);
    }

    #endregion

    #region Constructor/destructor

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    /// <summary>
    /// Builds the controls from resources; the drop-down of buttonNew holds save, mail and refresh,
    /// with refresh starting a new group.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new(typeof(PrintPreviewForm));
        buttonClose = new MySimpleButton();
        webBrowser = new ExtendedWebBrowserWebView2UserControl();
        buttonNew = new MyDropDownButton();
        printPopupMenu = new PopupMenu(components);
        buttonSavePdf = new BarButtonItem();
        buttonMail = new BarButtonItem();
        buttonRefresh = new BarButtonItem();
        barManager = new BarManager(components);
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        formBottomPanel1 = new FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)printPopupMenu).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();

        resources.ApplyResources(buttonClose, "buttonClose");
        buttonClose.Appearance.Font = (Font)resources.GetObject("buttonClose.Appearance.Font");
        buttonClose.Appearance.Options.UseFont = true;
        buttonClose.DialogResult = DialogResult.Cancel;
        buttonClose.Name = "buttonClose";
        buttonClose.WantDrawFocusRectangle = true;

        webBrowser.AllowPrint = false;
        webBrowser.Appearance.Font = (Font)resources.GetObject("webBrowser.Appearance.Font");
        webBrowser.Appearance.Options.UseFont = true;
        resources.ApplyResources(webBrowser, "webBrowser");
        webBrowser.Name = "webBrowser";
        webBrowser.WebBrowserShortcutsEnabled = true;

        resources.ApplyResources(buttonNew, "buttonNew");
        buttonNew.Appearance.Font = (Font)resources.GetObject("buttonNew.Appearance.Font");
        buttonNew.Appearance.Options.UseFont = true;
        buttonNew.DropDownArrowStyle = DropDownArrowStyle.Default;
        buttonNew.DropDownControl = printPopupMenu;
        buttonNew.ImageOptions.Image = null;
        buttonNew.ImageOptions.Location = ImageLocation.TopRight;
        buttonNew.MenuManager = barManager;
        buttonNew.Name = "buttonNew";

        printPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[]
        {
            new LinkPersistInfo(buttonSavePdf),
            new LinkPersistInfo(buttonMail),
            new LinkPersistInfo(buttonRefresh, true)
        });
        printPopupMenu.Manager = barManager;
        printPopupMenu.Name = "printPopupMenu";

        resources.ApplyResources(buttonSavePdf, "buttonSavePdf");
        buttonSavePdf.Id = 0;
        buttonSavePdf.Name = "buttonSavePdf";
        buttonSavePdf.ItemClick += buttonSavePdf_ItemClick;

        resources.ApplyResources(buttonMail, "buttonMail");
        buttonMail.Id = 5;
        buttonMail.ImageOptions.Image = null;
        buttonMail.ImageOptions.SvgImage = ModernActionIcons.Vector("mail", false);
        buttonMail.ImageOptions.SvgImageSize = new Size(16, 16);
        buttonMail.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
        buttonMail.Name = "buttonMail";
        buttonMail.ItemClick += buttonMail_ItemClick;

        resources.ApplyResources(buttonRefresh, "buttonRefresh");
        buttonRefresh.Id = 4;
        buttonRefresh.Name = "buttonRefresh";
        buttonRefresh.ItemClick += buttonRefresh_ItemClick;

        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new BarItem[] { buttonSavePdf, buttonRefresh, buttonMail });
        barManager.MaxItemId = 6;

        barDockControlTop.CausesValidation = false;
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Manager = barManager;

        barDockControlBottom.CausesValidation = false;
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Manager = barManager;

        barDockControlLeft.CausesValidation = false;
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Manager = barManager;

        barDockControlRight.CausesValidation = false;
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Manager = barManager;

        formBottomPanel1.Controls.Add(buttonNew);
        formBottomPanel1.Controls.Add(buttonClose);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";

        AcceptButton = buttonClose;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonClose;
        resources.ApplyResources(this, "$this");
        Controls.Add(webBrowser);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PrintPreviewForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        SizeGripStyle = SizeGripStyle.Show;
        FormClosing += PrintPreviewForm_FormClosing;
        Load += PrintPreviewForm_Load;
        Shown += PrintPreviewForm_Shown;
        ((System.ComponentModel.ISupportInitialize)printPopupMenu).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Footer table created by PresetLayout.Footer, kept so that each layout pass can lay it out
    /// again.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel _printFooterTable = null!;

    /// <summary>
    /// Runs after InitializeComponent and overrides some of its settings, such as the hidden
    /// drop-down arrow and the client size, while wrapping the browser in a content table.
    /// </summary>
    private void InitializePrintLayout()
    {
        printTablePanel = PresetLayout.Content(this, nameof(printTablePanel));
        PresetLayout.Row(printTablePanel, webBrowser);
        PresetLayout.Footer(
            formBottomPanel1,
            new DevExpress.XtraEditors.SimpleButton[] { buttonClose, buttonNew });
        // Single throws unless the footer panel holds exactly one TablePanel.
        _printFooterTable = formBottomPanel1.Controls.OfType<DevExpress.Utils.Layout.TablePanel>().Single();
        printTablePanel.BringToFront();
        printTablePanel.TabIndex = 0;
        webBrowser.TabIndex = 0;
        buttonNew.TabIndex = 0;
        buttonClose.TabIndex = 1;
        AcceptButton = CancelButton = buttonClose;
        buttonNew.ImageOptions.Image = null;
        buttonNew.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
        // 860x680 logical pixels scaled to the current DPI; at 150% this gives 1290x1020.
        ClientSize = LogicalToDeviceUnits(new Size(860, 680));
        // All four events lead into the same merged layout pass.
        DpiChanged += (_, _) => QueuePrintMetrics();
        FontChanged += (_, _) => QueuePrintMetrics();
        Shown += (_, _) => QueuePrintMetrics();
        SizeChanged += (_, _) => QueuePrintMetrics();
    }

    private void QueuePrintMetrics()
    {
        // Skips the call if a pass is already pending, if no handle exists yet (BeginInvoke needs
        // one), or if the form is going away.
        if (_printMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
        {
            return;
        }

        _printMetricsQueued = true;
        // Deferred to the message loop, so repeated events such as those during a resize collapse
        // into a single pass.
        BeginInvoke(() =>
        {
            try
            {
                // Checked again because the form can be disposed between queuing the pass and
                // running it.
                if (IsDisposed || Disposing)
                {
                    return;
                }

                foreach (DevExpress.XtraEditors.SimpleButton button in new DevExpress.XtraEditors.SimpleButton[] { buttonNew, buttonClose })
                {
                    button.Font = button.Appearance.Font = Font;
                    button.Appearance.Options.UseFont = true;
                    // Scales with DPI; at 200% the minimum becomes 150x56.
                    button.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
                    button.Padding = new Padding(
                        LogicalToDeviceUnits(12),
                        LogicalToDeviceUnits(4),
                        LogicalToDeviceUnits(12),
                        LogicalToDeviceUnits(4));
                    button.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), 0);
                }

                // Bar items keep a separate appearance for each state, so every state is set to
                // follow the form font.
                foreach (BarButtonItem item in new[] { buttonSavePdf, buttonMail, buttonRefresh })
                {
                    foreach (DevExpress.Utils.AppearanceObject appearance in new[]
                    {
                        item.ItemAppearance.Normal,
                        item.ItemAppearance.Hovered,
                        item.ItemAppearance.Pressed,
                        item.ItemAppearance.Disabled
                    })
                    {
                        appearance.Font = Font;
                        appearance.Options.UseFont = true;
                    }
                }

                formBottomPanel1.NormalizeFooterLayout();
                _printFooterTable.PerformLayout();
                // Keeps at least 400x300 logical pixels of client area in addition to the footer
                // height.
                MinimumSize = SizeFromClientSize(new Size(
                    LogicalToDeviceUnits(400),
                    LogicalToDeviceUnits(300) + formBottomPanel1.Height));
                if (Visible && WindowState == FormWindowState.Normal)
                {
                    Rectangle work = Screen.FromControl(this).WorkingArea;
                    // First shrinks the form to fit the working area, then clamps its position;
                    // Math.Max keeps the upper bound from falling below the lower one. For
                    // example, with a working area from 0 to 1920, Width 800 and Left 1500, Left
                    // is clamped to 1120.
                    if (Width > work.Width || Height > work.Height)
                    {
                        Size = new Size(Math.Min(Width, work.Width), Math.Min(Height, work.Height));
                    }

                    Location = new Point(
                        Math.Clamp(Left, work.Left, Math.Max(work.Left, work.Right - Width)),
                        Math.Clamp(Top, work.Top, Math.Max(work.Top, work.Bottom - Height)));
                }
            }
            finally
            {
                // Reset in finally so that an exception in one pass does not block all later
                // passes.
                _printMetricsQueued = false;
            }
        });
    }
}
