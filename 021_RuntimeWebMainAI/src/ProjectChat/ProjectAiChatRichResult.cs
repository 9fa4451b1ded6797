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
    public ProjectKnowledge.ProjectKnowledgeQueryStep? ExportQuery { get; init; }

    public IReadOnlyList<string> AppliedConstraints { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Excel export needs a query to rerun, and metric results never export even when one is set,
    /// so setting ExportQuery alone does not enable export.
    /// </summary>
    public bool CanExportExcel => ExportQuery is not null && Kind != ProjectAiChatRichResultKind.Metric;
}
