using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.Main.AppHost.Kestrel;

/// <summary>
/// The web server on this machine (the web server's own program, on Kestrel), which the desktop starts on a loopback
/// port as its backend when no server URL is set. Its folder is the setting <c>localWebServerFolderPath</c>
/// (macros such as <c>${ApplicationFolder}</c> expanded; default: the folder "Web" beside this program).
/// </summary>
public sealed class KestrelProcessController
{
    private const string WebServerAssemblyFileName = "SybeNix.WebMvcApplication.dll";

    /// <summary>The file in the web server's folder that holds its logging choice, "enabled" or "disabled".</summary>
    private const string WebLoggingPreferenceFileName = "WebLogging.config";

    private readonly object _lock = new();
    private Process _process;
    private int _port;

    public static string WebServerFolderPath
    {
        get
        {
            var configured = LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["localWebServerFolderPath"]);
            return string.IsNullOrEmpty(configured)
                ? Path.Combine(Path.GetDirectoryName(RuntimeAppBaseHost.EntryAssemblyLocation) ?? ".", "Web")
                : configured;
        }
    }

    /// <summary>The base URL of the running local web server, ending with a slash.</summary>
    public string CoreBaseFullAbsoluteUrl => $"http://127.0.0.1:{_port}/";

    /// <summary>Starts the local web server unless it runs, and waits until it accepts connections.</summary>
    public void CheckRunning()
    {
        lock (_lock)
        {
            if (_process is { HasExited: false }) return;

            _port = getFreeLoopbackPort();
            var assemblyPath = Path.Combine(WebServerFolderPath, WebServerAssemblyFileName);
            if (!File.Exists(assemblyPath))
            {
                throw new FileNotFoundException($"The local web server was not found at '{assemblyPath}'.", assemblyPath);
            }

            LogCentral.Current.Info($"Starting the local web server '{assemblyPath}' on port {_port}.");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{assemblyPath}\" --urls {CoreBaseFullAbsoluteUrl.TrimEnd('/')}")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = WebServerFolderPath
            });

            var until = DateTime.Now.AddSeconds(60);
            while (!isListening(_port))
            {
                if (_process == null || _process.HasExited || DateTime.Now > until)
                {
                    throw new InvalidOperationException($"The local web server did not start on port {_port}.");
                }
                Thread.Sleep(250);
            }
        }
    }

    /// <summary>Ends the local web server that this controller started, when it runs.</summary>
    public void Stop()
    {
        lock (_lock)
        {
            if (_process is { HasExited: false }) _process.Kill();
        }
    }

    /// <summary>
    /// Ends local web servers that an earlier run of this program started and left behind (their parent is gone).
    /// </summary>
    public static Task CheckKillPreviousInstancesAsync() => Task.Run(() =>
    {
        var assemblyPath = Path.Combine(WebServerFolderPath, WebServerAssemblyFileName);
        foreach (var process in Process.GetProcessesByName("dotnet"))
        {
            try
            {
                if (process.GetCommandLine().IndexOf(assemblyPath, StringComparison.OrdinalIgnoreCase) >= 0 &&
                    process.GetParent() == null)
                {
                    LogCentral.Current.Info($"Ending the local web server {process.Id} of an earlier run.");
                    process.KillProcessTree();
                }
            }
            catch (Exception x)
            {
                LogCentral.Current.Warn(x, $"Could not check process {process.Id}.");
            }
        }
    });

    /// <summary>Writes the local web server's logging choice, which it reads when it starts.</summary>
    public static WebLoggingPreferenceWriteResult TrySetWebLoggingEnabled(bool enabled)
    {
        var filePath = Path.Combine(WebServerFolderPath, WebLoggingPreferenceFileName);
        try
        {
            File.WriteAllText(filePath, enabled ? "enabled" : "disabled");
            return new WebLoggingPreferenceWriteResult { IsSuccess = true, ConfigurationFilePath = filePath };
        }
        catch (Exception x)
        {
            LogCentral.Current.Warn(x, $"Could not write the web logging preference '{filePath}'.");
            return new WebLoggingPreferenceWriteResult { IsSuccess = false, ConfigurationFilePath = filePath, ErrorMessage = x.Message };
        }
    }

    private static int getFreeLoopbackPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
        finally
        {
            listener.Stop();
        }
    }

    private static bool isListening(int port)
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
