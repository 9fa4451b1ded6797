/*
 * Declares read-write AI switches and numeric limits as one contract; it sets no ranges or
 * defaults of its own.
 */
namespace RuntimeWebMain.Services
{
    public interface IAiSettings
    {
        bool Enabled { get; set; }
        bool ExternalEgressEnabled { get; set; }
        bool ToolsEnabled { get; set; }
        bool ContentLoggingEnabled { get; set; }
        bool PerRequestProfileOverrideEnabled { get; set; }
        int MaximumMessages { get; set; }
        int MaximumContentPartsPerMessage { get; set; }
        int MaximumGroundingSources { get; set; }
        int MaximumTextCharactersPerPart { get; set; }
        /// <summary>
        /// Typed long, unlike the other limits, so byte counts above int range fit.
        /// </summary>
        long MaximumAttachmentBytes { get; set; }
        int MaximumOutputTokens { get; set; }
    }
}
