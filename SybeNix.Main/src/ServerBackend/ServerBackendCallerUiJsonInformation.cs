/*
 * Carries what one backend JSON call needs: the request model, the target method name, the post
 * options and an optional project for stamping the request, plus how to run the call and the
 * callbacks for its result.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeFrontend.BackendCommunication;

namespace SybeNix.Main.ServerBackend
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public sealed class ServerBackendCallerUiJsonInformation<T, U>
        where T : ClientServerCommunicationToServerBaseModel
        where U : ClientServerCommunicationFromServerBaseModel
    {
        /// <summary>
        /// True lets the progress dialog wait for DefaultShowDelay; false shows it immediately.
        /// </summary>
        public bool DelayShowProgressDialog { get; set; } = true;

        public Project HintProject { get; set; }

        // i/o
        public T InputModel { get; set; }
        public string MethodName { get; set; }
        public PostJsonInformation<U> PostInfo { get; set; }

        // call
        public ServerBackendCallKind CallKind { get; set; }

        public string ThreadPoolDescription { get; set; }
        public Action<U> OnSuccess { get; set; }
        public Func<Exception, ErrorHandlingResult> OnError { get; set; }
    }
}
