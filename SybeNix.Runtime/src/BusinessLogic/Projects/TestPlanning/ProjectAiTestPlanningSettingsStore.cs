/*
 * Keeps the test-planning document as JSON text under one key of a project's dynamic settings.
 * Load reads that text and passes it to the codec's Decode. Save uses optimistic concurrency.
 * Under a lock on the settings object it reloads the stored document, checks the caller's
 * revision, sets the next revision, validates and encodes the candidate, then writes and stores
 * the settings. The result record tells callers which of the four outcomes occurred.
 */
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

public sealed class ProjectAiTestPlanningSettingsStore(ProjectAiTestPlanningDocumentCodec? codec = null)
{
    /// <summary>
    /// Load and Save both use this key, so a different value would read and write a separate
    /// settings entry.
    /// </summary>
    public const string RawSettingsKey = "Ai.TestPlanning.v1";

    private readonly ProjectAiTestPlanningDocumentCodec codec = codec ?? new ProjectAiTestPlanningDocumentCodec();

    public ProjectAiTestPlanningDecodeResult Load(Project project)
    {
        ArgumentNullException.ThrowIfNull(project);
        // The decode result, with its issues, is returned unchanged.
        var raw = ConvertHelper.ToString(project.Settings.DynamicSettings[RawSettingsKey]);
        return codec.Decode(raw);
    }

    public ProjectAiTestPlanningSaveResult Save(Project project, ProjectAiTestPlanningDocument document, long expectedRevision)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(document);
        // The lock makes reload, compare and write one step only for callers that lock the same
        // Settings instance.
        lock (project.Settings)
        {
            ProjectAiTestPlanningDecodeResult current = Load(project);
            // An invalid stored entry blocks saving, so it is never overwritten.
            if (!current.IsValid || current.Document is null) return ProjectAiTestPlanningSaveResult.InvalidStoredDocument(current.Issues);
            // For example, if the stored revision is 4, expected 3 returns Conflict(4) and
            // expected 4 saves revision 5.
            if (expectedRevision < 0 || current.Document.Revision != expectedRevision) return ProjectAiTestPlanningSaveResult.Conflict(current.Document.Revision);
            // The caller's Version and Revision are ignored and replaced.
            var candidate = document with { Version = 1, Revision = checked(expectedRevision + 1) };
            ProjectAiTestPlanningDecodeResult validation = codec.Validate(candidate);
            if (!validation.IsValid || validation.Document is null) return ProjectAiTestPlanningSaveResult.InvalidCandidate(validation.Issues);
            // The normalized document from Validate is what gets encoded and returned.
            project.Settings.DynamicSettings[RawSettingsKey] = codec.Encode(validation.Document);
            project.Settings.Store();
            return ProjectAiTestPlanningSaveResult.Success(validation.Document);
        }
    }
}

public sealed record ProjectAiTestPlanningSaveResult(
    bool IsSuccess,
    bool IsConflict,
    bool StoredDocumentIsInvalid,
    long CurrentRevision,
    ProjectAiTestPlanningDocument? Document,
    IReadOnlyList<ProjectAiTestPlanningValidationIssue> Issues)
{
    public static ProjectAiTestPlanningSaveResult Success(ProjectAiTestPlanningDocument document) => new(true, false, false, document.Revision, document, []);
    public static ProjectAiTestPlanningSaveResult Conflict(long revision) => new(false, true, false, revision, null, []);
    /// <summary>
    /// Both invalid outcomes report -1 as the revision, and only the StoredDocumentIsInvalid flag
    /// tells them apart.
    /// </summary>
    public static ProjectAiTestPlanningSaveResult InvalidStoredDocument(IReadOnlyList<ProjectAiTestPlanningValidationIssue> issues) => new(false, false, true, -1, null, issues);
    public static ProjectAiTestPlanningSaveResult InvalidCandidate(IReadOnlyList<ProjectAiTestPlanningValidationIssue> issues) => new(false, false, false, -1, null, issues);
}
