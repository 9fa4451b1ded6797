using System;
using SybeNix.Main.WebAccess.BackendContracts;

namespace SybeNix.Main.WebAccess.BackendClients
{
    /// <summary>
    /// Wraps the dynamic-code-loader route. The base URI is stored unchanged, and a null one is not
    /// rejected here.
    /// </summary>
    internal sealed class DynamicCodeLoaderRestClient
    {
        private readonly Uri _serviceBaseUri;

        public DynamicCodeLoaderRestClient(Uri serviceEndpoint)
        {
            _serviceBaseUri = serviceEndpoint;
        }

        /// <summary>
        /// Asks the backend about a downloadable module. The blocking and async forms must keep
        /// posting to the same relative route.
        /// </summary>
        public DynamicCodeLoaderResult CheckDownloadModule(DynamicCodeLoaderInformation information)
        {
            return BackendRestClient.Post<DynamicCodeLoaderInformation, DynamicCodeLoaderResult>(_serviceBaseUri, "api/v1/dynamic-code-loader/check-download-module", information);
        }

        public System.Threading.Tasks.Task<DynamicCodeLoaderResult> CheckDownloadModuleAsync(DynamicCodeLoaderInformation information)
        {
            return BackendRestClient.PostAsync<DynamicCodeLoaderInformation, DynamicCodeLoaderResult>(_serviceBaseUri, "api/v1/dynamic-code-loader/check-download-module", information);
        }
    }
}
