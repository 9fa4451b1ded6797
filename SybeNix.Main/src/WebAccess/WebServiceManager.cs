/*
 * Holds one lazily created instance that provides backend REST clients, the effective web proxy,
 * backend server settings and a session id. The proxy getter starts from the system proxy and
 * overlays credentials saved in persistent storage. Saving a proxy stores it and clears the three
 * cached clients, so each client is rebuilt on its next use. Client endpoints come from an app
 * setting when one is present, otherwise from a built-in default passed through BackendHelper. The
 * remaining helpers download URLs to temporary files, create WebClients with the same proxy, and
 * turn exceptions from a guarded call into a failure callback.
 */
using System;
using System.Configuration;
using System.Net;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.BackendRuntime;
using SybeNix.Main.AppHost;
using SybeNix.Main.WebAccess.BackendClients;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Http;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using SybeNix.RuntimeFrontend.Configuration;

namespace SybeNix.Main.WebAccess
{
    internal sealed class WebServiceManager
    {
        private WebServiceManager()
        {
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance only once, even when several
        /// threads ask for it at the same time.
        /// </summary>
        public static WebServiceManager Current => CurrentInstance.Value;

        public IWebProxy WebProxy
        {
            // The proxy is built afresh on every read. The address comes from the system proxy,
            // and only the saved proxy's NetworkCredential is taken over, copied into a new
            // instance. A null system proxy is returned as null even when credentials were saved,
            // and saved credentials of any other ICredentials type are ignored.
            get
            {
                var webProxy = WebProxyHelper.SafeGetSystemWebProxy();
                
                var savedProxy = StringHelper.DeserializeFromString<WebProxySerializator>(PersistanceHelper.RestoreValue("WebServiceProxy") as string, true);
                if (webProxy is not null && savedProxy?.WebProxy?.Credentials is NetworkCredential credentials)
                {
                    var cred = new NetworkCredential(credentials.UserName, credentials.Password, credentials.Domain);

                    webProxy.Credentials = cred;
                }

                return webProxy;
            }
            private set
            {
                // Clearing the cached clients makes each getter rebuild its client, with a freshly
                // generated endpoint, the next time it is accessed.
                PersistanceHelper.SaveValue("WebServiceProxy", StringHelper.SerializeToString(new WebProxySerializator(value)));

                _checkUpdateClient = null;
                _dynamicCodeLoaderClient = null;
                _miscClient = null;
            }
        }

        private DynamicCodeLoaderRestClient _dynamicCodeLoaderClient;
        public DynamicCodeLoaderRestClient DynamicCodeLoaderClient
        {
            get
            {
                // The client is built once and reused until a proxy change clears the field.
                if (_dynamicCodeLoaderClient == null)
                {
                    var clientEndpoint = generateEndpoint("https://backend.example/modules/6.0/Backend", "ws.url.dynamicCodeLoader");

#pragma warning disable 618
                    _dynamicCodeLoaderClient = new DynamicCodeLoaderRestClient(clientEndpoint);
#pragma warning restore 618
                }

                return _dynamicCodeLoaderClient;
            }
        }

        private CheckUpdateRestClient _checkUpdateClient;
        public CheckUpdateRestClient CheckUpdateClient
        {
            get
            {
                if (_checkUpdateClient == null)
                {
                    var clientEndpoint = generateEndpoint("https://backend.example/modules/6.0/Backend", "ws.url.checkUpdate");

#pragma warning disable 618
                    _checkUpdateClient = new CheckUpdateRestClient(clientEndpoint);
#pragma warning restore 618
                }

                return _checkUpdateClient;
            }
        }

        
        private MiscRestClient _miscClient;
        public MiscRestClient MiscClient
        {
            get
            {
                if (_miscClient == null)
                {
                    var clientEndpoint = generateEndpoint("https://backend.example/modules/6.0/Backend", "ws.url.miscHelper");

#pragma warning disable 618
                    _miscClient = new MiscRestClient(clientEndpoint);
#pragma warning restore 618
                }

                return _miscClient;
            }
        }

        /// <summary>
        /// A non-empty app setting under alternativeLookupKey replaces the default URL; for
        /// example, a value configured for ws.url.checkUpdate is used instead of the built-in
        /// address. The result then passes through BackendHelper.ReplaceDefaultBackendUrl, and new
        /// Uri throws UriFormatException if the final string is not an absolute URI.
        /// </summary>
        private Uri generateEndpoint(string url, string alternativeLookupKey)
        {
            if (!string.IsNullOrEmpty(alternativeLookupKey))
            {
                var customValue = ConfigurationManager.AppSettings[alternativeLookupKey];
                if (!string.IsNullOrEmpty(customValue))
                {
                    url = customValue;
                }
            }

            var endpoint = new Uri(BackendHelper.ReplaceDefaultBackendUrl(url));
            // The proxy is read only for the log line below; the returned Uri carries no proxy.
            var proxy = WebProxy;

            LogCentral.Current.LogInfo($"Creating REST backend endpoint '{endpoint}' with Proxy '{proxy?.GetProxy(endpoint)}'.");

            return endpoint;
        }

        /// <summary>
        /// On success the caller owns the returned temporary file and must dispose it. If the
        /// download throws, the file is disposed first and the same exception is rethrown.
        /// </summary>
        public ZetaTemporaryFileCreator DownloadTemporaryFile(string url, Cancelable cancelable = null)
        {
            var tempFile = new ZetaTemporaryFileCreator();
            try
            {
                FromUrlDownloader.DownloadToFile(url, tempFile.FilePath, cancelable, WebProxy);

                return tempFile;
            }
            catch (Exception)
            {
                tempFile.Dispose();
                throw;
            }
        }

        private static readonly Lazy<WebServiceManager> CurrentInstance = new(() => new WebServiceManager());

        public string ServerUrl
        {
            // Each access creates a new FrontendConfiguration over MainHost.Current, so nothing is
            // cached here.
            get => new FrontendConfiguration(MainHost.Current).BackendServerUrl;
            set
            {
                var config = new FrontendConfiguration(MainHost.Current);
                config.BackendServerUrl = value;
            }
        }

        public string ServerApiKey
        {
            get => new FrontendConfiguration(MainHost.Current).BackendServerApiKey;
            set
            {
                var config = new FrontendConfiguration(MainHost.Current);
                config.BackendServerApiKey = value;
            }
        }

        private string _sessionID;
        /// <summary>
        /// The session id is generated lazily as a GUID string. Assigning null or an empty string
        /// makes the next read generate a new one; for example, setting "" and then reading returns
        /// a fresh GUID, not "".
        /// </summary>
        public string ServerSessionID
        {
            get
            {
                if (string.IsNullOrEmpty(_sessionID))
                    _sessionID = Guid.NewGuid().ToString();
                return _sessionID;
            }
            set
            {
                _sessionID = value;
            }
        }

        /// <summary>
        /// Going through the private setter also clears the cached clients. Flush runs only when a
        /// storage is present.
        /// </summary>
        public void SetProxySettings(IWebProxy webProxy)
        {
            WebProxy = webProxy;
            PersistanceHelper.Storage?.Flush();
        }

        public delegate void SimpleAction();

        public delegate void SimpleActionFailure(Exception x);

        public delegate void SimpleActionSuccess();

        /// <summary>
        /// A null action does nothing and calls neither callback. Exceptions from action are logged
        /// and handed to onFailure instead of propagating. onSuccess and onFailure both run outside
        /// the try, so an exception thrown by either one reaches the caller.
        /// </summary>
        public static void GuardWebServiceCall(
            SimpleAction action,
            SimpleActionFailure onFailure,
            SimpleActionSuccess onSuccess
        )
        {
            if (action != null)
            {
                try
                {
                    action();
                }
                catch (Exception x)
                {
                    LogCentral.Current.Error(x, "Silently caught exception during guarded web service call.");
                    // All handled.
                    onFailure?.Invoke(x);
                    return;
                }

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
        }

        /// <summary>
        /// When WebProxy returns null, the client keeps its default proxy. The caller owns the
        /// returned client and must dispose it.
        /// </summary>
        public WebClient NewWebClient()
        {
            var res = new WebClient();

            var proxy = WebProxy;
            if (proxy != null)
            {
                res.Proxy = proxy;
            }

            return res;
        }
    }
}
