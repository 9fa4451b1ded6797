/*
 * Recovers retest tracker note batches stored on test result rows and hands them to a
 * RetestTrackerNoteStore for delivery. Run walks the known projects, merged from available and
 * registered lists and deduplicated by ID. It loads each one for scheduled maintenance and calls
 * FlushProject only for projects that loaded fully and need no upgrade. FlushProject pages through
 * stamped rows with ReadPendingRows, takes the test run's mutation gate and edit lock, re-reads
 * the row and validates its JSON with ReadBatches. It then queues each batch and clears the row
 * only if its stamp is unchanged. Each pass stops after RecoveryBatchSize rows, and the rest wait
 * for a later call.
 */
using System.Data;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

/// <summary>
/// Recovers per-result durable retest note batches and queues them for delivery.
/// A result's pending batches are cleared only after they have been queued.
/// </summary>
internal static class RetestTrackerNoteRecovery
{
    /// <summary>
    /// Serves both as the page size for ReadPendingRows and as the most rows FlushProject completes
    /// for one project in one call.
    /// </summary>
    private const int RecoveryBatchSize = 100;

    /// <summary>
    /// A failure in one project is logged, and the loop moves on to the next one. An
    /// OperationCanceledException is rethrown only when this token was cancelled; otherwise it is
    /// logged like any other error.
    /// </summary>
    internal static void Run(
        RuntimeWebMain.Services.IAppManager manager,
        RetestTrackerNoteStore store,
        Microsoft.Extensions.Logging.ILogger logger,
        CancellationToken cancellation)
    {
        // DistinctBy keeps the first occurrence and ignores case. An available project therefore
        // wins over a registered entry with the same ID.
        var servers = ServerProjectInfoCentral.GetAllAvailableProjects(manager)
            .Concat(ServerProjectInfoCentral.GetRegisteredProjects())
            .DistinctBy(item => item.ProjectUniqueID, StringComparer.OrdinalIgnoreCase);
        foreach (var server in servers)
        {
            cancellation.ThrowIfCancellationRequested();
            try
            {
                // Entries whose ID is not a GUID are skipped without logging.
                if (!Guid.TryParse(server.ProjectUniqueID, out var id))
                {
                    continue;
                }
                // Uses the parsed GUID in its hyphenated "D" form, whatever casing or format the
                // stored ID had.
                using var loaded = FullProjectLoader.GetForScheduledMaintenance(id.ToString("D"), manager);
                var project = loaded.Project;
                // Scheduled maintenance loads even stale rows and can report IsLoaded=false after a
                // schema-version failure. Never recover a skeleton or its invalid latest revision.
                if (project?.IsLoaded == true && project.UniqueID == id
                    && ProjectUpgradeConverter.ReadStatus(project) is not ({ IsNewer: true } or { RequiresUpgrade: true }))
                {
                    FlushProject(project, store, logger, cancellation);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException || !cancellation.IsCancellationRequested)
            {
                // The stack trace is built without file and line information.
                logger.LogWarning(
                    "Retest comment recovery could not read project {ProjectId} ({ErrorType}). {Stack}",
                    server.ProjectUniqueID,
                    ex.GetType().FullName,
                    new System.Diagnostics.StackTrace(ex, false));
            }
        }
    }

    /// <summary>
    /// Counts completed rows to enforce the per-call cap, and counts invalid rows so they can be
    /// logged once in detail and once in summary.
    /// </summary>
    internal static void FlushProject(
        Runtime.Code.BusinessLogic.Projects.Project project,
        RetestTrackerNoteStore store,
        Microsoft.Extensions.Logging.ILogger logger,
        CancellationToken cancellation)
    {
        var db = project.DataQuerier;
        var projectId = project.UniqueID.ToString("D");
        var completed = 0;
        var invalid = 0;
        // ReadPendingRows is lazy, so each page is fetched only as this loop advances; breaking at
        // the cap stops further queries.
        foreach (var pending in ReadPendingRows(project, cancellation))
        {
            cancellation.ThrowIfCancellationRequested();
            var resultId = Convert.ToInt32(pending["ID"]);
            var testRunId = Convert.ToInt32(pending["TestRunID"]);
            // The mutation gate is taken before the lock manager lock. Rows whose test run is
            // missing or not editable are left stamped and retried on a later pass.
            lock (TestResultItemService.MutationGate(project, testRunId))
            {
                var testRun = project.TestRunManager.GetTestRunByID(testRunId);
                if (testRun == null || testRun.ID <= 0)
                {
                    continue;
                }
                using var testRunLock = project.LockManager.Lock(testRun, false);
                if (!testRunLock.CanEdit)
                {
                    continue;
                }
                // Reads the stamp and payload again inside the locks, because the paged row may be
                // stale. A null result means the row is no longer stamped and has nothing to
                // recover.
                var row = db.ExecuteRow(
                    "SELECT [RetestNotesStamp], [RetestNotesPending] FROM [RunnableTestCaseResultItems]\r\nWHERE [ID]=@Id AND [RetestNotesStamp] IS NOT NULL",
                    db.CreateParameterCollection(db.CreateParameter("@Id", resultId)),
                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                        Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.AutomaticFromCommandText,
                        "RunnableTestCaseResultItems"));
                if (row == null)
                {
                    continue;
                }
                RetestTrackerNoteBatch[] batches;
                try
                {
                    batches = ReadBatches(row["RetestNotesPending"] as string, projectId, resultId);
                }
                catch (Exception ex) when (ex is JsonException or InvalidDataException)
                {
                    // Invalid or mixed payload (corruption/malicious data). Preserve the durable
                    // stamp for operator review and continue so one bad row cannot block the queue.
                    invalid++;
                    // Only the first invalid row is logged with its stack trace; if there are
                    // more, a count is logged after the loop.
                    if (invalid == 1)
                    {
                        logger.LogWarning("Invalid retest comment batch for project {ProjectId}, result {ResultId} ({ErrorType}). {Stack}", projectId, resultId, ex.GetType().Name, new System.Diagnostics.StackTrace(ex, false));
                    }
                    continue;
                }
                // Every batch is queued before the row is cleared. If Queue throws, the row keeps
                // its stamp and payload, and Run logs the error for this project.
                foreach (var batch in batches)
                {
                    store.Queue(batch.Targets, batch.Revision, batch.Created);
                }
                // Matching on the stamp makes the clear conditional. If a writer stored a new
                // stamp after the read, no row is updated and the newer batches stay for a later
                // pass.
                db.ExecuteNonQuery(
                    "UPDATE [RunnableTestCaseResultItems]\r\nSET [RetestNotesPending]=NULL, [RetestNotesStamp]=NULL\r\nWHERE [ID]=@Id AND [RetestNotesStamp]=@Stamp",
                    db.CreateParameterCollection(
                        db.CreateParameter("@Id", resultId),
                        db.CreateParameter("@Stamp", (string)row["RetestNotesStamp"])),
                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseResultItems"));
                // Counts rows whose batches were queued, even if the update matched nothing;
                // skipped and invalid rows do not count. For example, with 250 clearable rows, the
                // first call handles the lowest 100 IDs.
                if (++completed == RecoveryBatchSize)
                {
                    // Bounded scheduled pass; the next tick claims subsequent committed snapshots.
                    break;
                }
            }
        }
        if (invalid > 1)
        {
            logger.LogWarning("Retest comment recovery skipped {InvalidCount} invalid result rows for project {ProjectId}.", invalid, projectId);
        }
    }

    /// <summary>
    /// Keyset paging by ID: if a page of 100 ends at ID 512, the next query asks for IDs above 512.
    /// A page shorter than RecoveryBatchSize ends the sequence without another query. A full page
    /// always triggers one more query, which may come back empty.
    /// </summary>
    private static IEnumerable<DataRow> ReadPendingRows(
        Runtime.Code.BusinessLogic.Projects.Project project,
        CancellationToken cancellation)
    {
        var db = project.DataQuerier;
        var lastId = 0;
        while (true)
        {
            cancellation.ThrowIfCancellationRequested();
            var rows = db.ExecuteTable(
                "SELECT TOP " + RecoveryBatchSize + @" r.[ID], c.[TestRunID]
FROM [RunnableTestCaseResultItems] r
INNER JOIN [RunnableTestCases] c ON c.[ID]=r.[RunnableTestCaseID]
WHERE r.[RetestNotesStamp] IS NOT NULL AND r.[ID]>@LastId
ORDER BY r.[ID]",
                db.CreateParameterCollection(db.CreateParameter("@LastId", lastId)),
                new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                    Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.AutomaticFromCommandText,
                    "RunnableTestCaseResultItems", "RunnableTestCases"));
            // A null table is treated the same as an empty page.
            if (rows == null || rows.Rows.Count == 0)
            {
                yield break;
            }
            foreach (DataRow row in rows.Rows)
            {
                lastId = Convert.ToInt32(row["ID"]);
                yield return row;
            }
            if (rows.Rows.Count < RecoveryBatchSize)
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// Rejects a null payload, an empty array, any null or incomplete batch, and any target that
    /// names a different project or result. All of these raise InvalidDataException, while
    /// malformed JSON raises JsonException; FlushProject catches both. The project ID is compared
    /// ordinally against the "D" form. ResultLinkId, TrackerType and TrackerProject are not
    /// checked.
    /// </summary>
    private static RetestTrackerNoteBatch[] ReadBatches(string? payload, string projectId, int resultId)
    {
        var batches = payload == null ? null : JsonSerializer.Deserialize<RetestTrackerNoteBatch[]>(payload);
        if (batches is not { Length: > 0 } || batches.Any(batch =>
            batch is null || string.IsNullOrWhiteSpace(batch.Revision) || batch.Created == default
            || batch.Targets is not { Count: > 0 } || batch.Targets.Any(target =>
                target is null || target.ProjectUnique != projectId || target.ResultId != resultId
                || target.SourceResultId <= 0 || target.SourceLinkId <= 0 || target.IssueId <= 0
                || string.IsNullOrWhiteSpace(target.EndpointKey) || string.IsNullOrWhiteSpace(target.Body))))
        {
            throw new InvalidDataException("Retest tracker note batches are invalid or refer to a different result.");
        }
        return batches;
    }
}

/// <summary>
/// One tracker issue to receive a note. It carries the same data fields as RetestTrackerNote,
/// without Id, State or Attempts.
/// </summary>
internal sealed record RetestTrackerNoteTarget(
    string ProjectUnique,
    int ResultId,
    int SourceResultId,
    int SourceLinkId,
    int ResultLinkId,
    int TrackerType,
    string EndpointKey,
    int TrackerProject,
    int IssueId,
    string Body);

/// <summary>
/// Revision and Created are passed to store.Queue together with Targets; ReadBatches requires a
/// non-blank Revision, a non-default Created and at least one target.
/// </summary>
internal sealed record RetestTrackerNoteBatch(string Revision, DateTimeOffset Created, IReadOnlyList<RetestTrackerNoteTarget> Targets);

/// <summary>
/// A retest note for a linked tracker issue, identified by a unique reference ID.
/// </summary>
internal sealed class RetestTrackerNote
{
    /// <summary>
    /// Used as the suffix of Marker.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public string ProjectUnique { get; set; } = string.Empty;
    public int ResultId { get; set; }
    public int SourceResultId { get; set; }
    public int SourceLinkId { get; set; }
    public int ResultLinkId { get; set; }
    public int TrackerType { get; set; }
    public string EndpointKey { get; set; } = string.Empty;
    public int TrackerProject { get; set; }
    public int IssueId { get; set; }
    public string Body { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public int Attempts { get; set; }
    /// <summary>
    /// Combines a fixed prefix with Id, so each note's reference text follows its Id.
    /// </summary>
    internal string Marker => "GARRAVIO reference " + Id;
}
