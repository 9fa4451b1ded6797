using System;
using SybeNix.Main.WebAccess.BackendContracts;

namespace SybeNix.Main.WebAccess.BackendClients
{
    /// <summary>
    /// Wraps the misc routes, ping and generic call, posting through BackendRestClient against the
    /// stored base URI.
    /// </summary>
    internal sealed class MiscRestClient
    {
        private readonly Uri _serviceBaseUri;

        public MiscRestClient(Uri serviceEndpoint)
        {
            _serviceBaseUri = serviceEndpoint;
        }

        public MiscPingResult Ping(MiscPingInformation information)
        {
            return BackendRestClient.Post<MiscPingInformation, MiscPingResult>(_serviceBaseUri, "api/v1/misc/ping", information);
        }

        public System.Threading.Tasks.Task<MiscPingResult> PingAsync(MiscPingInformation information)
        {
            return BackendRestClient.PostAsync<MiscPingInformation, MiscPingResult>(_serviceBaseUri, "api/v1/misc/ping", information);
        }

        /// <summary>
        /// Posts a generic call. The relative route is handed to BackendRestClient without a
        /// leading slash, unlike the absolute URI that UpdateCheckEndpoint builds.
        /// </summary>
        public CallResult Call(CallInformation information)
        {
            return BackendRestClient.Post<CallInformation, CallResult>(_serviceBaseUri, "api/v1/misc/call", information);
        }

        public System.Threading.Tasks.Task<CallResult> CallAsync(CallInformation information)
        {
            return BackendRestClient.PostAsync<CallInformation, CallResult>(_serviceBaseUri, "api/v1/misc/call", information);
        }
    }
}
