/*
 * Settable policy model: a schema version, process actions and linked-file settings (permission
 * flags, allowed roots, extensions, folder-mapping file paths), plus artifact and
 * completion-manifest shapes.
 */
namespace SybeNix.LocalBridge.Policy;

public sealed class BridgePolicy
{
    public int SchemaVersion { get; set; }
    public ConfiguredProcessAction[] ProcessActions { get; set; } = [];
    public LinkedFilePolicy LinkedFiles { get; set; } = new();
}

public sealed class LinkedFilePolicy
{
    public bool Enabled { get; set; }
    public bool AllowOpen { get; set; }
    public bool AllowReveal { get; set; }
    public bool AllowCreateLinks { get; set; }
    /// <summary>
    /// Array properties default to empty rather than null, so unset lists read as empty.
    /// </summary>
    public string[] AllowedRoots { get; set; } = [];
    public string[] AllowedExtensions { get; set; } = [];
    public string[] FolderMappingFilePaths { get; set; } = [];
}

public sealed class ConfiguredProcessArtifact
{
    public string FileName { get; set; }
    public string Path { get; set; } = string.Empty;
    /// <summary>
    /// Artifacts count as required unless Required is explicitly set false.
    /// </summary>
    public bool Required { get; set; } = true;
}

public sealed class ConfiguredProcessCompletionManifest
{
    public bool AllowAttachments { get; set; }
    public bool AllowDynamicAttachments { get; set; }
    public string Path { get; set; } = string.Empty;
}
