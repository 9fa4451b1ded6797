/*
 * Asks the backend for a sign-in link and opens it through the shell, passing an optional return
 * URL along in the request.
 */
using System.Collections.Generic;
using SybeNix.Main.AppHost;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;

namespace SybeNix.Main.WebAccess
{
    internal static class WebAccessOpenFromWindowsUiController
    {
        public static void CheckOpen(string returnUrl = null)
        {
            // A call without returnUrl always opens the link. Only calls that include one honour
            // the project's ShowWindowsWebLinks setting, and a false value there also skips the
            // backend call.
            if (returnUrl != null)
            {
                if (MainHost.Current.CurrentProject.Settings.ShowWindowsWebLinks == false)
                {
                    return;
                }
            }

            MainHost.Current.ShellExecute(GetSignInUrl(returnUrl));
        }

        /// <summary>
        /// Calls the backend's GenericAction method with the Action GenerateWebOpenToken. ReturnUrl
        /// is sent only when it is given; otherwise Values is null. The result's Url entry is
        /// returned unchanged.
        /// </summary>
        internal static string GetSignInUrl(string returnUrl, ServerBackendCallKind callKind = ServerBackendCallKind.ShowProgressDialogIfApplicable)
        {
            var call = new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
            {
                CallKind = callKind,
                MethodName = "GenericAction",
                InputModel = new GenericActionInfoModel
                {
                    Action = "GenerateWebOpenToken",
                    Values = returnUrl == null ? null : new Dictionary<string, string>
                    {
                        { "ReturnUrl", returnUrl }
                    }
                }
            };

            var res = ServerBackendCallerUiHelper.CallServerBackendService(call);

            return res.Values["Url"];
        }
    }
}
