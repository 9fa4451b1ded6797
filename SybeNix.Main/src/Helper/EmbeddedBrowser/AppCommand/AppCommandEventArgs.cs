using System.Net;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Helper.EmbeddedBrowser.AppCommand;

/// <summary>
///     Info for running an app command receive from the browser
/// </summary>
public class AppCommandEventArgs : EventArgs
{
	#region Constructors

    public AppCommandEventArgs(Uri url)
    {
        CommandName = url.LocalPath.Trim('/');
        CommandParameters = new Dictionary<string, string>();

        foreach (var pair in url.Query.Trim('?', '&').Split('&'))
        {
            if (string.IsNullOrEmpty(pair))
                continue;

            if (!pair.Contains("="))
            {
                CommandParameters[pair] = WebUtility.UrlDecode(pair);
                continue;
            }

            var parts = pair.Split(['='], 2);
            CommandParameters[parts[0]] =
                parts.Length == 2 ? WebUtility.UrlDecode(parts[1]) : WebUtility.UrlDecode(parts[0]);
        }
    }

	#endregion

	#region Properties

	/// <summary>
	///     Name of command to run
	/// </summary>
	public string CommandName { get; }

	/// <summary>
	///     Parameter for the command
	/// </summary>
	public Dictionary<string, string> CommandParameters { get; }

	#endregion
}

/// <summary>
///     Dispatches app-scheme commands received from the embedded browser.
/// </summary>
public static class MainAppCommandCentral
{
	/// <summary>
	///     The application scheme name "app".
	///     The client browser should have a link like this:
	///     <code>
	///         &lt;A HREF="app://AddDocs/HTML?Params=123"></A>
	///     </code>
	/// </summary>
	private const string SchemeName = "app";

	private static readonly Lock TypeLock = new();

	private static bool isAppCommandUrl(string url)
	{
		return url.StartsWith("app:");
	}

	public static bool CheckDoHandleAppCommand(string url)
	{
		if (isAppCommandUrl(url))
		{
			doHandleAppCommand(new Uri(url));

			return true;
		}

		return false;
	}

	/// <summary>
	///     Raised when we get a app-scheme url
	/// </summary>
	public static event AppCommandEventHandler? StaticAppCommand;

	/// <summary>
	///     Handles AppScheme-Url's
	/// </summary>
	public static void doHandleAppCommand(Uri url)
	{
		FormHelper.InvokeOnUiThread(MainHost.GetIntelligentActiveForm(), InvokeMode.AlwaysInvokeOrThrow, () =>
		{
			handleDefaultAppCommands(new AppCommandEventArgs(url));

			lock (TypeLock)
			{
				// ReSharper disable once AccessToModifiedClosure
				var ach = StaticAppCommand;
				if (ach == null)
				{
					return;
				}
				ach(null, new AppCommandEventArgs(url));
			}
		});
	}

	private static void handleDefaultAppCommands(AppCommandEventArgs e)
	{
		if (e.CommandName == "ShellExecuteFile")
		{
			MainHost.Current.ShellExecute(e.CommandParameters["FilePath"]);
		}
		else if (e.CommandName == "OpenUrl")
		{
			MainHost.Current.ShellExecute(e.CommandParameters["Url"]);
		}
		else if (e.CommandName == "ExecuteOnlineCommand")
		{
			MainHost.Current.ExecuteOnlineCommand(e.CommandParameters["Cmd"]);
		}
	}
}
