namespace RuntimeWebMain.AI.ProjectKnowledge.Content;

/// <summary>Resource ceilings for one live extraction. The binary API and AI authorization independently enforce the same resource boundaries.</summary>
public static class ProjectContentLimits
{
    /// <summary>Maximum opaque source file size; PDF, text, and container extraction resources differ.</summary>
    public const long MaximumFileBytes = 5L * 1024 * 1024;
    /// <summary>Maximum text accepted by the bounded segmenter.</summary>
    public const int MaximumExtractedCharacters = 120_000;
    /// <summary>Maximum archive and document-container entries. A candidate OOXML package is the OPC container of a bounded document/workbook/presentation.</summary>
    public const int MaximumArchiveEntries = 2_000;
    /// <summary>Maximum cumulative expanded archive bytes.</summary>
    public const long MaximumExpandedBytes = 20L * 1024 * 1024;
    /// <summary>Maximum number of documents extracted while answering one query.</summary>
    public const int MaximumLiveExtractionsPerQuery = 50;
    /// <summary>Maximum PDF pages examined.</summary>
    public const int MaximumPdfPages = 100;
    /// <summary>Maximum segments emitted per document.</summary>
    public const int MaximumChunksPerDocument = 250;
    /// <summary>Approximate excerpt size.</summary>
    public const int ChunkCharacters = 1_200;
    /// <summary>Overlap for boundary recall.</summary>
    public const int ChunkOverlapCharacters = 160;
}
