/*
 * Holds everything that describes one backend call in settable properties, with no logic of its
 * own. It carries what goes out (a T model for a named method), how the call is posted and run,
 * and the callbacks that get either the U response or the exception.
 */
namespace SybeNix.Main.ServerBackend;

using System;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeFrontend.BackendCommunication;

public sealed class ServerBackendCallerUiBsonInformation<T, U>
    where T : ClientServerCommunicationToServerBaseModel
    where U : ClientServerCommunicationFromServerBaseModel
{
    public Project HintProject { get; set; }

    public T InputModel { get; set; }

    public string MethodName { get; set; }

    public PostBsonInformation<U> PostInfo { get; set; }

    public ServerBackendCallKind CallKind { get; set; }

    public string ThreadPoolDescription { get; set; }

    /// <summary>
    /// Starts as true. A caller must set it to false explicitly.
    /// </summary>
    public bool DelayShowProgressDialog { get; set; } = true;

    public Action<U> OnSuccess { get; set; }

    /// <summary>
    /// Gets the failure's exception and returns how the caller wants it handled.
    /// </summary>
    public Func<Exception, ErrorHandlingResult> OnError { get; set; }
}
