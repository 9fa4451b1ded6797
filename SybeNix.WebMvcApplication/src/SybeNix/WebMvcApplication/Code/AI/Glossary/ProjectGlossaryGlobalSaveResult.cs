/*
 * Outcome of a global glossary save. The factories set the flags, revision, record and issue list
 * so that each case is self-consistent.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Glossary;

using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

public sealed record ProjectGlossaryGlobalSaveResult(
    bool IsSuccess,
    bool IsConflict,
    long CurrentRevision,
    ProjectGlossaryGlobalRecord? Record,
    IReadOnlyList<ProjectGlossaryValidationIssue> Issues)
{
    /// <summary>
    /// CurrentRevision is copied from the saved record, so callers can read it without checking
    /// Record.
    /// </summary>
    public static ProjectGlossaryGlobalSaveResult Success(ProjectGlossaryGlobalRecord record) =>
        new(true, false, record.Revision, record, Array.Empty<ProjectGlossaryValidationIssue>());

    public static ProjectGlossaryGlobalSaveResult Conflict(long revision) =>
        new(false, true, revision, null, Array.Empty<ProjectGlossaryValidationIssue>());

    /// <summary>
    /// Invalid carries revision -1 and no record; only this case returns a non-empty issue list.
    /// </summary>
    public static ProjectGlossaryGlobalSaveResult Invalid(IReadOnlyList<ProjectGlossaryValidationIssue> issues) =>
        new(false, false, -1, null, issues);
}
