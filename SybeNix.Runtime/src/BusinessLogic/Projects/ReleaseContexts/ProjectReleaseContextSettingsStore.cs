/*
 * Keeps the project's release-context document as one JSON row in the Settings table, with all
 * database access going through ReleaseReviewTransaction. Load reuses the project's ambient
 * transaction when one exists and otherwise opens its own. Save uses optimistic concurrency: under
 * a lock it rereads the stored document and requires the caller's revision to match. It then bumps
 * the revision, validates through the codec and checks removed contexts against
 * ReleaseAcceptanceDecisions. Finally it updates or inserts the row, commits and refreshes the
 * in-memory setting.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

/// <summary>
/// CurrentRevision is -1 for both invalid cases; only Conflict reports the stored revision for the
/// caller to reload.
/// </summary>
public sealed record ProjectReleaseContextSaveResult(
    bool IsSuccess,
    bool IsConflict,
    bool StoredDocumentIsInvalid,
    long CurrentRevision,
    ProjectReleaseContextDocument? Document,
    IReadOnlyList<ProjectReleaseContextValidationIssue> Issues)
{
    public static ProjectReleaseContextSaveResult Success(ProjectReleaseContextDocument document) =>
        new(true, false, false, document.Revision, document, []);

    public static ProjectReleaseContextSaveResult Conflict(long currentRevision) =>
        new(false, true, false, currentRevision, null, []);

    public static ProjectReleaseContextSaveResult InvalidStoredDocument(IReadOnlyList<ProjectReleaseContextValidationIssue> issues) =>
        new(false, false, true, -1, null, issues);

    public static ProjectReleaseContextSaveResult InvalidCandidate(IReadOnlyList<ProjectReleaseContextValidationIssue> issues) =>
        new(false, false, false, -1, null, issues);
}

/// <summary>
/// Persistence owner for the exact project-local raw setting.
/// </summary>
public sealed class ProjectReleaseContextSettingsStore
{
    public const string RawSettingsKey = "Ai.ReleaseContexts.v1";
    private readonly ProjectReleaseContextDocumentCodec codec;

    public ProjectReleaseContextSettingsStore(ProjectReleaseContextDocumentCodec? codec = null)
    {
        this.codec = codec ?? new ProjectReleaseContextDocumentCodec();
    }

    public ProjectReleaseContextDecodeResult Load(Project project)
    {
        ArgumentNullException.ThrowIfNull(project);
        // Reading through an existing transaction keeps this read inside the review transaction
        // already open for the project instead of starting a separate one.
        ReleaseReviewTransaction? ambient = ReleaseReviewTransaction.Current(project);
        if (ambient != null)
        {
            return ambient.ReadContexts(project);
        }
        using var transaction = new ReleaseReviewTransaction(project);
        return transaction.ReadContexts(project);
    }

    /// <summary>
    /// Expected revision must have been obtained from Load before this call.
    /// </summary>
    public ProjectReleaseContextSaveResult Save(
        Project project,
        ProjectReleaseContextDocument document,
        long expectedRevision)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(document);

        // Saves that lock the same Settings object run one at a time, so their read, revision
        // check and write are not interleaved.
        lock (project.Settings)
        {
            using var transaction = new ReleaseReviewTransaction(project);
            ProjectReleaseContextDecodeResult current = transaction.ReadContexts(project);
            if (!current.IsValid || current.Document is null)
            {
                // A stored value that fails validation blocks every save rather than being
                // overwritten, and its issues are passed back.
                return ProjectReleaseContextSaveResult.InvalidStoredDocument(current.Issues);
            }
            // Stored revision 4 with expectedRevision 3 gives Conflict(4), while expectedRevision
            // 4 goes on to write revision 5. A negative value never matches a valid stored
            // revision.
            if (expectedRevision < 0 || current.Document.Revision != expectedRevision)
            {
                return ProjectReleaseContextSaveResult.Conflict(current.Document.Revision);
            }

            // The caller's Version and Revision are replaced, so only the contexts and other
            // fields come from the argument. The stored revision already passed Validate, so the
            // increment fits in a long.
            var candidate = document with
            {
                Version = 1,
                Revision = checked(expectedRevision + 1)
            };
            ProjectReleaseContextDecodeResult validation = codec.Validate(candidate);
            if (!validation.IsValid || validation.Document is null)
            {
                return ProjectReleaseContextSaveResult.InvalidCandidate(validation.Issues);
            }

            // Contexts are matched by Id. Each stored context missing from the candidate is looked
            // up, and a string result rejects the whole save with ContextHasAcceptanceHistory.
            foreach (ProjectReleaseContext removed in current.Document.Contexts
                         .Where(c => !candidate.Contexts.Any(n => n.Id == c.Id)))
            {
                if (transaction.Value("SELECT TOP 1 [ID] FROM [ReleaseAcceptanceDecisions] WHERE [TargetContextID]=@ID",
                        ("@ID", removed.Id.ToString("D"))) is string)
                {
                    return ProjectReleaseContextSaveResult.InvalidCandidate(
                        [new("ContextHasAcceptanceHistory", "contexts")]);
                }
            }

            string encoded = codec.Encode(validation.Document);
            // A null or DBNull result means no matching row. The UPDATE uses the same filter and
            // so rewrites every matching row, while a new row is written with Project scope and no
            // user or computer.
            object exists = transaction.Value(
                "SELECT TOP 1 [ID] FROM [Settings] WHERE [Name]=@Name AND [ScopeElementID]=@Project " +
                "AND ([Scope]='Project' OR [Scope]='RuntimeType') AND ([UserName] IS NULL OR [UserName]='') " +
                "AND ([ComputerName] IS NULL OR [ComputerName]='')",
                ("@Name", RawSettingsKey), ("@Project", project.ID));
            if (exists is not System.DBNull && exists is not null)
            {
                transaction.Execute(
                    "UPDATE [Settings] SET [Value]=@Value WHERE [Name]=@Name AND [ScopeElementID]=@Project " +
                    "AND ([Scope]='Project' OR [Scope]='RuntimeType') AND ([UserName] IS NULL OR [UserName]='') " +
                    "AND ([ComputerName] IS NULL OR [ComputerName]='')",
                    ("@Value", encoded), ("@Name", RawSettingsKey), ("@Project", project.ID));
            }
            else
            {
                transaction.Execute(
                    "INSERT INTO [Settings] ([Name],[Value],[Scope],[ScopeElementID]) " +
                    "VALUES (@Name,@Value,'Project',@Project)",
                    ("@Name", RawSettingsKey), ("@Value", encoded), ("@Project", project.ID));
            }
            // The in-memory value is refreshed only after commit; the earlier returns leave
            // without calling Commit.
            transaction.Commit();

            project.Settings.DynamicSettings.RefreshPersistedValue(RawSettingsKey, encoded);
            return ProjectReleaseContextSaveResult.Success(validation.Document);
        }
    }
}
