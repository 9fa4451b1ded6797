/*
 * Shows a modal update notice whose upper area displays an update information page in WebView2 and
 * whose footer holds OK (returns Yes) and Cancel. ShowAsMessageBox stores the check result before
 * Load runs. Load first sizes the footer and window for the current DPI and font, then checks the
 * information URL. If the URL is usable, it initializes the browser once and navigates to it. A
 * bad URL, an initialization exception, or a failed or 400+ navigation replaces the browser with a
 * localized text label. Pages reach the form through a host object exposed as window.external.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.WebAccess.BackendContracts;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Updating.Program;

/// <summary>Presents the compact native update notice around a browser-rendered announcement.</summary>
public partial class UpdateAvailableMessageBoxForm : ExtendedFormBase
{
    /// <summary>
    /// Starts as an empty result so a directly constructed form has one; ShowAsMessageBox replaces
    /// it before Load reads it.
    /// </summary>
    private UpdatePresentCheckResult _result = new();
    /// <summary>
    /// Keeps InitializeWebViewAsync from wiring handlers, settings and the host object a second
    /// time.
    /// </summary>
    private bool _webViewInitialized;
    /// <summary>
    /// Created on the first layout pass and reused by later DPI or font changes.
    /// </summary>
    private Action _remeasureUpdateFooter;
    
    /// <summary>
    /// Runs in every new document before its own scripts. It maps both casings of Close and OpenUrl
    /// on window.external to synchronous calls on the host object registered as "scriptTarget".
    /// </summary>
    private const string ExternalShimScript = """
        (() => {
            const target = chrome.webview.hostObjects.sync.scriptTarget;
            window.external = {
                Close: () => target.Close(),
                close: () => target.Close(),
                OpenUrl: url => target.OpenUrl(url),
                openUrl: url => target.OpenUrl(url)
            };
        })();
        """;
    
    /// <summary>Initializes the update notice and its embedded information browser.</summary>
    public UpdateAvailableMessageBoxForm()
    {
        InitializeComponent();
        // WebView2 creation properties only take effect before EnsureCoreWebView2Async, which is
        // first called from Load.
        WebView2RuntimeHelper.ConfigureCreationProperties(this.webBrowser);
        EmbeddedBrowserTheme.Bind(this, this.webBrowser, disableNavigationIcons: false);
    }
    
    internal static DialogResult ShowAsMessageBox(IWin32Window owner, UpdatePresentCheckResult result)
    {
        // The initializer sets _result before ShowDialog raises Load, and the using disposes the
        // form once the dialog closes.
        using var form = new UpdateAvailableMessageBoxForm { _result = result };
        return form.ShowDialog(owner);
    }

    /// <inheritdoc />
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        // With a handle, relayout is queued so it runs after base scaling finishes; without one
        // BeginInvoke would throw, so it runs directly.
        if (this.IsHandleCreated)
            this.BeginInvoke(ApplyUpdateLayoutMetrics);
        else
            ApplyUpdateLayoutMetrics();
    }

    /// <inheritdoc />
    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        // Font changes can arrive during InitializeComponent before the footer exists, so they are
        // skipped until then.
        if (this.formBottomPanel1 is not null)
            ApplyUpdateLayoutMetrics();
    }

    private void ApplyUpdateLayoutMetrics()
    {
        if (this.formBottomPanel1 is null || this.footerTablePanel is null)
            return;

        // Setting both fonts makes button measurement use the form's current font.
        foreach (var button in new[] { this.buttonOK, this.buttonCancel })
            button.Font = button.Appearance.Font = this.Font;

        // The measuring delegate is bound only once; ??= keeps the first one.
        this._remeasureUpdateFooter ??= ResourceButtonSizes.Bind(
            typeof(UpdateAvailableMessageBoxForm),
            new DevExpress.XtraEditors.SimpleButton[] { this.buttonOK, this.buttonCancel },
            false,
            false);
        this._remeasureUpdateFooter();

        this.formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(15));
        // Logical 96-dpi values are scaled, so at 150% scaling this 6 becomes 9 pixels.
        this.buttonOK.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), 0);
        this.buttonCancel.Margin = Padding.Empty;
        this.footerTablePanel.PerformLayout();
        this.formBottomPanel1.PerformLayout();
        // A 28-pixel button plus 30 pixels of padding at 96 dpi gives exactly the 58 minimum;
        // taller buttons grow the footer.
        var bottomPanelHeight = Math.Max(
            LogicalToDeviceUnits(58),
            this.buttonOK.Height + this.formBottomPanel1.Padding.Vertical);
        this.formBottomPanel1.Height = bottomPanelHeight;

        var minimumSize = DialogTableLayout.ResourceClientDevice(
            this,
            typeof(UpdateAvailableMessageBoxForm),
            new Size(522, 397));
        // The resource minimum is widened only when both buttons, the footer padding and a 24-unit
        // gap would not fit.
        var width = Math.Max(minimumSize.Width,
            this.buttonOK.Width
            + this.buttonCancel.Width
            + this.formBottomPanel1.Padding.Horizontal
            + LogicalToDeviceUnits(24));
        // Leaves at least 240 logical units above the footer for the browser or the fallback text.
        var height = Math.Max(minimumSize.Height, bottomPanelHeight + LogicalToDeviceUnits(240));
        // Clears limits left by an earlier pass so they cannot clamp the new ClientSize, then
        // fixes the resulting outer size as the minimum.
        this.MinimumSize = this.MaximumSize = Size.Empty;
        this.ClientSize = new Size(width, height);
        this.MinimumSize = new Size(this.Width, this.Height);
    }

    private async void UpdateAvailableMessageBoxForm_Load(object sender, EventArgs e)
    {
        ApplyUpdateLayoutMetrics();
        // Centering follows the sizing so it uses the final window size.
        this.CenterToParent();
        // Only absolute http and https addresses are loaded; null, relative or other schemes show
        // the fallback without creating WebView2.
        var informationUriSupported = Uri.TryCreate(
                this._result.UpdateInformationUrl,
                UriKind.Absolute,
                out var informationUri) &&
            informationUri.Scheme is "https" or "http";

        if (!informationUriSupported)
        {
            ShowUpdateInformationFallback();
            return;
        }

        try
        {
            await InitializeWebViewAsync();
            // The form may have closed during the await, so CoreWebView2 is touched only while it
            // is alive.
            if (!IsDisposed && !Disposing)
            {
                var coreWebView = this.webBrowser.CoreWebView2;
                // Sends the current UI culture name, for example de-DE, as Accept-Language.
                var request = coreWebView.Environment.CreateWebResourceRequest(
                    informationUri.AbsoluteUri,
                    "GET",
                    null,
                    "Accept-Language: " + CultureInfo.CurrentUICulture.Name);
                coreWebView.NavigateWithWebResourceRequest(request);
            }
        }
        catch (Exception exception)
        {
            // Any failure in initialization or navigation is logged, and the fallback text appears
            // while the form still exists.
            LogCentral.Current.Warn(
                exception,
                "Unable to initialize the update information browser.");
            if (!IsDisposed && !Disposing)
                ShowUpdateInformationFallback();
        }
    }
    
    private async Task InitializeWebViewAsync()
    {
        if (this._webViewInitialized)
            return;
        
        await this.webBrowser.EnsureCoreWebView2Async();
        EmbeddedBrowserTheme.Apply(this.webBrowser);
        // Subscribed before the first navigation so its outcome is seen.
        this.webBrowser.CoreWebView2.NavigationCompleted += UpdateInformationNavigationCompleted;
        this.webBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        this.webBrowser.CoreWebView2.Settings.AreDevToolsEnabled = false;
        this.webBrowser.CoreWebView2.Settings.IsStatusBarEnabled = false;
        // Blocks new browser windows and passes their address to OpenExternalUrl, which filters
        // schemes.
        this.webBrowser.CoreWebView2.NewWindowRequested += (_, args) =>
        {
            args.Handled = true;
            OpenExternalUrl(args.Uri);
        };
        // Registered before the shim is added, since the shim reads it at document creation.
        this.webBrowser.CoreWebView2.AddHostObjectToScript(
            "scriptTarget",
            new ScriptTarget(this));
        await this.webBrowser.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
            ExternalShimScript);
        this._webViewInitialized = true;
    }

    /// <summary>
    /// COM-visible with a dual interface so WebView2 can expose it to script. It closes the owning
    /// form or opens filtered links for the page.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ScriptTarget
    {
        public ScriptTarget(Form form)
        {
            Form = form;
        }

        public Form Form { get; }

        [ComVisible(true)]
        public void Close()
        {
            Form.Close();
        }

        [ComVisible(true)]
        public void OpenUrl(string url)
        {
            OpenExternalUrl(url);
        }
    }

    private void UpdateAvailableMessageBoxForm_Shown(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Accepts only absolute http, https or mailto addresses and silently ignores the rest; the
    /// shell opens them with the default handler. It is static so ScriptTarget can call it.
    /// </summary>
    private static void OpenExternalUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return;

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
            uri.Scheme is not ("https" or "http" or "mailto"))
            return;

        Process.Start(new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        });
    }

    /// <summary>
    /// Releases managed resources used by this form.
    /// </summary>
    /// <param name="disposing">
    /// <see langword="true"/> releases managed and unmanaged resources.
    /// <see langword="false"/> releases unmanaged resources only.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();
        base.Dispose(disposing);
    }

    private IContainer? components = null;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    private Microsoft.Web.WebView2.WinForms.WebView2 webBrowser;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private DevExpress.Utils.Layout.TablePanel footerTablePanel;
    /// <summary>
    /// Null until the fallback is first shown; being non-null also marks the fallback as active.
    /// </summary>
    private DevExpress.XtraEditors.LabelControl? _updateInformationFallback;
    
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateAvailableMessageBoxForm));
            webBrowser = new Microsoft.Web.WebView2.WinForms.WebView2();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)webBrowser).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            //
            // webBrowser
            //
            webBrowser.AllowExternalDrop = false;
            webBrowser.CreationProperties = null;
            webBrowser.DefaultBackgroundColor = System.Drawing.Color.White;
            resources.ApplyResources(webBrowser, "webBrowser");
            webBrowser.Name = "webBrowser";
            webBrowser.TabStop = false;
            webBrowser.ZoomFactor = 1D;
            //
            // buttonCancel
            //
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            //
            // buttonOK
            //
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.Yes;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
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
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Manager = barManager;
            //
            // barDockControlBottom
            //
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Manager = barManager;
            //
            // barDockControlLeft
            //
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Manager = barManager;
            //
            // barDockControlRight
            //
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Manager = barManager;
            //
            // buttonMenuImport
            //
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.Name = "buttonMenuImport";
            //
            // buttonMenuLink
            //
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.Name = "buttonMenuLink";
            //
            // formBottomPanel1
            //
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            //
            // UpdateAvailableMessageBoxForm
            //
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(webBrowser);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UpdateAvailableMessageBoxForm";
            ShowInTaskbar = false;
            Load += UpdateAvailableMessageBoxForm_Load;
            Shown += UpdateAvailableMessageBoxForm_Shown;
            ((System.ComponentModel.ISupportInitialize)webBrowser).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            //
            // footerTablePanel
            //
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetColumn(this.buttonOK, 1);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.buttonOK.AutoSize = true;
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonOK.Dock = DockStyle.Fill;
            this.buttonOK.Margin = new Padding(3);
            this.buttonOK.TabIndex = 0;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonCancel.Dock = DockStyle.Fill;
            this.buttonCancel.Margin = new Padding(3);
            this.buttonCancel.TabIndex = 1;
            this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Dock = DockStyle.Top;
            
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new Padding(12);
            
            this.MinimumSize = new Size(522, 0);
            
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();

        AcceptButton = this.buttonOK;
        CancelButton = this.buttonCancel;
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion

    private void UpdateInformationNavigationCompleted(
        object sender,
        CoreWebView2NavigationCompletedEventArgs args)
    {
        // Once the fallback is showing, later navigation results are ignored.
        if (IsDisposed || Disposing || this._updateInformationFallback is not null)
            return;

        // A page that loads but answers 404 still counts as a failure, because any status of 400
        // or above triggers the fallback.
        if (!args.IsSuccess || args.HttpStatusCode >= 400)
        {
            LogCentral.Current.Warn(
                $"Update information navigation failed (HTTP {args.HttpStatusCode}, {args.WebErrorStatus}).");
            ShowUpdateInformationFallback();
        }
    }

    private void ShowUpdateInformationFallback()
    {
        // Repeated failures reuse the label shown first.
        if (this._updateInformationFallback is not null)
            return;

        var resources = new ComponentResourceManager(typeof(UpdateAvailableMessageBoxForm));
        // Used both when the result has no new version and when the assembly reports none.
        var unknownVersion = resources.GetString("Fallback.UnknownVersion");
        // The message format receives the new version first and the running assembly version
        // second. AllowHtmlString is off so the text shows literally.
        this._updateInformationFallback = new DevExpress.XtraEditors.LabelControl
        {
            Name = "updateInformationFallback",
            AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None,
            Dock = DockStyle.Fill,
            Padding = new Padding(LogicalToDeviceUnits(24)),
            AllowHtmlString = false,
            Text = string.Format(
                CultureInfo.CurrentCulture,
                resources.GetString("Fallback.Message"),
                string.IsNullOrWhiteSpace(this._result.NewVersionNumber)
                    ? unknownVersion
                    : this._result.NewVersionNumber,
                typeof(UpdateAvailableMessageBoxForm).Assembly.GetName().Version?.ToString()
                ?? unknownVersion)
        };
        this._updateInformationFallback.Appearance.TextOptions.WordWrap =
            DevExpress.Utils.WordWrap.Wrap;
        this._updateInformationFallback.Appearance.TextOptions.VAlignment =
            DevExpress.Utils.VertAlignment.Center;
        // BringToFront makes the label dock last, so Fill takes only the space left by the footer
        // and bar docks.
        this.webBrowser.Visible = false;
        Controls.Add(this._updateInformationFallback);
        this._updateInformationFallback.BringToFront();
    }
}
