namespace SybeNix.LocalBridge.Execution;

/// <summary>Normalized resolution result for a linked file.</summary>
internal sealed record LinkedFileResolution(string FullPath, bool WasMapped);
