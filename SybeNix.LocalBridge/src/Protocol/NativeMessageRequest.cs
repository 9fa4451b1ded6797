using System.Text.Json;

namespace SybeNix.LocalBridge.Protocol;

/// <summary>One request frame from the browser extension.</summary>
public sealed class NativeMessageRequest
{
    public int ProtocolVersion { get; set; }
    public string? RequestId { get; set; }
    public string? Method { get; set; }
    public JsonElement? Parameters { get; set; }
}
