namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>
/// Rows may hold fewer than TotalCount entries; IsTruncated marks a partial set.
/// </summary>
public sealed record ProjectAiChatRichResult(
    string ResultId,
    ProjectAiChatRichResultKind Kind,
    string Title,
    long? TotalCount,
    IReadOnlyList<ProjectKnowledge.ProjectKnowledgeColumn> Columns,
    IReadOnlyList<ProjectKnowledge.ProjectKnowledgeRow> Rows,
    bool IsTruncated = false)
{
    /// <summary>
    /// A result by its callers' names for the total count of its source rows and whether the rows shown were cut.
    /// Internal, so that JSON reads a result through the record's own constructor.
    /// </summary>
    internal ProjectAiChatRichResult(string ResultId, ProjectAiChatRichResultKind Kind, string Title, int SourceTotalCount,
        IReadOnlyList<ProjectKnowledge.ProjectKnowledgeColumn> Columns, IReadOnlyList<ProjectKnowledge.ProjectKnowledgeRow> Rows,
        bool Truncated)
        : this(ResultId, Kind, Title, (long?)SourceTotalCount, Columns, Rows, Truncated)
    {
    }

    public ProjectKnowledge.ProjectKnowledgeQueryStep? ExportQuery { get; init; }

    public IReadOnlyList<string> AppliedConstraints { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Excel export needs a query to rerun, and metric results never export even when one is set,
    /// so setting ExportQuery alone does not enable export.
    /// </summary>
    public bool CanExportExcel => ExportQuery is not null && Kind != ProjectAiChatRichResultKind.Metric;
}
