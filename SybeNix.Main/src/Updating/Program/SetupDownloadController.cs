/*
 * A setup is downloaded and launched inside a non-cancelable progress window. The worker asks the
 * backend for download details, picks a URL and file name, downloads into the temp folder, and
 * records the path in a captured local. After the window's block ends, that path decides whether
 * the setup is started through the shell. Any exception that reaches the catch is logged and shown
 * as an error box, and the method returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;
using SybeNix.Main.WebAccess.BackendClients;
using SybeNix.Main.WebAccess.BackendContracts;

namespace SybeNix.Main.Updating.Program;

/// <summary>
/// Downloads the setup of an accepted update and starts it. The backend is told which version was accepted and
/// names the download; the update check's direct URL is the fallback.
/// </summary>
internal sealed class SetupDownloadController(CheckUpdateRestClient client)
{
    /// <summary>True when the downloaded setup was started (the program should then end).</summary>
    public bool DownloadAndRunSetup(IWin32Window owner, UpdatePresentCheckInformation information, string directDownloadUrl)
    {
        // Written by the worker delegate; it stays null when no URL exists or the download fails,
        // which means there is nothing to run.
        string setupFilePath = null;
        try
        {
            using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
            {
                OwnerForm = owner,
                Text = Resources.Processing,
                CancellationMode = ProgressCancellationMode.NotCancelable,
                Worker = delegate
                {
                    var download = client.DownloadUpdate2(information);
                    // The backend's URL wins; a null response or an empty URL falls back to the
                    // caller's direct URL.
                    var url = string.IsNullOrEmpty(download?.DirectDownloadFromUrl) ? directDownloadUrl : download.DirectDownloadFromUrl;
                    // With both URLs empty the worker ends quietly, and the method returns false
                    // without an error box.
                    if (string.IsNullOrEmpty(url)) return;
                    var fileName = string.IsNullOrEmpty(download?.FileName) ? Path.GetFileName(new Uri(url).LocalPath) : download.FileName;
                    var filePath = Path.Combine(Path.GetTempPath(), fileName);
                    LogCentral.Current.Info($"[Update checking] Downloading the setup from '{url}' to '{filePath}'.");
                    FromUrlDownloader.DownloadToFile(url, filePath, null, WebServiceManager.Current.WebProxy);
                    // This is set only after DownloadToFile returns, so an interrupted download
                    // never leaves a path behind.
                    setupFilePath = filePath;
                }
            }))
            {
            }

            if (setupFilePath == null) return false;
            // UseShellExecute lets the shell open the file by its association; on .NET Core the
            // default is false.
            Process.Start(new ProcessStartInfo(setupFilePath) { UseShellExecute = true });
            return true;
        }
        catch (Exception x)
        {
            LogCentral.Current.Error(x, "[Update checking] Downloading or starting the setup failed.");
            MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = owner,
                Text = x.Message,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Error
            });
            // False tells the caller the program should keep running.
            return false;
        }
    }
}
