namespace SybeNix.LocalBridge.Execution;

/// <summary>The file the local operator chose, or Canceled with no file.</summary>
public sealed record LinkedFilePickResult(bool Canceled, string? FilePath, string? FileName);
