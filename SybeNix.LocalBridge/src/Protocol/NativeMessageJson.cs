using System.Text.Json;

namespace SybeNix.LocalBridge.Protocol;

/// <summary>camelCase JSON, names read case-insensitively, as the browser extension sends them.</summary>
public static class NativeMessageJson
{
    public static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);
}
