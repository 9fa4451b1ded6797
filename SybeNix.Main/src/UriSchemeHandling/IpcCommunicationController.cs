/*
 * Hosts a local IPC server, publishes its port in shared port storage, and answers each incoming
 * JSON request by raising MessageReceived. The request body is deserialized into a string
 * dictionary, subscribers fill the event's SendValues, and that dictionary goes back as indented
 * JSON. NotifyProjectLoaded and NotifyProjectUnloaded rewrite the stored entry for the same port,
 * and disposal clears it and stops the server.
 */
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;


namespace SybeNix.Main.UriSchemeHandling;

/// <summary />
public sealed class IpcCommunicationController : IDisposable
{
    /// <summary/>
    public IpcCommunicationController()
    {
        this._server = new ZetaIpc.Runtime.Server.IpcServer();
        this._server.Start();
        this._myServerPort = this._server.Port;
        // The port is registered right after Start, with no project values until
        // NotifyProjectLoaded supplies them.
        MitaLor.Shared.UsedPortStorage.StoreUsedPort(this._myServerPort, null);

        this._server.ReceivedRequest += (_, e) =>
        {
            var logger = LogCentral.Current;
            logger.Info("Received IPC communication message request:");
            logger.Info(e.Request);
            logger.Info("---");

            var args = new MsgReceivedEventArgs(JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Request));
            // Subscribers run synchronously here, so whatever they add to SendValues ends up in
            // the response. With no subscriber, the response is an empty JSON object.
            this.MessageReceived?.Invoke(this, args);

            string responseStr = JsonConvert.SerializeObject(args.SendValues, Formatting.Indented);
            e.Response = responseStr;
            e.Handled = true;

            logger.Info("Sending IPC communication message response:");
            logger.Info(e.Response);
            logger.Info("---");
        };
    }

    private readonly ZetaIpc.Runtime.Server.IpcServer _server;
    private readonly int _myServerPort;

    public void NotifyProjectLoaded(Runtime.Code.BusinessLogic.Projects.Project project)
    {
        MitaLor.Shared.UsedPortStorage.StoreUsedPort(this._myServerPort, new(StringComparer.OrdinalIgnoreCase)
        {
            { "ProjectUniqueID", project.GetUniqueIDShort() },
            { "ProjectFolderPath", project.BaseFolderPathFlat },
        });
    }

    public void NotifyProjectUnloaded()
    {
        MitaLor.Shared.UsedPortStorage.StoreUsedPort(this._myServerPort, null);
    }

    /// <summary />
    public event EventHandler<MsgReceivedEventArgs>? MessageReceived;


    /// <summary />
    ~IpcCommunicationController()
    {
        this.doDispose();
        GC.SuppressFinalize(this);
    }

    void IDisposable.Dispose()
    {
        this.doDispose();
        GC.SuppressFinalize(this);
    }

    private void doDispose()
    {
        MitaLor.Shared.UsedPortStorage.ClearUsedPort(this._myServerPort);
        this._server.Stop();
    }
}
