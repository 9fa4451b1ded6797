/*
 * Caches, for 120 seconds each, four reachability answers: whether the machine is online, whether
 * a public web site answers, whether the product's web host answers, and whether the backend
 * service answers a ping. The checks form a chain. IsZetaWebServerAvailable first needs
 * IsAnyPublicHttpZetaAvailable, which first needs IsAnyPublicHttpAvailable, which first needs
 * IsConnectedToInternet. Each level keeps its own timestamp and result in static fields. Every
 * method takes the same static lock, and System.Threading.Lock can be re-entered by the thread
 * holding it, so the nested calls in the chain do not block each other. EnsureNextCheckForced
 * resets only the timestamp of the basic online check.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using SybeNix.Main.AppHost;
using SybeNix.Main.WebAccess.BackendClients;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.Runtime;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.WebAccess
{
    public static class InternetConnectionChecker
    {
        /// <summary>
        /// Minimum age, in seconds, that a cached result must reach before a non-forced call probes
        /// again.
        /// </summary>
        private const int CheckEverySeconds = 120;
        /// <summary>
        /// Guards all timestamp and result fields below, so at most one probe runs at a time across
        /// every check.
        /// </summary>
        private static readonly Lock TypeLock = new Lock();
        /// <summary>
        /// Starting at DateTime.MinValue makes the first call always probe, because MinValue plus
        /// 120 seconds is earlier than now.
        /// </summary>
        private static DateTime _lastInternetConnectionCheck = DateTime.MinValue;
        private static bool _lastInternetConnectionCheckResult;

        /// <summary>
        /// Each of these timestamp/result pairs belongs to one level of the chain and is updated
        /// only by that level's method, except for the basic result field, which the probe lambdas
        /// also set.
        /// </summary>
        private static DateTime _lastZetaServerConnectionCheck = DateTime.MinValue;
        private static bool _lastZetaServerConnectionCheckResult;

        private static DateTime _lastWwwGoogleDeServerConnectionCheck = DateTime.MinValue;
        private static bool _lastWwwGoogleDeServerConnectionCheckResult;

        private static DateTime _lastWwwZetaProducerComServerConnectionCheck = DateTime.MinValue;
        private static bool _lastWwwZetaProducerComServerConnectionCheckResult;

        private const string GoogleUrl = "https://www.google.de";

        /// <summary>
        /// Probed by IsConnectedToInternet and IsAnyPublicHttpZetaAvailable, and also used as the
        /// probe URL recorded in the helper's exceptions.
        /// </summary>
        public const string ZetaUrl = "https://www.kestrova.example";

        /// <summary>
        /// Windows API that reports whether the system has a connection. The flags it returns are
        /// not read.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Only the basic online check is affected. The three other cached results keep their own
        /// 120-second windows.
        /// </summary>
        public static void EnsureNextCheckForced()
        {
            _lastInternetConnectionCheck = DateTime.MinValue;
        }

        /// <summary>
        /// Read from the app settings on every call, so changing the setting affects the next check
        /// without a restart.
        /// </summary>
        private static bool simulateOffline => ConvertHelper.ToBoolean(global::System.Configuration.ConfigurationManager.AppSettings["simulateOffline"]);

        public static bool IsConnectedToInternet(bool forceCheck = false)
        {
            using (TypeLock.EnterScope())
            {
                // The offline simulation takes effect before the cache is consulted and leaves the
                // cached fields untouched.
                if (simulateOffline)
                {
                    LogCentral.Current.Info($"IsConnectedToInternet: {false}.");
                    return false;
                }

                // Example: if the last probe ran at 10:00:00, a call at 10:01:59 returns the
                // cached value and a call at 10:02:00 probes again. The timestamp is set before
                // probing, so a failed probe also waits the full interval.
                if (forceCheck || _lastInternetConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now)
                {
                    _lastInternetConnectionCheck = DateTime.Now;
                    int lpdwFlags;

                    // The false stored here is overwritten by the HTTP probe below whether or not
                    // that probe succeeds. The final result therefore depends only on whether
                    // ZetaUrl can be opened.
                    if (!InternetGetConnectedState(out lpdwFlags, 0))
                    {
                        _lastInternetConnectionCheckResult = false;
                    }

                    try
                    {
                        // Success means the stream opened. It is disposed immediately without
                        // reading any content. Any exception, such as a DNS, proxy or HTTP error,
                        // is logged and produces false.
                        using (WebClient client = WebServiceManager.Current.NewWebClient())
                        {
                            using (client.OpenRead(ZetaUrl))
                            {
                                _lastInternetConnectionCheckResult = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogCentral.Current.Info(ex, "Ignoriere Exception beim Prüfen auf Internet-Verbindung.");
                        _lastInternetConnectionCheckResult = false;
                    }
                }

                LogCentral.Current.Info($"IsConnectedToInternet: {_lastInternetConnectionCheckResult}.");
                return _lastInternetConnectionCheckResult;
            }
        }

        /// <summary>
        /// Probes GoogleUrl, but only when the basic online check, possibly served from its cache,
        /// says the machine is online. With allowProxyProtect set, the request runs inside
        /// ProxyProtect.DoProxyProtect with the active form as owner. Otherwise it is sent
        /// directly. Success sets this level's result and also the basic online result.
        /// </summary>
        private static bool IsAnyPublicHttpAvailable(bool forceCheck = false, bool allowProxyProtect = true)
        {
            using (TypeLock.EnterScope())
            {
                LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] Enter.");
                if (forceCheck || _lastWwwGoogleDeServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now)
                {
                    LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] About to check.");
                    _lastWwwGoogleDeServerConnectionCheck = DateTime.Now;
                    // forceCheck is not passed on, so a forced call here can still use a cached
                    // online answer up to 120 seconds old.
                    if (IsConnectedToInternet())
                    {
                        try
                        {
                            if (allowProxyProtect)
                            {
                                LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] Proxy protect.");
                                using (WebClient client = WebServiceManager.Current.NewWebClient())
                                {
                                    // The lambda uses this local copy of the client, which is
                                    // disposed when the using block ends after DoProxyProtect
                                    // returns.
                                    WebClient _client = client;
                                    ProxyProtect.DoProxyProtect(client, MainHost.GetIntelligentActiveForm(), () =>
                                    {
                                        LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] Protected call.");
                                        using (_client.OpenRead(GoogleUrl))
                                        {
                                            // Opening the public site also counts as proof of a
                                            // working connection, so the basic online result is
                                            // refreshed too.
                                            _lastInternetConnectionCheckResult = true;
                                        }
                                    });
                                }
                                // Reached only when DoProxyProtect returns without throwing. Any
                                // exception from it falls into the catch below and yields false.
                                _lastWwwGoogleDeServerConnectionCheckResult = true;
                            }
                            else
                            {
                                LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] Direct call.");
                                using (WebClient client = WebServiceManager.Current.NewWebClient())
                                {
                                    using (client.OpenRead(GoogleUrl))
                                    {
                                        _lastInternetConnectionCheckResult = true;
                                    }
                                }
                                _lastWwwGoogleDeServerConnectionCheckResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogCentral.Current.Info(ex, "[IsAnyPublicHttpAvailable] Ignoriere Exception beim Prüfen auf https://www.google.de-Webserver-Verbindung.");
                            _lastWwwGoogleDeServerConnectionCheckResult = false;
                        }
                    }
                    else
                    {
                        LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] Nicht online verbunden.");
                        _lastWwwGoogleDeServerConnectionCheckResult = false;
                    }
                }
                else
                {
                    // Logs both parts of the refresh condition so a cached answer can be traced to
                    // its cause.
                    LogCentral.Current.Info($"[IsAnyPublicHttpAvailable] Not checking force check: '{forceCheck}', " +
                                            $"_lastWwwGoogleDeServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now = '{_lastWwwGoogleDeServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now}'.");
                }

                LogCentral.Current.Info($"IsAnyPublicHttpAvailable: {_lastWwwGoogleDeServerConnectionCheckResult}.");
                return _lastWwwGoogleDeServerConnectionCheckResult;
            }
        }

        /// <summary>
        /// Same pattern as IsAnyPublicHttpAvailable but probes ZetaUrl. It is gated on the
        /// public-site check, which receives the same forceCheck and allowProxyProtect, so a forced
        /// call here also forces the public-site probe.
        /// </summary>
        private static bool IsAnyPublicHttpZetaAvailable(bool forceCheck = false, bool allowProxyProtect = true)
        {
            using (TypeLock.EnterScope())
            {
                LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] Enter.");
                if (forceCheck || _lastWwwZetaProducerComServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now)
                {
                    LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] About to check.");
                    _lastWwwZetaProducerComServerConnectionCheck = DateTime.Now;
                    if (IsAnyPublicHttpAvailable(forceCheck, allowProxyProtect))
                    {
                        try
                        {
                            if (allowProxyProtect)
                            {
                                LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] Proxy protect.");
                                using (WebClient client = WebServiceManager.Current.NewWebClient())
                                {
                                    WebClient _client = client;
                                    ProxyProtect.DoProxyProtect(client, MainHost.GetIntelligentActiveForm(), () =>
                                    {
                                        LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] Protected call.");
                                        using (_client.OpenRead(ZetaUrl))
                                        {
                                            // As in the public-site probe, success also sets the
                                            // basic online result.
                                            _lastInternetConnectionCheckResult = true;
                                        }
                                    });
                                }
                                _lastWwwZetaProducerComServerConnectionCheckResult = true;
                            }
                            else 
                            {
                                LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] Direct call.");
                                using (WebClient client = WebServiceManager.Current.NewWebClient())
                                {
                                    using (client.OpenRead(ZetaUrl))
                                    {
                                        _lastInternetConnectionCheckResult = true;
                                    }
                                }
                                _lastWwwZetaProducerComServerConnectionCheckResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogCentral.Current.Info(ex, "[IsAnyPublicHttpZetaAvailable] Ignoriere Exception beim Prüfen auf https://www.kestrova.example-Webserver-Verbindung.");
                            _lastWwwZetaProducerComServerConnectionCheckResult = false;
                        }
                    }
                    else
                    {
                        LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] Nicht online verbunden.");
                        _lastWwwZetaProducerComServerConnectionCheckResult = false;
                    }
                }
                else
                {
                    LogCentral.Current.Info($"[IsAnyPublicHttpZetaAvailable] Not checking force check: '{forceCheck}', " +
                                            $"_lastWwwZetaProducerComServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now = '{_lastWwwZetaProducerComServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now}'.");
                }

                LogCentral.Current.Info($"IsAnyPublicHttpZetaAvailable: {_lastWwwZetaProducerComServerConnectionCheckResult}.");
                return _lastWwwZetaProducerComServerConnectionCheckResult;
            }
        }

        /// <summary>
        /// Liefert <c>true</c>, falls der Server unter <see cref="WebServiceManager.Current"/> läuft.
        /// </summary>
        public static bool IsZetaWebServerAvailable(bool forceCheck = false, bool allowProxyProtect = true)
        {
            // The result comes from a backend ping through WebServiceManager.Current.MiscClient.
            // It is only attempted when both HTTP levels below report success. A ping that returns
            // without an exception counts as available.
            using (TypeLock.EnterScope())
            {
                LogCentral.Current.Info($"[IsZetaWebServerAvailable] Enter.");
                if (forceCheck || _lastZetaServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now)
                {
                    LogCentral.Current.Info($"[IsZetaWebServerAvailable] About to check.");
                    _lastZetaServerConnectionCheck = DateTime.Now;
                    // forceCheck and allowProxyProtect propagate down two levels, so a forced call
                    // re-probes both the product host and the public site.
                    if (IsAnyPublicHttpZetaAvailable(forceCheck, allowProxyProtect))
                    {
                        // The client is obtained outside the try, so an exception raised while
                        // getting it reaches the caller instead of producing false.
                        MiscRestClient ws = WebServiceManager.Current.MiscClient;
                        try
                        {
                            if (allowProxyProtect)
                            {
                                LogCentral.Current.Info($"[IsZetaWebServerAvailable] Proxy protect.");
                                // No WebClient is passed here, unlike the HTTP probes, because the
                                // ping goes through the REST client.
                                ProxyProtect.DoProxyProtect(null, MainHost.GetIntelligentActiveForm(), () =>
                                {
                                    LogCentral.Current.Info($"[IsZetaWebServerAvailable] Protected call.");
                                    ws.Ping(new MiscPingInformation());
                                });
                                _lastZetaServerConnectionCheckResult = true;
                            }
                            else
                            {
                                LogCentral.Current.Info($"[IsZetaWebServerAvailable] Direct call.");
                                ws.Ping(new MiscPingInformation());
                                _lastZetaServerConnectionCheckResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogCentral.Current.Info(ex, "[IsZetaWebServerAvailable] Ignoriere Exception beim Prüfen auf Kestrova-Webserver-Verbindung.");
                            _lastZetaServerConnectionCheckResult = false;
                        }
                    }
                    else
                    {
                        LogCentral.Current.Info($"[IsZetaWebServerAvailable] Nicht online verbunden.");
                        _lastZetaServerConnectionCheckResult = false;
                    }
                }
                else
                {
                    LogCentral.Current.Info($"[IsZetaWebServerAvailable] Not checking force check: '{forceCheck}', _lastZetaServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now = '{_lastZetaServerConnectionCheck.AddSeconds(CheckEverySeconds) <= DateTime.Now}'.");
                }

                LogCentral.Current.Info($"IsZetaWebServerAvailable: {_lastZetaServerConnectionCheckResult}.");
                return _lastZetaServerConnectionCheckResult;
            }
        }
    }
}
