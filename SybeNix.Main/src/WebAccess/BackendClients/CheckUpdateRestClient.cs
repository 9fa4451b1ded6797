using System;
using SybeNix.Main.WebAccess.BackendContracts;

namespace SybeNix.Main.WebAccess.BackendClients
{
    /// <summary>
    /// Wraps the backend's check-update routes, posting to them through BackendRestClient; each
    /// call comes in a blocking form and a task-returning form that use the same route.
    /// </summary>
    internal sealed class CheckUpdateRestClient
    {
        private readonly Uri _serviceBaseUri;

        public CheckUpdateRestClient(Uri serviceEndpoint)
        {
            _serviceBaseUri = serviceEndpoint;
        }

        public Uri UpdateCheckEndpoint
        {
            get { return new Uri(_serviceBaseUri.ToString().TrimEnd('/') + "/api/v1/check-update/is-update-present"); }
        }

        public UpdatePresentCheckResult IsUpdatePresent(UpdatePresentCheckInformation information)
        {
            // This route must stay equal to the one built by UpdateCheckEndpoint, since both name
            // the same service call.
            return BackendRestClient.Post<UpdatePresentCheckInformation, UpdatePresentCheckResult>(_serviceBaseUri, "api/v1/check-update/is-update-present", information);
        }

        public System.Threading.Tasks.Task<UpdatePresentCheckResult> IsUpdatePresentAsync(UpdatePresentCheckInformation information)
        {
            return BackendRestClient.PostAsync<UpdatePresentCheckInformation, UpdatePresentCheckResult>(_serviceBaseUri, "api/v1/check-update/is-update-present", information);
        }

        public UpdatePresentDownloadResult DownloadUpdate(UpdatePresentCheckInformation information)
        {
            return BackendRestClient.Post<UpdatePresentCheckInformation, UpdatePresentDownloadResult>(_serviceBaseUri, "api/v1/check-update/download-update", information);
        }

        public System.Threading.Tasks.Task<UpdatePresentDownloadResult> DownloadUpdateAsync(UpdatePresentCheckInformation information)
        {
            return BackendRestClient.PostAsync<UpdatePresentCheckInformation, UpdatePresentDownloadResult>(_serviceBaseUri, "api/v1/check-update/download-update", information);
        }

        /// <summary>
        /// Posts the same request type as DownloadUpdate, but to a separate route with its own
        /// result type; the two are not interchangeable.
        /// </summary>
        public UpdatePresentDownloadResult2 DownloadUpdate2(UpdatePresentCheckInformation information)
        {
            return BackendRestClient.Post<UpdatePresentCheckInformation, UpdatePresentDownloadResult2>(_serviceBaseUri, "api/v1/check-update/download-update2", information);
        }

        public System.Threading.Tasks.Task<UpdatePresentDownloadResult2> DownloadUpdate2Async(UpdatePresentCheckInformation information)
        {
            return BackendRestClient.PostAsync<UpdatePresentCheckInformation, UpdatePresentDownloadResult2>(_serviceBaseUri, "api/v1/check-update/download-update2", information);
        }
    }
}
