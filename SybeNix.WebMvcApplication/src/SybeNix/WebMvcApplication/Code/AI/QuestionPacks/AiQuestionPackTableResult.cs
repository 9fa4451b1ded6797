/*
 * One result table of a step, with its columns, rows, an optional total count and a truncation
 * flag.
 */
using RuntimeWebMain.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.QuestionPacks;

public sealed record AiQuestionPackTableResult(
    string Title,
    IReadOnlyList<ProjectKnowledgeColumn> Columns,
    IReadOnlyList<ProjectKnowledgeRow> Rows,
    long? TotalCount,
    bool IsTruncated);
