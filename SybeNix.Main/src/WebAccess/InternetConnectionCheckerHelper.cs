/*
 * Turns two of InternetConnectionChecker's checks into guard calls. Each returns true when the
 * target is reachable. Otherwise it throws MustHaveInternetConnectionException carrying the
 * caller's reason, or returns false when throwing is turned off. The exception's Data holds the
 * probe URL under a fixed key.
 */
using SybeNix.Main.AppHost;

namespace SybeNix.Main.WebAccess
{
    internal static class InternetConnectionCheckerHelper
    {
        /// <summary>
        /// forceCheck reaches IsConnectedToInternet unchanged. Otherwise a result cached within the
        /// last 120 seconds may be returned.
        /// </summary>
        public static bool CheckOrThrowIfNotConnected(string reason, bool throwIfNoInternetConnection = true, bool forceCheck = false)
        {
            if (InternetConnectionChecker.IsConnectedToInternet(forceCheck))
            {
                return true;
            }
            if (throwIfNoInternetConnection)
            {
                throw new MustHaveInternetConnectionException(reason)
                {
                    Data =
                    {
                        ["Zeta Probe URL"] = "https://www.kestrova.example",
                    }
                };
            }
            return false;
        }

        /// <summary>
        /// Runs the full chain with proxy protection on. throwIfNoInternetConnection also decides
        /// whether an unreachable web server throws or returns false.
        /// </summary>
        public static bool CheckOrThrowZetaWebServerNotAvailable(string reason, bool throwIfNoInternetConnection = true, bool forceCheck = false)
        {
            if (InternetConnectionChecker.IsZetaWebServerAvailable(forceCheck, allowProxyProtect: true))
            {
                return true;
            }
            if (throwIfNoInternetConnection)
            {
                throw new MustHaveInternetConnectionException(reason)
                {
                    Data =
                    {
                        ["Zeta Probe URL"] = "https://www.kestrova.example",
                    }
                };
            }
            return false;
        }
    }
}
