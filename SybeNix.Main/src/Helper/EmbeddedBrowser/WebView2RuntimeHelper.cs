/*
 * Prepares WebView2 creation properties before a browser starts: it points the user data at a
 * per-process folder under local application data, or at an override path, and creates that
 * folder. If a fixed runtime executable sits in a WebView2 folder next to the application, that
 * runtime is used; otherwise the executable folder is left unset.
 */
using System.Diagnostics;
using System.Globalization;
using Microsoft.Web.WebView2.WinForms;

namespace SybeNix.Main.Helper.EmbeddedBrowser;

internal static class WebView2RuntimeHelper
{
	private const string RuntimeFolderName = "WebView2";
	private const string RuntimeExecutableFileName = "msedgewebview2.exe";

	internal static string? UserDataFolderPathOverride { get; set; }

	public static void ConfigureCreationProperties(WebView2 browser)
	{
		// Once the CoreWebView2 exists, creation properties no longer apply, so nothing is
		// changed.
		if (browser.CoreWebView2 != null)
		{
			return;
		}
		browser.CreationProperties ??= new CoreWebView2CreationProperties();
		browser.CreationProperties.UserDataFolder = GetUserDataFolderPath();
		var runtimeFolderPath = GetRuntimeFolderPath();
		if (HasFixedRuntime(runtimeFolderPath))
		{
			browser.CreationProperties.BrowserExecutableFolder = runtimeFolderPath;
		}
	}

	public static string GetRuntimeFolderPath()
	{
		return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RuntimeFolderName);
	}

	private static string GetUserDataFolderPath()
	{
		// The process id in the path gives each running instance its own data folder, so
		// concurrent instances never share one.
		var processId = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
		var path = string.IsNullOrWhiteSpace(UserDataFolderPathOverride)
			? System.IO.Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"SybeNix Management",
				RuntimeFolderName,
				processId)
			: System.IO.Path.GetFullPath(UserDataFolderPathOverride);
		Directory.CreateDirectory(path);
		return path;
	}

	private static bool HasFixedRuntime(string runtimeFolderPath)
	{
		return System.IO.File.Exists(System.IO.Path.Combine(runtimeFolderPath, RuntimeExecutableFileName));
	}
}
