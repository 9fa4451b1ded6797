/*
 * Hosts a WebView2 browser in a user control and guards it: page commands and printing are allowed
 * only while a page from the backend origin recorded by SafeNavigateToUrl is loaded for the same
 * project and user. Every navigation goes through NavigateToUrl, which bumps a generation counter
 * so that superseded requests are dropped once the lazy, retryable WebView2 initialization
 * finishes. NavigationStarting records the accepted navigation id, and NavigationCompleted trusts
 * a load only for that id; this state feeds CanExecutePageCommand, HasLoadedTrustedView and
 * HasLoadedPrintableDocument. When the runtime is missing or a load fails, a link label replaces
 * the browser and offers a download page or a retry. The custom context menu and the PDF export
 * rely on the same state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.Json;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.EmbeddedBrowser.AppCommand;
using SybeNix.RuntimeClientServerShared.Helpers;
using DesignModeHelper = ExtendedControlsLibrary.DesignModeHelper;

namespace SybeNix.Main.Helper.EmbeddedBrowser;

public class ExtendedWebBrowserWebView2UserControl : ExtendedUserControlBase, IEmbeddedBrowserHost
{
	/// <summary>
	/// Opened through the shell when the error label's link is clicked while the runtime is marked
	/// unavailable.
	/// </summary>
	private const string WebView2RuntimeDownloadUrl = "https://developer.microsoft.com/microsoft-edge/webview2/consumer/";

	private readonly WebView2 _browser;
	private readonly LinkLabel _browserErrorLabel;
	private CoreWebView2ContextMenuItem? _refreshContextMenuItem;
	private CoreWebView2ContextMenuItem? _urlContextMenuItem;
	private CoreWebView2ContextMenuItem? _separatorContextMenuItem;
	private CoreWebView2ContextMenuItem? _sourceContextMenuItem;
	private string? _contextMenuPageUrl;
	private bool _webViewInitialized;
	private bool _browserUnavailable;
	private bool _browserUnavailableLogged;
	private Task? _initializationTask;
	private string? _trustedNavigationBase;
	private string? _trustedCommandBase;
	/// <summary>
	/// Incremented by every NavigateToUrl call; awaiting code compares the value it captured
	/// earlier to detect that a newer request has superseded it.
	/// </summary>
	private int _navigationGeneration;
	/// <summary>
	/// Project and user that were current when SafeNavigateToUrl ran; page commands and printing
	/// are refused once either has changed.
	/// </summary>
	private Guid? _navigationProject;
	private int? _navigationUser;
	/// <summary>
	/// Set only by OnNavigationCompleted for the tracked navigation with a 2xx status; cleared at
	/// every new navigation and on a blocked login redirect.
	/// </summary>
	private bool _trustedPageLoaded;
	private string? _lastRequestedUrl;
	/// <summary>
	/// Expected view and print URLs derived from the backend and the requested URL, compared
	/// ordinally with the browser source up to its query.
	/// </summary>
	private string? _expectedViewUrl;
	/// <summary>
	/// Id of the last navigation WebView2 accepted; completions carrying any other id are ignored.
	/// </summary>
	private ulong _currentNavigationId;
	/// <summary>
	/// While true, navigations and new-window requests are cancelled or swallowed so the PDF export
	/// cannot be disturbed.
	/// </summary>
	private bool _printingPdf;
	private string? _expectedPrintUrl;

	// ReSharper disable once InconsistentNaming
	private bool _webBrowserShortcutsEnabled = true;

	// ReSharper disable once UnusedAutoPropertyAccessor.Local
	// ReSharper disable once MemberCanBePrivate.Local
	public string StatusText { get; private set; } = string.Empty;

	public bool AllowPrint { get; set; } = true;

	public ExtendedWebBrowserWebView2UserControl()
	{
		if (DesignModeHelper.IsDesignMode)
		{
			// nix.
			return;
		}

		_browser = new WebView2
		{
			Dock = DockStyle.Fill
		};
		// Creation properties must be set before the CoreWebView2 exists, so they are configured
		// here, before initialization.
		WebView2RuntimeHelper.ConfigureCreationProperties(_browser);
		// A random profile name per instance plus InPrivate mode keeps each control's browsing
		// state separate from other instances.
		_browser.CreationProperties.ProfileName = "Embedded-" + Guid.NewGuid().ToString("N");
		_browser.CreationProperties.IsInPrivateModeEnabled = true;
		EmbeddedBrowserTheme.Bind(this, _browser);
		Controls.Add(_browser);

		_browserErrorLabel = new LinkLabel
		{
			BackColor = SystemColors.Window,
			Dock = DockStyle.Fill,
			ForeColor = SystemColors.ControlText,
			LinkBehavior = LinkBehavior.HoverUnderline,
			Padding = new Padding(20),
			TextAlign = ContentAlignment.MiddleCenter,
			Visible = false
		};
		// The same link serves two purposes: download the runtime when it is missing, otherwise
		// retry the last requested URL.
		_browserErrorLabel.LinkClicked += (_, _) =>
		{
			if (_browserUnavailable)
			{
				OpenWebView2RuntimeDownloadPage();
			}
			else if (_lastRequestedUrl != null)
			{
				NavigateToUrl(_lastRequestedUrl);
			}
		};
		Controls.Add(_browserErrorLabel);
		// Both controls fill the area, so the label is kept on top and covers the browser when it
		// is made visible.
		_browserErrorLabel.BringToFront();
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Control BrowserHostControl => this;

	public bool WebBrowserShortcutsEnabled
	{
		get => _webBrowserShortcutsEnabled;
		set
		{
			_webBrowserShortcutsEnabled = value;
			// Before initialization ApplyBrowserSettings returns early; InitializeWebViewAsync
			// applies the stored value later.
			ApplyBrowserSettings();
		}
	}

	#region IEmbeddedBrowserHost

	public event EventHandler? StatusTextChanged;

	/// <summary>
	/// Trust state is cleared first, so nothing from the previous page stays trusted on the blank
	/// page.
	/// </summary>
	public void SafeNavigateToBlankPage()
	{
		_expectedPrintUrl = null;
		_expectedViewUrl = null;
		_trustedNavigationBase = null;
		_trustedCommandBase = null;
		NavigateToUrl("about:blank");
	}

	public void SafeNavigateToFile(FileInfo filePath)
	{
		try
		{
			// The file becomes a preview URL that then passes through the same trust checks as any
			// other URL.
			var previewUrl = MainHost.Current.DesktopResources.PreviewFile(filePath);
			SafeNavigateToUrl(previewUrl);
		}
		catch (Exception ex)
		{
			// Attaches the file path for whoever logs the exception and rethrows, keeping the
			// stack trace.
			ex.Data["HTML file"] = filePath.FullName;
			throw;
		}
	}

	public void SafeNavigateToUrl(Uri url)
	{
		var backendUrl = DesktopViewClient.BackendUrl;
		_expectedPrintUrl = DesktopWebOrigin.PrintDestination(backendUrl, url.AbsoluteUri);
		_expectedViewUrl = DesktopWebOrigin.ViewDestination(backendUrl, url.AbsoluteUri);
		_navigationProject = MainHost.Current.CurrentProject?.UniqueID;
		_navigationUser = MainHost.Current.CurrentUser?.ID;
		if (DesktopWebOrigin.Contains(backendUrl, url.AbsoluteUri))
		{
			_trustedNavigationBase = backendUrl;
			_trustedCommandBase = backendUrl.TrimEnd('/') + "/desktop/views/";
		}
		else
		{
			_trustedNavigationBase = null;
			_trustedCommandBase = null;
		}
		NavigateToUrl(url.ToString());
	}

	/// <summary>
	/// Runs fire-and-forget as async void; every exception is caught below so none escapes to the
	/// caller.
	/// </summary>
	private async void NavigateToUrl(string url)
	{
		// Cancel all existing queued navigations immediately
		var generation = ++_navigationGeneration;
		_lastRequestedUrl = url;
		// Trust is dropped as soon as a navigation is requested, and listeners are told to
		// re-query the view state.
		_trustedPageLoaded = false;
		ViewStateChanged?.Invoke(this, EventArgs.Empty);

		try
		{
			// Once the runtime is known to be missing, initialization is not attempted again.
			if (_browserUnavailable)
			{
				ShowMissingWebView2RuntimeMessage();
				return;
			}
			await EnsureInitializedAsync();
			// After the await, a stale request stops here: if A captures generation 1 and B then
			// captures 2, A sees 2 on resuming and returns, so only B navigates.
			if (IsDisposed || Disposing || generation != _navigationGeneration || _browser?.CoreWebView2 == null)
			{
				return;
			}
			HideBrowserError();
			_browser.CoreWebView2.Navigate(url);
		}
		catch (Exception ex)
		{
			// Only scheme, host and port are recorded, keeping the path and query out of the log
			// data; an unparsable URL records an empty string.
			ex.Data["Navigation origin"] = Uri.TryCreate(url, UriKind.Absolute, out var uri)
				? uri.GetLeftPart(UriPartial.Authority)
				: string.Empty;
			if (IsMissingWebView2Runtime(ex))
			{
				_browserUnavailable = true;
				ShowMissingWebView2RuntimeMessage();
				// A missing runtime is logged only once per control; other navigation failures are
				// logged every time.
				if (!_browserUnavailableLogged)
				{
					_browserUnavailableLogged = true;
					LogCentral.Current.Warn(ex, "Fehler beim Navigieren des WebView2-Browsers.");
				}
			}
			else
			{
				LogCentral.Current.Warn(ex, "Fehler beim Navigieren des WebView2-Browsers.");
				ShowNavigationError();
			}
		}
	}

	private Task EnsureInitializedAsync()
	{
		if (_browser == null || DesignModeHelper.IsDesignMode)
		{
			return Task.CompletedTask;
		}
		// A faulted or cancelled initialization is discarded so the next call retries; a running
		// or finished task is shared by all callers.
		if (_initializationTask is { IsFaulted: true } or { IsCanceled: true })
		{
			_initializationTask = null;
		}
		return _initializationTask ??= InitializeWebViewAsync();
	}

		private async Task InitializeWebViewAsync()
	{
		if (_browser == null || _webViewInitialized)
		{
			return;
		}
		// Uses the CreationProperties set in the constructor; throws when the runtime cannot be
		// found, which NavigateToUrl turns into the missing-runtime message.
		await _browser.EnsureCoreWebView2Async();
		EmbeddedBrowserTheme.Apply(_browser);
		ApplyBrowserSettings();
		// Context menu items need the environment, which exists only after initialization.
		EnsureContextMenuItems(_browser.CoreWebView2.Environment);
		_browser.CoreWebView2.NavigationStarting += OnNavigationStarting;
		_browser.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
			_browser.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
			_browser.CoreWebView2.ContextMenuRequested += OnContextMenuRequested;
		// Set last, so a failure before this line leaves the control uninitialized and lets the
		// retry path run again.
		_webViewInitialized = true;
	}

	private void ShowMissingWebView2RuntimeMessage()
	{
		ShowBrowserError(
			GetResourceString(
				"ExtendedWebBrowserWebView2UserControl_WebView2RuntimeMissing",
				"The embedded browser cannot be started because the Microsoft Edge WebView2 Runtime is not installed. Install the WebView2 Runtime and restart SybeNix Management."),
			GetResourceString(
				"ExtendedWebBrowserWebView2UserControl_WebView2RuntimeDownloadLink",
				"Download WebView2 Runtime"));
	}

	private void ShowBrowserError(string message, string? linkText = null)
	{
		if (_browserErrorLabel == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(linkText))
		{
			_browserErrorLabel.Text = message;
			// An empty link area means the label shows plain text with no clickable part.
			_browserErrorLabel.LinkArea = new LinkArea(0, 0);
		}
		else
		{
			var linkStart = $"{message}{Environment.NewLine}{Environment.NewLine}";
			_browserErrorLabel.Text = $"{linkStart}{linkText}";
			// The link starts after the message and two line breaks and covers exactly the link
			// text.
			_browserErrorLabel.LinkArea = new LinkArea(
				new StringInfo(linkStart).LengthInTextElements,
				new StringInfo(linkText).LengthInTextElements);
		}
		_browserErrorLabel.Visible = true;
		_browserErrorLabel.BringToFront();
		// The browser under the message is not shown: without its runtime it cannot draw itself.
		if (_browser != null)
			_browser.Visible = false;
	}

	private void HideBrowserError()
	{
		if (_browserErrorLabel != null)
			_browserErrorLabel.Visible = false;
		if (_browser != null)
			_browser.Visible = true;
	}

	private static bool IsMissingWebView2Runtime(Exception exception)
	{
		// Walks the whole inner-exception chain, because the runtime failure may arrive wrapped.
		for (var ex = exception; ex != null; ex = ex.InnerException)
		{
			// Without the runtime's loader library (WebView2Loader.dll) the runtime cannot be reached either.
			if (ex is WebView2RuntimeNotFoundException || ex is DllNotFoundException)
			{
				return true;
			}
		}
		return false;
	}

	private static string GetResourceString(string name, string fallback)
	{
		// Falls back to the built-in English text when the resource name has no entry.
		return Properties.Resources.ResourceManager.GetString(name) ?? fallback;
	}

	private static void OpenWebView2RuntimeDownloadPage()
	{
		try
		{
			MainHost.Current.ShellExecute(WebView2RuntimeDownloadUrl);
		}
		catch (Exception ex)
		{
			LogCentral.Current.Warn(ex, "Fehler beim Öffnen der WebView2-Downloadseite.");
		}
	}

	private void ApplyBrowserSettings()
	{
		var settings = _browser?.CoreWebView2?.Settings;
		// Settings exist only after initialization; InitializeWebViewAsync calls this again at
		// that point.
		if (settings == null)
		{
			return;
		}
		settings.AreBrowserAcceleratorKeysEnabled = WebBrowserShortcutsEnabled;
		// Default menus stay enabled because OnContextMenuRequested replaces their entries with
		// custom items; dev tools stay off.
		settings.AreDefaultContextMenusEnabled = true;
		settings.AreDevToolsEnabled = false;
		settings.IsStatusBarEnabled = false;
	}

	private void OnContextMenuRequested(object? sender, CoreWebView2ContextMenuRequestedEventArgs e)
	{
		if (_browser?.CoreWebView2 == null)
		{
			return;
		}
		EnsureContextMenuItems(_browser.CoreWebView2.Environment);
		// The page URI is stored because the item handlers run later through BeginInvoke and read
		// it then.
		_contextMenuPageUrl = e.ContextMenuTarget.PageUri;
		var pageAvailable = IsPageUrlAvailable(_contextMenuPageUrl);
		_urlContextMenuItem!.IsEnabled = pageAvailable;
		// Viewing the source of a page that is already a view-source page is not offered.
		_sourceContextMenuItem!.IsEnabled = pageAvailable && !_contextMenuPageUrl.StartsWithNoCase("view-source:");
		// The default entries are discarded; the menu shows only refresh, URL, a separator and
		// source.
		e.MenuItems.Clear();
		e.MenuItems.Add(_refreshContextMenuItem!);
		e.MenuItems.Add(_urlContextMenuItem!);
		e.MenuItems.Add(_separatorContextMenuItem!);
		e.MenuItems.Add(_sourceContextMenuItem!);
	}

	private void EnsureContextMenuItems(CoreWebView2Environment environment)
	{
		// Items are created once per control and reused for every menu that opens afterwards.
		if (_refreshContextMenuItem != null)
		{
			return;
		}
		_refreshContextMenuItem = environment.CreateContextMenuItem(Properties.Resources.Refresh, null,
			CoreWebView2ContextMenuItemKind.Command);
		// Handlers are queued on the control's thread and skipped once the control is disposed or
		// has no handle.
		_refreshContextMenuItem.CustomItemSelected +=
			(_, _) => BeginInvokeIfPossible(ReloadCurrentPage);
		_urlContextMenuItem = environment.CreateContextMenuItem(Properties.Resources.URL, null,
			CoreWebView2ContextMenuItemKind.Command);
		_urlContextMenuItem.CustomItemSelected +=
			(_, _) => BeginInvokeIfPossible(ShowUrlFromContextMenu);
		_separatorContextMenuItem = environment.CreateContextMenuItem(string.Empty, null,
			CoreWebView2ContextMenuItemKind.Separator);
		_sourceContextMenuItem = environment.CreateContextMenuItem(Properties.Resources.Source, null,
			CoreWebView2ContextMenuItemKind.Command);
		_sourceContextMenuItem.CustomItemSelected +=
			(_, _) => BeginInvokeIfPossible(ShowPageSourceFromContextMenu);
	}

	private void ReloadCurrentPage()
	{
		try
		{
			_browser?.CoreWebView2?.Reload();
		}
		catch (Exception ex)
		{
			LogCentral.Current.Warn(ex, "Fehler beim Aktualisieren des WebView2-Browsers.");
		}
	}

	private void ShowUrlFromContextMenu()
	{
		var pageUrl = _contextMenuPageUrl;
		if (!IsPageUrlAvailable(pageUrl))
		{
			return;
		}
		ShowUrlDialog(pageUrl!);
	}

	private void ShowUrlDialog(string pageUrl)
	{
		using var urlDialog = CreateUrlDialog(pageUrl);
		// Only a confirmed dialog opens the page URL through the shell.
		if (urlDialog.ShowDialog(FindForm()) == DialogResult.OK)
		{
			MainHost.Current.ShellExecute(pageUrl);
		}
	}

	private Form CreateUrlDialog(string pageUrl)
	{
		return EmbeddedBrowserDialogs.CreateUrlDialog(FindForm(), Font, pageUrl);
	}

	private async void ShowPageSourceFromContextMenu()
	{
		var pageUrl = _contextMenuPageUrl;
		if (!IsPageUrlAvailable(pageUrl))
		{
			return;
		}
		try
		{
			// ExecuteScriptAsync returns JSON, so the page HTML arrives as a quoted string; the
			// "null" fallback deserializes to null and ends up as empty text.
			var scriptResult = _browser?.CoreWebView2?.ExecuteScriptAsync("document.documentElement.outerHTML")
				?? Task.FromResult("null");
			var html = JsonSerializer.Deserialize<string>(await scriptResult) ?? string.Empty;
			using var sourceDialog = CreateTextDialog(Properties.Resources.Source, html, true);
			sourceDialog.ShowDialog(FindForm());
		}
		catch (Exception ex)
		{
			ex.Data["URL"] = pageUrl;
			LogCentral.Current.Warn(ex, "Fehler beim Öffnen des WebView2-Seitenquelltexts.");
		}
	}

	private Form CreateTextDialog(string title, string text, bool monospaced)
	{
		return EmbeddedBrowserDialogs.CreateTextDialog(FindForm(), Font, title, text, monospaced);
	}

	private void BeginInvokeIfPossible(Action action)
	{
		if (IsDisposed || !IsHandleCreated)
		{
			return;
		}
		BeginInvoke(action);
	}

	private static bool IsPageUrlAvailable(string? pageUrl)
	{
		// Null, whitespace and about:blank, in any letter case, count as having no page.
		return !string.IsNullOrWhiteSpace(pageUrl) && !pageUrl.EqualsNoCase("about:blank");
	}

	#endregion

	/// <summary>
	/// True only when page commands are allowed and the current source, up to its query, equals the
	/// expected view URL.
	/// </summary>
	[Browsable(false)]
	public bool HasLoadedTrustedView => CanExecutePageCommand &&
		_expectedViewUrl != null &&
		string.Equals(_browser?.Source?.GetLeftPart(UriPartial.Query), _expectedViewUrl, StringComparison.Ordinal);

	public event EventHandler? ViewStateChanged;

		private void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs args)
	{
		// Completions from older navigations cannot change the trust state.
		if (args.NavigationId != _currentNavigationId)
		{
			return;
		}
		// Only a successful load with a 2xx status is trusted; e.g. a 404 leaves it untrusted and
		// shows the retry message.
		_trustedPageLoaded = args.IsSuccess && args.HttpStatusCode is >= 200 and < 300;
		ViewStateChanged?.Invoke(this, EventArgs.Empty);
		if (!args.IsSuccess || args.HttpStatusCode >= 400)
		{
			ShowNavigationError();
		}
	}

	private void ShowNavigationError()
	{
		ShowBrowserError(DesktopPreviewText.Get("Unavailable"), DesktopPreviewText.Get("Retry"));
	}

	private void OnNavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
	{
		// Any navigation during the PDF export is cancelled, not just external ones.
		if (_printingPdf)
		{
			// The temporary WebView2 navigations used to export the trusted desktop
			// view to PDF must not be treated as user navigation or external URLs.
			e.Cancel = true;
			return;
		}

		// A redirect to the project login while a view is expected is blocked and reported as
		// unavailable, not shown.
		if (_expectedViewUrl != null && DesktopWebOrigin.IsProjectLogin(_trustedNavigationBase, e.Uri))
		{
			e.Cancel = true;
			_trustedPageLoaded = false;
			ViewStateChanged?.Invoke(this, EventArgs.Empty);
			ShowNavigationError();
			return;
		}
		// The helper decides whether to cancel, handling app commands or external URLs itself,
		// given the trusted base and whether page commands are currently allowed.
		e.Cancel = EmbeddedBrowserNavigationHelper.CheckHandleAppCommandOrExternalUrl(
			e.Uri, _trustedNavigationBase, CanExecutePageCommand);

		// Track the navigation accepted by WebView2 so delayed load-completion
		// events from older navigations cannot enable commands for a blocked URL.
		if (!e.Cancel)
		{
			_currentNavigationId = e.NavigationId;
			_trustedPageLoaded = false;
			ViewStateChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	private void OnNewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
	{
		// No separate window is ever opened; the URL is handled by the helper or loaded in this
		// control.
		e.Handled = true;
		if (_printingPdf)
		{
			return;
		}
		if (!EmbeddedBrowserNavigationHelper.CheckHandleAppCommandOrExternalUrl(
				e.Uri, _trustedNavigationBase, CanExecutePageCommand))
		{
			// Goes straight to NavigateToUrl, so the trust bases from the last SafeNavigateToUrl
			// call stay in place.
			NavigateToUrl(e.Uri);
		}
	}

	/// <summary>
	/// Like the view check, but requires the current source to match the expected print URL and the
	/// control to be alive.
	/// </summary>
	[Browsable(false)]
	public bool HasLoadedPrintableDocument => !IsDisposed && !Disposing && _trustedPageLoaded &&
		_navigationProject == MainHost.Current.CurrentProject?.UniqueID &&
		_navigationUser == MainHost.Current.CurrentUser?.ID &&
		_expectedPrintUrl != null &&
		string.Equals(_browser?.Source?.GetLeftPart(UriPartial.Query), _expectedPrintUrl, StringComparison.Ordinal);

	/// <summary>
	/// Also requires the current source to lie under the command base, so a redirect elsewhere
	/// disables commands even after a 2xx load.
	/// </summary>
	private bool CanExecutePageCommand => _trustedPageLoaded &&
		_navigationProject == MainHost.Current.CurrentProject?.UniqueID &&
		_navigationUser == MainHost.Current.CurrentUser?.ID &&
		DesktopWebOrigin.Contains(_trustedCommandBase, _browser?.Source?.AbsoluteUri);

	public async Task ExportLoadedViewToPdfAsync(string destination)
	{
		// Concurrent exports and exports without a printable document are refused up front.
		if (_printingPdf || !HasLoadedPrintableDocument || _browser?.CoreWebView2 == null)
		{
			throw new InvalidOperationException(DesktopPreviewText.Get("PrintUnavailable"));
		}
		var generation = _navigationGeneration;
		var target = System.IO.Path.GetFullPath(destination);
		var directory = System.IO.Path.GetDirectoryName(target)!;
		// The temporary file is placed in the target's directory, so the later move stays within
		// one folder.
		var temporary = System.IO.Path.Combine(directory, Guid.NewGuid().ToString("N") + ".pdf");
		_printingPdf = true;
		try
		{
					var settings = _browser.CoreWebView2.Environment.CreatePrintSettings();
			settings.ShouldPrintBackgrounds = true;
			// Conditions are rechecked after the await: a new navigation, a project or user
			// switch, or an empty or missing file all fail the export.
			if (!await _browser.CoreWebView2.PrintToPdfAsync(temporary, settings) ||
				generation != _navigationGeneration ||
				!HasLoadedPrintableDocument ||
				!File.Exists(temporary) ||
				new FileInfo(temporary).Length == 0)
			{
				throw new InvalidOperationException(DesktopPreviewText.Get("PrintFailed"));
			}
				// Any existing file at the destination is replaced.
				System.IO.File.Move(temporary, target, overwrite: true);
		}
		finally
		{
			// The flag is reset even on failure; after a successful move the temporary file is
			// gone and File.Delete does nothing.
			_printingPdf = false;
			try
			{
				System.IO.File.Delete(temporary);
			}
			catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
			{
				LogCentral.Current.Warn(ex, "Could not remove temporary desktop PDF export.");
			}
		}
	}
}
