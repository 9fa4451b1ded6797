/*
 * Holds AI feature switches, all off by default, and preset size limits, each of which its setter
 * can replace.
 */
namespace RuntimeWebMain.Services;

public sealed class AiSettings : IAiSettings
{
    public bool Enabled { get; set; }
    public bool ExternalEgressEnabled { get; set; }
    public bool ToolsEnabled { get; set; }
    public bool ContentLoggingEnabled { get; set; }
    public bool PerRequestProfileOverrideEnabled { get; set; }
    public int MaximumMessages { get; set; } = 100;
    public int MaximumContentPartsPerMessage { get; set; } = 50;
    public int MaximumGroundingSources { get; set; } = 500;
    /// <summary>
    /// 1024 * 256 = 262,144 characters per text part.
    /// </summary>
    public int MaximumTextCharactersPerPart { get; set; } = 1024 * 256; // 256 KB
    /// <summary>
    /// Uses a long and holds 1024 * 1024 * 20 = 20,971,520 bytes by default.
    /// </summary>
    public long MaximumAttachmentBytes { get; set; } = 1024 * 1024 * 20; // 20 MB
    public int MaximumOutputTokens { get; set; } = 1024 * 32; // 32K tokens
}
