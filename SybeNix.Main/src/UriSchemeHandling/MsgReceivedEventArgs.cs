/*
 * Carries one IPC request's values to MessageReceived subscribers and collects their reply for
 * serialization.
 */
namespace SybeNix.Main.UriSchemeHandling;

/// <summary />
public class MsgReceivedEventArgs : EventArgs
{
    /// <summary />
    public MsgReceivedEventArgs(Dictionary<string, string> receivedValues)
    {
        // A null dictionary, as from deserializing a JSON null, becomes empty.
        this.ReceivedValues = receivedValues ?? [];
        this.SendValues = [];
    }

    /// <summary />
    public Dictionary<string, string> ReceivedValues { get; }
    /// <summary />
    public Dictionary<string, string> SendValues { get; }
}
