/*
 * Prepares outgoing request models and reads responses for the backend. Every request is stamped
 * with time, API key, machine, user, process, project and session data, and the session ID of
 * every response is stored back into WebServiceManager for the next request. CreateInfo supplies
 * the server URL and proxy that callers use to build a transport.
 */
using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.LicensingV05;
using SybeNix.Main.AppHost;
using SybeNix.Main.WebAccess;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeFrontend.BackendCommunication;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Main.ServerBackend
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Helper for backend communication.
    /// </summary>
    public static class ServerBackendCommunicationHelper
    {
        /// <summary>
        /// Fill outgoing model with all needed values.
        /// </summary>
        public static T FillForSendToServer<T>(this T model, Project hintProject)
            where T : ClientServerCommunicationToServerBaseModel
        {
            // A null model yields default, and none of the shared state is read.
            if (model == null) return default;

            model.TimeStamp = DateTime.Now;
            model.ApiKey = WebServiceManager.Current.ServerApiKey;
            model.ClientMachineUnique = LicensingManager.GetPcid();
            // Joins account and domain name, so "user" and "DOMAIN" give "user@DOMAIN".
            model.ClientUserUnique = Environment.UserName + "@" + Environment.UserDomainName;
            // The process ID tells apart several running instances on one machine.
            model.ClientInstanceUnique = Process.GetCurrentProcess().Id.ToString();
            model.ProjectUnique = GetProjectUnique(hintProject);
            model.ClientProjectLocalFolderPath = GetProjectBaseFolderPath(hintProject);
            model.ProjectUserUnique = MainHost.Current.CurrentUser?.SamName;
            // Falls back to 0 when CurrentUser is null.
            model.ProjectUserID = MainHost.Current.CurrentUser?.ID ?? 0;
            model.Language2 = MainHost.Current.UsedUILanguage2;
            model.SessionID = WebServiceManager.Current.ServerSessionID;
            model.ClientMachineName = Environment.MachineName;
            model.ClientUserName = Environment.UserName;
            model.ClientUserDomainName = Environment.UserDomainName;

            return model;
        }

        private static string GetProjectUnique(Project hintProject)
        {
            // A given hintProject is used whether or not it is loaded; without a hint, the current
            // project counts only when it is loaded. For example, a null hint with an unloaded
            // current project gives null.
            Project project = hintProject ?? MainHost.Current.CurrentProject;
            project = project?.IsLoaded == true ? project : null;
            if (project == null && hintProject != null)
                project = hintProject;

            // A null project gives a null ID string, not an empty one.
            return project?.UniqueID.ToString();
        }

        private static string GetProjectBaseFolderPath(Project hintProject)
        {
            // Uses the same selection rule as GetProjectUnique.
            Project project = hintProject ?? MainHost.Current.CurrentProject;
            project = project?.IsLoaded == true ? project : null;
            if (project == null && hintProject != null)
                project = hintProject;

            return project?.BaseFolderPathFlat;
        }

        /// <summary>
        /// Read incoming response from server.
        /// </summary>
        public static T FillFromReceiveFromServer<T>(this T model)
            where T : ClientServerCommunicationFromServerBaseModel
        {
            // A null response leaves the stored session ID as it is.
            if (model == null) return default;

            // update server session ID
            WebServiceManager.Current.ServerSessionID = model.SessionID;

            return model;
        }

        public static ServerBackendWebApiCallerInformation CreateInfo()
        {
            IApplicationServerInformationProvider serverInfoProvider = MainHost.Current;
            return new ServerBackendWebApiCallerInformation
            {
                Url = serverInfoProvider.Url,
                Proxy = serverInfoProvider.Proxy
            };
        }
    }
}
