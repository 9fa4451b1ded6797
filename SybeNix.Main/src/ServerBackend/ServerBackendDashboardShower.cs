/*
 * Asks the server backend, through a blocking JSON call, to prepare an admin page for a project,
 * then opens the URL it returns. The dashboard and system-health entry points share one path and
 * differ only in the backend method name they pass.
 */
using SybeNix.Main.AppHost;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Dashboard;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Main.ServerBackend
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public class ServerBackendDashboardShower
    {
        public void ShowDashboard(Project project)
        {
            Show(project, "PrepareShowAdminServerDashboard");
        }

        public void ShowSystemHealth(Project project)
        {
            Show(project, "PrepareShowAdminSystemHealth");
        }

        /// <summary>
        /// A non-null project is sent as the hint, so its ID and folder reach the server even when
        /// it is not loaded.
        /// </summary>
        private static void Show(Project project, string methodName)
        {
            // Blocking is needed because the URL is opened right after; a null response would
            // throw on DashboardUrl.
            var response = ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<PrepareShowServerAdminDashboardInfoModel, PrepareShowServerAdminDashboardResultModel>
            {
                HintProject = project,
                CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                MethodName = methodName,
                InputModel = new PrepareShowServerAdminDashboardInfoModel()
            });
            // The server-provided URL is passed unchanged to the host's shell execution.
            MainHost.Current.ShellExecute(response.DashboardUrl);
        }
    }
}
