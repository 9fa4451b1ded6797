/*
 * Confirms, at most once per process, that the backend can be reached through the proxy handling.
 * It checks the basic connection, then web server availability, then sends a ping wrapped in
 * ProxyProtect.DoProxyProtect. After the first successful ping, every later call returns
 * immediately.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.WebAccess.BackendClients;
using SybeNix.Main.WebAccess.BackendContracts;

namespace SybeNix.Main.WebAccess
{
    internal static class ProxyEnsurer
    {
        /// <summary>
        /// Set only after a successful ping and never cleared, so a lost connection later is not
        /// detected here.
        /// </summary>
        private static bool _ensured;

        public static void EnsureProxyConnected(string reason, bool throwIfNoInternetConnection = true)
        {
            if (_ensured)
            {
                return;
            }

            // The helpers throw when throwIfNoInternetConnection is true. A false return happens
            // only when throwing is off, and this method then returns silently.
            if (!InternetConnectionCheckerHelper.CheckOrThrowIfNotConnected(reason, throwIfNoInternetConnection))
            {
                return;
            }

            if (!InternetConnectionCheckerHelper.CheckOrThrowZetaWebServerNotAvailable(reason, throwIfNoInternetConnection))
            {
                return;
            }

            try
            {
                MiscRestClient ws = WebServiceManager.Current.MiscClient;
                // This ping is sent even though the availability check above may have just pinged
                // too. Only this one sets _ensured.
                ProxyProtect.DoProxyProtect(null, MainHost.GetIntelligentActiveForm(), () => ws.Ping(new MiscPingInformation()));
                _ensured = true;
            }
            catch (Exception ex)
            {
                LogCentral.Current.Info(ex, $"Fehler beim PING auf Kestrova-Webserver.");
                if (throwIfNoInternetConnection)
                {
                    // A bare throw keeps the original exception and stack trace. With throwing
                    // off, the failure is only logged and the next call tries again.
                    throw;
                }
            }
        }
    }
}
