/*
 * A dialog that shows an HTML fragment in WebView2, with a close button in a footer. `SetText`
 * wraps the fragment in a full styled document and keeps it as pending. Navigation waits until
 * WebView2 is initialized, either at once or after `Load` awaits initialization. Initialization
 * turns off the browser's context menu, dev tools and status bar, sends navigations and new-window
 * requests through a shared helper, and closes on Escape. Font, DPI, show and size changes are
 * merged into one posted callback. That callback sizes the button, sets the zoom and minimum size,
 * and keeps the window on screen.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Helper.MultiLineEditors.Markdown;

public class MarkdownEditorControlPreviewForm : ExtendedFormBase
{
    /// <summary>
    /// Becomes true only after every WebView2 handler is attached; until then
    /// `NavigateToPendingUrl` does nothing.
    /// </summary>
    private bool _webViewInitialized;
    /// <summary>
    /// Each `SetText` overwrites this, so calls made before initialization show only the last
    /// document.
    /// </summary>
    private string? _pendingHtml;
    /// <summary>
    /// The stored task is reused, so initialization starts only once.
    /// </summary>
    private Task? _initializationTask;

    private System.ComponentModel.IContainer components = null!;
    private Microsoft.Web.WebView2.WinForms.WebView2 webBrowser = null!;
    private DevExpress.Utils.Layout.TablePanel previewTablePanel = null!;
    private DevExpress.XtraBars.BarManager barManager = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlTop = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlRight = null!;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport = null!;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink = null!;

    public MarkdownEditorControlPreviewForm()
    {
        InitializeComponent();
        // Runs before `EnsureCoreWebView2Async`, because WebView2 reads its creation properties
        // when the core is created.
        WebView2RuntimeHelper.ConfigureCreationProperties(webBrowser);
        EmbeddedBrowserTheme.Bind(this, webBrowser, true);
        InitializePreviewLayout();
    }

    public void SetText(string html)
    {
        var document = CreatePreviewDocument(html);
        _pendingHtml = document;

        if (_webViewInitialized)
        {
            NavigateToPendingUrl();
        }
    }

    private async void MarkdownEditorControlPreviewForm_Load(object sender, EventArgs e)
    {
        CenterToParent();
        // After the await, whatever `SetText` stored before or during initialization is shown.
        _initializationTask ??= InitializeWebViewAsync();
        await _initializationTask;
        NavigateToPendingUrl();
    }

    private async Task InitializeWebViewAsync()
    {
        // In design mode the flag stays false, so the form never navigates.
        if (_webViewInitialized || ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            return;
        }

        try
        {
            if (IsDisposed || Disposing)
            {
                return;
            }

            await webBrowser.EnsureCoreWebView2Async();
            EmbeddedBrowserTheme.Apply(webBrowser);
        }
        catch (ObjectDisposedException ex) when (IsDisposed || Disposing)
        {
            LogCentral.Current.LogInfo("Markdown preview closed while WebView2 was initializing.", ex);
            return;
        }
        catch (OperationCanceledException) when (IsDisposed || Disposing)
        {
            return;
        }
        catch (COMException ex) when (ex.ErrorCode == unchecked((int)0x80004004) && (IsDisposed || Disposing))
        {
            LogCentral.Current.LogInfo("Markdown preview WebView2 initialization aborted during disposal.", ex);
            return;
        }

        // Checked again because the form may have closed during the await.
        if (IsDisposed || Disposing)
        {
            return;
        }

        webBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        webBrowser.CoreWebView2.Settings.AreDevToolsEnabled = false;
        webBrowser.CoreWebView2.Settings.IsStatusBarEnabled = false;

        webBrowser.CoreWebView2.NavigationStarting += delegate (object? _, CoreWebView2NavigationStartingEventArgs args)
        {
            // `Cancel` takes the helper's result, so the view navigates only when the helper
            // returns false.
            args.Cancel = EmbeddedBrowserNavigationHelper.CheckHandleAppCommandOrExternalUrl(args.Uri, DesktopViewClient.BackendUrl, false);
        };

        webBrowser.CoreWebView2.NewWindowRequested += delegate (object? _, CoreWebView2NewWindowRequestedEventArgs args)
        {
            // A separate window never opens; the URL is either handled by the helper or loaded in
            // this same view.
            args.Handled = true;
            if (!EmbeddedBrowserNavigationHelper.CheckHandleAppCommandOrExternalUrl(args.Uri, DesktopViewClient.BackendUrl, false))
            {
                webBrowser.CoreWebView2.Navigate(args.Uri);
            }
        };

        webBrowser.KeyDown += delegate (object? _, KeyEventArgs args)
        {
            if (args.KeyCode != Keys.Escape)
            {
                return;
            }

            args.Handled = true;
            if (!IsDisposed && !Disposing)
            {
                // `BeginInvoke` moves `Close` out of the key handler. The inner check covers a
                // form disposed before the callback runs.
                BeginInvoke(new Action(() =>
                {
                    if (!IsDisposed && !Disposing)
                    {
                        Close();
                    }
                }));
            }
        };

        _webViewInitialized = true;
        // Queued here so zoom and layout are worked out once the browser is ready.
        QueuePreviewMetrics();
    }

    private void NavigateToPendingUrl()
    {
        if (IsDisposed || Disposing || !_webViewInitialized || _pendingHtml == null)
        {
            return;
        }

        // The pending document is turned into a URI and opened by its absolute form.
        var uri = MainHost.Current.DesktopResources.Preview(_pendingHtml);
        webBrowser.CoreWebView2.Navigate(uri.AbsoluteUri);
    }

    protected override void Dispose(bool disposing)
    {
        // Releases the designer container, which owns the bar manager.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MarkdownEditorControlPreviewForm));
        webBrowser = new Microsoft.Web.WebView2.WinForms.WebView2();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        ((ISupportInitialize)webBrowser).BeginInit();
        ((ISupportInitialize)barManager).BeginInit();
        SuspendLayout();
        // webBrowser
        webBrowser.AllowExternalDrop = false;
        webBrowser.CreationProperties = null;
        webBrowser.DefaultBackgroundColor = Color.White;
        resources.ApplyResources(webBrowser, "webBrowser");
        webBrowser.Name = "webBrowser";
        webBrowser.ZoomFactor = 1D;
        // barManager
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
        barManager.MaxItemId = 2;
        // barDockControlTop
        barDockControlTop.CausesValidation = false;
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        // barDockControlBottom
        barDockControlBottom.CausesValidation = false;
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        // barDockControlLeft
        barDockControlLeft.CausesValidation = false;
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        // barDockControlRight
        barDockControlRight.CausesValidation = false;
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        // buttonMenuImport
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.Name = "buttonMenuImport";
        // buttonMenuLink
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.Name = "buttonMenuLink";
        // MarkdownEditorControlPreviewForm
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        resources.ApplyResources(this, "$this");
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        Controls.Add(webBrowser);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "MarkdownEditorControlPreviewForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        Load += MarkdownEditorControlPreviewForm_Load;
        ((ISupportInitialize)webBrowser).EndInit();
        ((ISupportInitialize)barManager).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private static string CreatePreviewDocument(string html)
    {
        // The `$$` raw string keeps the single CSS braces literal, while `{{...}}` interpolates.
        // The theme style comes after the content, so it follows the head styles in cascade order.
        return $$"""
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <style>
        body { font: 16px/1.5 'Segoe UI', sans-serif; margin: 0; padding: 16px; overflow-wrap: anywhere; }
        img, svg, video { max-width: 100%; height: auto; }
        pre { max-width: 100%; overflow-x: auto; overflow-wrap: normal; padding: 12px; box-sizing: border-box; }
        table { display: block; max-width: 100%; overflow-x: auto; overflow-wrap: normal; border-collapse: collapse; }
        th, td { padding: .4em .6em; }
    </style>
</head>
<body>{{html}}<style id="garravio-preview-theme">{{EmbeddedBrowserTheme.PreviewThemeCss}}</style></body></html>
""";
    }

    /// <summary>
    /// Declarative DevExpress surface for the existing WebView2 preview.
    /// </summary>
    private void InitializePreviewLayout()
    {
        // Builds the content panel with the browser as its single filling row.
        previewTablePanel = PresetLayout.Content(this, "previewTablePanel", 0);
        PresetLayout.Row(previewTablePanel, webBrowser, true, 0);
        _previewFooter = new ExtendedControlsLibrary.Specialized.FormBottomPanel { Name = "previewFooterPanel" };
        _closePreviewButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton
        {
            Name = "closePreviewButton",
            DialogResult = DialogResult.Cancel,
            Text = new ComponentResourceManager(typeof(MarkdownEditorControlPreviewForm)).GetString("closePreviewButton.Text")!
        };
        Controls.Add(_previewFooter);
        PresetLayout.Footer(_previewFooter, _closePreviewButton);
        // `Single` throws unless the footer holds exactly one TablePanel after `Footer` has run.
        _previewFooterTable = _previewFooter.Controls.OfType<DevExpress.Utils.Layout.TablePanel>().Single();
        // WinForms docks controls from back to front, so the front-most panel is laid out after
        // the footer.
        previewTablePanel.BringToFront();
        // Enter and Escape both trigger the close button, which returns Cancel.
        AcceptButton = CancelButton = _closePreviewButton;
        previewTablePanel.TabIndex = 0;
        // 860x680 is logical size; at 150% scaling it becomes 1290x1020.
        ClientSize = LogicalToDeviceUnits(new Size(860, 680));
        FontChanged += (_, _) => QueuePreviewMetrics();
        DpiChanged += (_, _) => QueuePreviewMetrics();
        Shown += (_, _) => QueuePreviewMetrics();
        SizeChanged += (_, _) => QueuePreviewMetrics();
    }

    /// <summary>
    /// Merges bursts of events into one pending callback.
    /// </summary>
    private bool _previewMetricsQueued;

    private ExtendedControlsLibrary.Specialized.FormBottomPanel _previewFooter = null!;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton _closePreviewButton = null!;
    private DevExpress.Utils.Layout.TablePanel _previewFooterTable = null!;

    private void QueuePreviewMetrics()
    {
        // Without a handle, `BeginInvoke` cannot post, so the call is skipped.
        if (_previewMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
        {
            return;
        }

        _previewMetricsQueued = true;
        BeginInvoke(new Action(() =>
        {
            try
            {
                if (IsDisposed || Disposing)
                {
                    return;
                }

                _closePreviewButton.Font = _closePreviewButton.Appearance.Font = Font;
                _closePreviewButton.Appearance.Options.UseFont = true;
                // German labels get a wider base width: 85 instead of 75 logical pixels.
                var baseWidth = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? 85 : 75;
                _closePreviewButton.MinimumSize = Size.Empty;
                // The `&` mnemonic marker is removed before measuring. At 100% scale, a 60-pixel
                // label gives max(75, 84) = 84.
                var labelSize = TextRenderer.MeasureText(_closePreviewButton.Text.Replace("&", string.Empty), Font);
                _closePreviewButton.MinimumSize = new Size(
                    Math.Max(LogicalToDeviceUnits(baseWidth), labelSize.Width + LogicalToDeviceUnits(24)),
                    Math.Max(LogicalToDeviceUnits(28), labelSize.Height + LogicalToDeviceUnits(10)));
                _closePreviewButton.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
                _closePreviewButton.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), 0);
                // Zoom follows the font; for example, 9 pt gives 0.9, clamped to the range 0.5 to
                // 5.
                webBrowser.ZoomFactor = Math.Clamp(Font.SizeInPoints / 10D, 0.5D, 5D);
                _previewFooter.NormalizeFooterLayout();
                _previewFooterTable.PerformLayout();
                // Minimum client size is 400x300 logical plus the footer height, turned into outer
                // window size.
                MinimumSize = SizeFromClientSize(new Size(LogicalToDeviceUnits(400), LogicalToDeviceUnits(300) + _previewFooter.Height));
                if (Visible && WindowState == FormWindowState.Normal)
                {
                    var workingArea = Screen.FromControl(this).WorkingArea;
                    if (Width > workingArea.Width || Height > workingArea.Height)
                    {
                        // First shrinks the window to the working area. The clamp below then moves
                        // it fully on screen, and `Math.Max` keeps each clamp's lower bound no
                        // greater than its upper bound.
                        Size = new Size(Math.Min(Width, workingArea.Width), Math.Min(Height, workingArea.Height));
                    }
                    Location = new Point(Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)),
                        Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
                }
            }
            finally
            {
                // Cleared even after an exception, so later events can queue again.
                _previewMetricsQueued = false;
            }
        }));
    }
}
