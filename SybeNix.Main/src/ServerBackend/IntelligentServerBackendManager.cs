/*
 * Works out whether the backend counts as local and which base URL to call. An empty configured
 * server URL means the app falls back to its own local IIS service.
 */
namespace SybeNix.Main.ServerBackend;

using Ralvenor.VoyagerLibrary.Core.Common;

using SybeNix.Main.AppHost;
using SybeNix.Main.WebAccess;
using SybeNix.RuntimeBase.Code.Config;

public static class IntelligentServerBackendManager
{
    /// <summary>
    /// True when no server URL is set, or when the treatBackendAsLocalServer setting converts to
    /// true, which lets a configured remote URL still count as local.
    /// </summary>
    public static bool IsLocalServer =>
        string.IsNullOrEmpty(WebServiceManager.Current.ServerUrl) ||
        FlexibleConfigurationManager.AppSettings["treatBackendAsLocalServer"].ToBoolean();

    public static string IntelliServerUrl
    {
        get
        {
            var url = WebServiceManager.Current.ServerUrl;
            if (!string.IsNullOrEmpty(url))
            {
                return url;
            }
            else
            {
                var iisServiceController = MainHost.Current.LocalIisServiceController;
                // Runs before the URL is read, so the address returned is meant for a running
                // local service.
                iisServiceController.CheckRunning();
                return iisServiceController.CoreBaseFullAbsoluteUrl;
            }
        }
    }
}
