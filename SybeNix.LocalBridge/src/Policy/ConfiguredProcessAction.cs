namespace SybeNix.LocalBridge.Policy;

/// <summary>
/// One program the local policy allows a caller to start. Arguments are templates whose
/// "{{name}}" placeholders take the request's values.
/// </summary>
public sealed class ConfiguredProcessAction
{
    public string Id { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string ExecutablePath { get; set; } = string.Empty;
    public string[] Arguments { get; set; } = [];
    public string? WorkingDirectory { get; set; }
    public bool WaitForExit { get; set; } = true;
    public int TimeoutSeconds { get; set; } = 300;
    public bool AllowProcessTermination { get; set; }
    public ConfiguredProcessArtifact[] Artifacts { get; set; } = [];
    public ConfiguredProcessCompletionManifest? CompletionManifest { get; set; }
}
