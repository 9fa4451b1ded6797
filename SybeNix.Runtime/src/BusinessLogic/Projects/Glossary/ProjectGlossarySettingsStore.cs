/*
 * Keeps a project's glossary as one JSON string in the project's dynamic settings, under
 * RawSettingsKey, and reads and writes it through the codec. Load decodes whatever is stored. Save
 * performs an optimistic-concurrency write: while holding a lock on the project's settings object,
 * it reloads, compares revisions, stamps the next revision, validates, encodes and stores. Each
 * outcome is reported as one of the ProjectGlossarySaveResult variants.
 */
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

/// <summary>
/// Persists one dedicated glossary payload in the project dynamic settings.
/// </summary>
public sealed class ProjectGlossarySettingsStore
{
    public const string RawSettingsKey = "Ai.ProjectGlossary.v1";

    public const int MaxEntriesPerDocument = ProjectGlossaryContract.MaximumProjectEntries;
    private readonly ProjectGlossaryDocumentCodec codec;

    public ProjectGlossarySettingsStore(ProjectGlossaryDocumentCodec? codec = null)
    {
        // Passing null uses a default codec.
        this.codec = codec ?? new ProjectGlossaryDocumentCodec();
    }

    public ProjectGlossaryDecodeResult Load(Project project)
    {
        ArgumentNullException.ThrowIfNull(project);
        // A missing or blank value decodes as an empty, valid glossary.
        string? raw = ConvertHelper.ToString(project.Settings.DynamicSettings[RawSettingsKey]);
        return codec.Decode(raw);
    }

    /// <summary>
    /// Writes only when <paramref name="expectedRevision"/> matches the stored revision.
    /// Every successful write returns the new durable document with the next revision.
    /// </summary>
    public ProjectGlossarySaveResult Save(
        Project project,
        ProjectGlossaryDocument document,
        long expectedRevision)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(document);

        // Saves that lock the same settings object run one at a time, so the reload, the revision
        // check and the write cannot interleave with one another.
        lock (project.Settings)
        {
            var current = Load(project);
            if (!current.IsValid || current.Document == null)
            {
                // A stored payload that cannot be decoded blocks every save until it is fixed
                // elsewhere.
                return ProjectGlossarySaveResult.InvalidStoredDocument(current.Issues);
            }

            // For example, a stored revision of 4 with an expected revision of 3 returns
            // Conflict(4) and writes nothing; a negative expected revision always conflicts.
            if (expectedRevision < 0 || current.Document.Revision != expectedRevision)
            {
                return ProjectGlossarySaveResult.Conflict(current.Document.Revision);
            }

            // The caller's Version and Revision are overwritten. The stored revision has already
            // passed validation, so the checked increment cannot overflow.
            var next = document with
            {
                Version = 1,
                Revision = checked(expectedRevision + 1)
            };
            var validation = codec.Validate(next);
            if (!validation.IsValid || validation.Document == null)
            {
                return ProjectGlossarySaveResult.InvalidCandidate(validation.Issues);
            }

            // The normalized document is both stored and returned, so it can differ in text from
            // what the caller passed in.
            project.Settings.DynamicSettings[RawSettingsKey] = codec.Encode(validation.Document);
            project.Settings.Store();
            return ProjectGlossarySaveResult.Success(validation.Document);
        }
    }
}

/// <summary>
/// Save outcome. A conflict leaves the durable payload untouched and exposes the current
/// revision for an explicit reload; success returns the durable document selected by the store.
/// </summary>
public sealed record ProjectGlossarySaveResult(
    bool IsSuccess,
    bool IsConflict,
    bool StoredDocumentIsInvalid,
    long CurrentRevision,
    ProjectGlossaryDocument? Document,
    IReadOnlyList<ProjectGlossaryValidationIssue> Issues)
{
    public static ProjectGlossarySaveResult Success(ProjectGlossaryDocument document)
    {
        return new ProjectGlossarySaveResult(true, false, false, document.Revision, document, Array.Empty<ProjectGlossaryValidationIssue>());
    }

    public static ProjectGlossarySaveResult Conflict(long revision)
    {
        return new ProjectGlossarySaveResult(false, true, false, revision, null, Array.Empty<ProjectGlossaryValidationIssue>());
    }

    public static ProjectGlossarySaveResult InvalidStoredDocument(IReadOnlyList<ProjectGlossaryValidationIssue> issues)
    {
        // CurrentRevision is -1 whenever no revision is known.
        return new ProjectGlossarySaveResult(false, false, true, -1, null, issues);
    }

    public static ProjectGlossarySaveResult InvalidCandidate(IReadOnlyList<ProjectGlossaryValidationIssue> issues)
    {
        return new ProjectGlossarySaveResult(false, false, false, -1, null, issues);
    }
}
