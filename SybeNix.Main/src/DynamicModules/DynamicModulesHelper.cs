/*
 * Resolves a named dynamic module to the path of its executable, getting the module folder from
 * DynamicModulesManager. It first ensures the proxy connection, using a message built for that
 * module. On a background thread the check and download run directly. On any other thread they run
 * inside a progress window whose worker reports text and cancellation through a Cancelable. Either
 * way, the first .exe in the folder that is not a .vshost.exe is returned, or null if there is
 * none.
 */
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using ZetaShortPaths;
using SybeNix.BackendRuntime;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Licensing;
using SybeNix.Main.WebAccess;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.DynamicModules
{
    static class DynamicModulesHelper
    {
        static public string CheckAndDownloadModule(string moduleName, Cancelable cancelable = null)
        {
            ProxyEnsurer.EnsureProxyConnected(string.Format(Properties.Resources.ModuleDownload, moduleName), true);
            // A background thread can block on the download itself, so no progress window is
            // shown.
            if (System.Threading.Thread.CurrentThread.IsBackground)
            {
                var result = DynamicModulesManager.CheckAndDownloadModule(moduleName, cancelable);
                return findExe(result);
            }
            else
            {
                DirectoryInfo result = null;
                string text = Properties.Resources.DownloadingModules;
                using (new BackgroundWorkerLongProgressGui(new()
                {
                    Text = text,
                    OwnerForm =  MainHost.GetIntelligentActiveForm(null),
                    Worker = (sender, _) =>
                    {
                        // The worker runs on another thread, so the culture is applied there
                        // before any localized text is produced.
                        MainHost.Current.ApplyCulture();
                        var bw = (BackgroundWorkerLongProgress)sender;
                        // A Cancelable from the caller is used as is. Otherwise the callback shows
                        // string states as progress text, with an empty string falling back to the
                        // default text, and returns Canceled once cancellation is pending.
                        result = DynamicModulesManager.CheckAndDownloadModule(moduleName, cancelable ?? new Cancelable(userState =>
                        {
                            if (userState is string s)
                            {
                                bw.SetProgressText(string.IsNullOrEmpty(s) ? text : s);
                            }
                            return bw.CancellationPending ? CancelMode.Canceled : CancelMode.GoOn;
                        }));
                    },
                    CancellationMode = ProgressCancellationMode.NotCancelable,
                }))
                {
                    /* nix */
                }
                // result is the folder assigned inside the worker callback.
                return findExe(result);
            }
        }

        private static string findExe(DirectoryInfo result)
        {
            // Example: Tool.exe and Tool.vshost.exe give Tool.exe's full path; among several other
            // .exe files, the first one returned by GetFiles wins.
            return result.GetFiles("*.exe").FirstOrDefault(e => !e.Name.EndsWithNoCase(".vshost.exe"))?.FullName;
        }
    }
}
