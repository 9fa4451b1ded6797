using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using AngleSharp;
using AngleSharp.Html.Parser;
using AngleSharp.Io;
using DevExpress.Data.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.EmbeddedBrowser.AppCommand;
using SybeNix.Main.ServerBackend;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.RuntimeClientServerShared.Helpers;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomForm;
using DBObjectBase = SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase;
using File = System.IO.File;
using Path = System.IO.Path;
using UriKind = System.UriKind;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Helper.EmbeddedBrowser;

public sealed class DesktopResourceClient : IInlineImageUrlConverter
{
    const int MaxFileBytes = 8 * 1024 * 1024, MaxTotalBytes = 24 * 1024 * 1024;
    public string GetImagesUrl(DBObjectBase item) => FolderFileUrl(item.HtmlEditorInlineImagesFolderPath.FullName);
    static string FolderFileUrl(string path) { var value = Path.GetFullPath(path).TrimEnd('\\', '/'); var slash = Path.DirectorySeparatorChar; return new Uri(value + slash).AbsoluteUri; }
    public string PrepareEditorImages(string html, string folderPath)
    {
        var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var img in new HtmlParser().ParseDocument(html).QuerySelectorAll("img[src]"))
        {
            var src = img.GetAttribute("src");
            if (src.StartsWith("http://pseudo-image-folder-path/", StringComparison.OrdinalIgnoreCase))
            {
                var name = Uri.UnescapeDataString(src["http://pseudo-image-folder-path/".Length..]);
                if (name != Path.GetFileName(name) || name.Contains(':')) throw new UnauthorizedAccessException(DesktopPreviewText.Get("InvalidPath"));
                paths.Add(Path.Combine(folderPath, name));
            }
            else if (Uri.TryCreate(src, UriKind.Absolute, out var uri) && uri.IsFile) paths.Add(Path.GetFullPath(uri.LocalPath));
        }
        return paths.Count == 0 ? FolderFileUrl(folderPath) : Upload(null, ReadFiles([.. paths]));
    }
    public string UploadFolder(string folderPath) { var root = Path.GetFullPath(folderPath); RequireProjectImagePath(root); var paths = Directory.Exists(root) ? Directory.GetFiles(root).Where(IsImageFile).ToArray() : Array.Empty<string>(); return Upload(null, ReadFiles(paths)); }
    public Uri Preview(string html)
    {
        if (html.Length > 2 * 1024 * 1024) throw new InvalidOperationException(DesktopPreviewText.Get("Limit"));
        var document = new HtmlParser().ParseDocument(html);
        var prefix = "image-";
        var files = new List<DesktopResourceFileModel>();
        foreach (var img in document.QuerySelectorAll("img[src]"))
            if (Uri.TryCreate(img.GetAttribute("src"), UriKind.Absolute, out var uri) && uri.IsFile) { var path = Path.GetFullPath(uri.LocalPath); RequireProjectImagePath(path); var file = ReadFiles([path]).Single(); file.Name = prefix + files.Count.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(path); files.Add(file); img.SetAttribute("src", file.Name); }
        return new Uri(Upload(document.DocumentElement.OuterHtml, files.ToArray()) + "preview.html");
    }
    public Uri PreviewFile(FileInfo file) { if (file.Length > 4 * 1024 * 1024) throw new InvalidOperationException(DesktopPreviewText.Get("Limit")); return Preview(File.ReadAllText(file.FullName)); }
    static bool IsImageFile(string path) { return Guid.TryParseExact(Path.GetFileName(path), "D", out _) || Path.GetExtension(path).ToLowerInvariant() is ".png" or ".jpg" or ".jpeg" or ".gif" or ".bmp" or ".webp"; }
    static DesktopResourceFileModel[] ReadFiles(string[] paths)
    {
        if (paths.Length > 256) throw new InvalidOperationException(DesktopPreviewText.Get("Limit"));
        var result = new List<DesktopResourceFileModel>(); long total = 0;
        foreach (var path in paths)
        {
            RequireProjectImagePath(path);
            using var source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            if (source.Length > MaxFileBytes || (total += source.Length) > MaxTotalBytes) throw new InvalidOperationException(DesktopPreviewText.Get("Limit"));
            var bytes = new byte[source.Length]; source.ReadExactly(bytes);
            result.Add(new() { Name = Path.GetFileName(path), Content = bytes, OriginalPath = Path.GetFullPath(path) });
        }
        return [.. result];
    }
    static void RequireProjectImagePath(string path)
    {
        var root = Path.GetFullPath(MainHost.Current.CurrentProject.HtmlEditorInlineImagesBaseFolderPath.FullName).TrimEnd(Path.DirectorySeparatorChar);
        var target = Path.GetFullPath(path);
        if (!target.Equals(root, StringComparison.OrdinalIgnoreCase) && !target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) throw new UnauthorizedAccessException(DesktopPreviewText.Get("InvalidPath"));
        for (var current = target; current.Length >= root.Length; current = Path.GetDirectoryName(current))
            if ((File.Exists(current) || Directory.Exists(current)) && (File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0) throw new UnauthorizedAccessException(DesktopPreviewText.Get("InvalidPath"));
    }
    static string Upload(string? html, DesktopResourceFileModel?[] files, string? reportImageRoot = null, MainHtmlRenderingSingleItemInfoModel? reportItem = null, bool reportProject = false)
    {
        var result = ServerBackendCallerUiHelper.CallServerBackendService<DesktopResourceUploadModel, DesktopResourceUploadResultModel>(new()
        {
            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
            MethodName = "UploadDesktopResources",
            InputModel = new()
            {
                Html = html,
                Files = files,
                ReportImageRoot = reportImageRoot,
                ReportItem = reportItem,
                ReportProject = reportProject
            }
        });
        if (!DesktopWebOrigin.Contains(DesktopViewClient.BackendUrl, result.BaseUrl)) throw new InvalidOperationException(DesktopPreviewText.Get("Unavailable"));
        return result.BaseUrl;
    }
    string IInlineImageUrlConverter.MapImageFolderPathFromPseudoUrlToRealUrl(string folderPath) => folderPath;
    string IInlineImageUrlConverter.MapImageFolderPathFromRealUrlToPseudoUrl(string realUrl) => null;
    public string GetReportImagesUrl(DBObjectBase item)
    {
        var root = MainHost.Current.CurrentProject.HtmlEditorInlineImagesBaseFolderPath.FullName;
        var project = item == null || item == MainHost.Current.CurrentProject;
        return Upload(null, [], root,
                      project ? null : new() { ID = item.ID, TableName = item.TableName },
                      project) + "image";
    }
}
static class DesktopViewClient
{
    internal static string BackendUrl => ((SybeNix.Runtime.Code.AppHost.IApplicationServerInformationProvider)MainHost.Current).Url;
    public static Uri Open(string template, DBObjectBase? item) => Open(new() { RelativeTemplateFilePath = template, Items = item == null ? [] : [new() { ID = item.ID, TableName = item.TableName }] });
    public static Uri Open(MainHtmlRenderingInfoModel information) => new(Request(information).ViewUrl);
    public static MainHtmlRenderingResultModel Request(MainHtmlRenderingInfoModel information)
    {
        var result = ServerBackendCallerUiHelper.CallServerBackendService<MainHtmlRenderingInfoModel, MainHtmlRenderingResultModel>(new() { CallKind = ServerBackendCallKind.CallDirectlyBlocking, MethodName = "OpenDesktopView", InputModel = information });
        if (!DesktopWebOrigin.Contains(BackendUrl, result.ViewUrl)) throw new InvalidOperationException(DesktopPreviewText.Get("Unavailable"));
        return result;
    }
}
public static class EmbeddedBrowserDialogs
{
    public static Form CreateUrlDialog(Form owner, System.Drawing.Font? fallbackFont, string pageUrl)
    {
        var dialog = NewDialog(owner, fallbackFont, Resources.URL, new(520, 180), new(360, 140), false);
        var memo = new MemoEdit { Dock = DockStyle.Fill, Text = pageUrl };
        AddFooter(dialog, memo, DialogResult.OK, Resources.Open);
        return dialog;
    }
    public static Form CreateTextDialog(Form owner, System.Drawing.Font? fallbackFont, string title, string text, bool monospaced)
    {
        var dialog = NewDialog(owner, fallbackFont, title, new(760, 520), new(480, 280), true);
        var memo = new MemoEdit { Dock = DockStyle.Fill, Text = text };
        memo.Properties.WordWrap = false;
        memo.Properties.ScrollBars = ScrollBars.Both;
        if (monospaced)
        {
            var mono = new System.Drawing.Font("Consolas", memo.Font.Size);
            memo.Font = mono;
            memo.Disposed += (_, _) => mono.Dispose();
        }
        AddFooter(dialog, memo, DialogResult.OK, Resources.OK);
        return dialog;
    }
    static Form NewDialog(Form owner, System.Drawing.Font? fallbackFont, string title, Size logicalSize, Size logicalMinimum, bool maximizeBox)
    {
        var form = new MyXtraForm { Text = title, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = maximizeBox, ShowIcon = false, ShowInTaskbar = false, Font = owner?.Font ?? fallbackFont };
        form.MinimumSize = form.LogicalToDeviceUnits(logicalMinimum);
        form.Size = form.LogicalToDeviceUnits(logicalSize);
        return form;
    }
    static void AddFooter(Form form, MemoEdit textBox, DialogResult result, string buttonText)
    {
        var ok = new SimpleButton { DialogResult = result, Text = buttonText, Margin = new(3, 3, 3, 0), AutoSize = true };
        ok.MinimumSize = form.LogicalToDeviceUnits(new Size(75, 23));
        var padding = form.LogicalToDeviceUnits(8);
        var footer = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(padding), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, MinimumSize = new(0, form.LogicalToDeviceUnits(45)) };
        footer.Controls.Add(ok);
        form.Controls.Add(textBox);
        form.Controls.Add(footer);
        form.AcceptButton = ok;
        textBox.Properties.ReadOnly = true;
        textBox.Properties.AcceptsReturn = false;
    }
}
static class EmbeddedBrowserNavigationHelper
{
    public static bool CheckHandleAppCommandOrExternalUrl(string? url, string? trustedNavigationBase, bool allowAppCommands)
    {
        if (string.IsNullOrWhiteSpace(url)) return false;
        if (url.StartsWith("app:", StringComparison.OrdinalIgnoreCase))
        {
            if (allowAppCommands) MainAppCommandCentral.CheckDoHandleAppCommand(url);
            return true;
        }
        if (url == "about:blank") return false;
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https" or "file" or "mailto")) return true;
        return CheckHandleExternalUrl(url, trustedNavigationBase);
    }
    public static bool CheckHandleExternalUrl(string? url, string? trustedNavigationBase)
    {
        if (!IsExternalUrl(url, trustedNavigationBase)) return false;
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url!, UseShellExecute = true });
        return true;
    }
    static bool IsExternalUrl(string? url, string? trustedNavigationBase)
    {
        if (string.IsNullOrEmpty(url)) return false;
        if (url.StartsWith("file:") || url.StartsWith("mailto:")) return true;
        if (url.StartsWithNoCase("http://") == false && url.StartsWithNoCase("https://") == false) return false;
        return Uri.TryCreate(url, UriKind.Absolute, out var requested)
            && !DesktopWebOrigin.Contains(trustedNavigationBase, requested.AbsoluteUri);
    }
}
internal static class EmbeddedBrowserTheme
{
    internal static void Bind(Control owner, WebView2 browser, bool generatedPreview = false)
    {
        void Apply()
        {
            if (owner.IsDisposed || owner.Disposing || browser.IsDisposed) return;
            if (owner.InvokeRequired) { if (owner.IsHandleCreated) owner.BeginInvoke(Apply); return; }
            EmbeddedBrowserTheme.Apply(browser);
            if (owner is ExtendedWebBrowserWebView2UserControl)
                foreach (var label in owner.Controls.OfType<LinkLabel>())
                {
                    label.BackColor = GarravioSkinHelper.DialogBackgroundColor;
                    label.ForeColor = GarravioSkinHelper.DialogTextColor;
                    label.LinkColor = GarravioSkinHelper.IsDarkTheme ? Color.LightSkyBlue : Color.RoyalBlue;
                }
            if (generatedPreview) ApplyPreviewDocument(browser);
        }
        void OnThemeChanged(object? sender, EventArgs e) => Apply();
        GarravioSkinHelper.ThemeChanged += OnThemeChanged;
        owner.HandleCreated += (_, _) => Apply();
        owner.Disposed += (_, _) => GarravioSkinHelper.ThemeChanged -= OnThemeChanged;
        if (generatedPreview) browser.NavigationCompleted += (_, _) => ApplyPreviewDocument(browser);
        Apply();
    }
    /// <summary>As above; with disableNavigationIcons the browser's context menu loses its back, forward and reload items.</summary>
    internal static void Bind(Control owner, WebView2 browser, bool disableNavigationIcons, bool generatedPreview = false)
    {
        Bind(owner, browser, generatedPreview);
        if (!disableNavigationIcons) return;
        void RemoveNavigationItems(object? sender, CoreWebView2ContextMenuRequestedEventArgs e)
        {
            foreach (var item in e.MenuItems.Where(i => i.Name is "back" or "forward" or "reload").ToList()) e.MenuItems.Remove(item);
        }
        browser.CoreWebView2InitializationCompleted += (_, e) => { if (e.IsSuccess) browser.CoreWebView2.ContextMenuRequested += RemoveNavigationItems; };
        if (browser.CoreWebView2 != null) browser.CoreWebView2.ContextMenuRequested += RemoveNavigationItems;
    }
    internal static void Apply(WebView2 browser)
    {
        browser.DefaultBackgroundColor = GarravioSkinHelper.DialogBackgroundColor;
        if (browser.CoreWebView2 != null)
            browser.CoreWebView2.Profile.PreferredColorScheme = GarravioSkinHelper.IsDarkTheme
                ? CoreWebView2PreferredColorScheme.Dark
                : CoreWebView2PreferredColorScheme.Light;
    }
    static async void ApplyPreviewDocument(WebView2 browser)
    {
        if (browser.IsDisposed || browser.Disposing || browser.CoreWebView2 == null) return;
        try
        {
            await browser.CoreWebView2.ExecuteScriptAsync(PreviewThemeScript);
        }
        catch (Exception ex)
        {
            LogCentral.Current.Warn(ex, "Unable to update the Markdown preview theme.");
        }
    }
    internal static string PreviewThemeCss =>
        $"html {{ color-scheme: {(GarravioSkinHelper.IsDarkTheme ? "dark" : "light")}; }} " +
        $"body {{ background-color: {ColorTranslator.ToHtml(GarravioSkinHelper.DialogBackgroundColor)}; color: {ColorTranslator.ToHtml(GarravioSkinHelper.DialogTextColor)}; }}";
    static string PreviewThemeScript =>
        "(() => { let style = document.getElementById('garravio-preview-theme'); if (!style) { style = document.createElement('style'); style.id = 'garravio-preview-theme'; document.head.appendChild(style); } style.textContent = " +
        System.Text.Json.JsonSerializer.Serialize(PreviewThemeCss) + "; })();";
}
