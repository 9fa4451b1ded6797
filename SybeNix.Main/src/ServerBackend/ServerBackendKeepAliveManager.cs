/*
 * Throttles a periodic keep-alive: a CheckProcess call fires at most once per 60 seconds, runs
 * completion checks for a loaded current project, and queues a ping to the backend.
 */
using System;
using SybeNix.Main.AppHost;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Ping;

namespace SybeNix.Main.ServerBackend
{
    public sealed class ServerBackendKeepAliveManager
    {
        private readonly TimeSpan _keepAliveInterval = TimeSpan.FromSeconds(60);

        /// <summary>
        /// MinValue makes the first CheckProcess call fire immediately.
        /// </summary>
        private DateTime _lastKeepAlive = DateTime.MinValue;

        public void CheckProcess()
        {
            DateTime now = DateTime.Now;
            if (now - _lastKeepAlive > _keepAliveInterval)
            {
                // The timestamp is updated before the work, so the steps below are not retried
                // within the interval if they throw.
                _lastKeepAlive = now;
                var project = MainHost.Current.CurrentProject;
                if (project is {IsLoaded: true})
                {
                    MainHost.Current.CheckRunCompletions(project);
                }

                // The ping is queued on the thread pool, so this call does not wait and the ping
                // result is discarded.
                ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<PingInfoModel, PingResultModel>
                {
                    CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                    MethodName = "Ping",
                    InputModel = new PingInfoModel()
                    {
                        Action = "KeepAlive"
                    }
                });
            }
        }
    }
}
