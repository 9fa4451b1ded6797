/*
 * Keeps vendor import jobs as JSON text in a name/value table `[Values]`, where the key prefixes
 * keep apart the job record, its saved input, its execution history and one row per source batch.
 * A caller queues a job with its input. A worker then claims the oldest queued job, which marks it
 * Running, and reads its input. For each batch the worker first calls PrepareBatch to store an
 * operation id, then calls SaveReceipt to record the confirmed result and advance NextBatch,
 * checking CanContinue between batches. Owner-facing reads and state changes compare ProjectId,
 * UserId and UserUniqueId. Each multi-step change happens inside one SQLite transaction on a
 * connection that Open creates for that call alone.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

/// <summary>
/// Persists import jobs and receipts in the runtime-owned database.
/// </summary>
internal sealed class VendorImportJobStore
{
    /// <summary>
    /// Optional connection factory; when it is null, Open uses
    /// AdminDatabaseStorageHelper.GetConnection instead.
    /// </summary>
    private readonly Func<SqliteConnection> connection;

    /// <summary>
    /// Used both by JobKey and by the GLOB patterns in ListOwned, Claim and RecoverInterrupted. The
    /// input, history and batch keys use other prefixes, so "VendorImport.Job.*" matches job
    /// records only.
    /// </summary>
    private const string JobPrefix = "VendorImport.Job.";

    public VendorImportJobStore(
        Func<SqliteConnection> connections = null
    )
    {
        connection = connections;
    }

    private static string JobKey(string id)
    {
        return JobPrefix + id;
    }

    private static string InputKey(string id)
    {
        return "VendorImport.Input." + id;
    }

    private static string HistoryKey(
        string id
    )
    {
        return "VendorImport.ExecutionHistory." + id;
    }

    private static string BatchPrefix(
        string id
    )
    {
        // The trailing dot keeps one id's pattern from matching another id's batches. For example,
        // "VendorImport.Batch.1.*" does not match "VendorImport.Batch.12.0000".
        return "VendorImport.Batch." + id + ".";
    }

    private static string BatchKey(
        string id,
        int ordinal
    )
    {
        // Zero-pads the ordinal to four digits so that binary name order equals numeric order in
        // ReadReceipts. For example, 7 becomes "0007" and sorts before "0010".
        return BatchPrefix(id) + ordinal.ToString(
            "D4",
            System.Globalization.CultureInfo.InvariantCulture
        );
    }

    /// <summary>
    /// Creates or returns an identical persisted import job.
    /// </summary>
    internal VendorImportJob Queue(
        VendorImportJob job,
        VendorImportJobInput input
    )
    {
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction();
        // The read happens inside the transaction, so the existence check and the inserts below
        // commit together.
        VendorImportJob? existing =
            Read<VendorImportJob>(
                db,
                JobKey(job.Id),
                tx
            );
        if (existing != null)
        {
            // An existing id is accepted only if it has the same owner, target and fingerprint. In
            // that case the stored job comes back unchanged, whatever its current state, so
            // repeating the same request adds nothing.
            if (existing.ProjectId != job.ProjectId
                || existing.UserId != job.UserId
                || existing.UserUniqueId != job.UserUniqueId
                || existing.TargetUnitId != job.TargetUnitId
                || existing.RequestFingerprint
                    != job.RequestFingerprint)
                throw new VendorMigrationException(
                    "RequestConflict"
                );
        }

        if (existing == null)
        {
            // Whatever state the caller set is replaced here.
            job.State = "Queued";
            Insert(
                db,
                tx,
                JobKey(job.Id),
                job
            );
            Insert(
                db,
                tx,
                InputKey(job.Id),
                input
            );
            // History is saved under its own key only when it is non-empty. ReadInput later
            // overwrites Package.ExecutionHistory with this copy, which is null when nothing was
            // saved.
            VendorMigrationExecutionHistoryRow[] history =
                input.Package.ExecutionHistory;
            if (history != null && history.Length > 0)
                Insert(
                    db,
                    tx,
                    HistoryKey(job.Id),
                    history
                );
        }

        // When an existing job was found, the commit writes nothing.
        tx.Commit();
        return existing ?? job;
    }

    /// <summary>
    /// Lists current jobs owned by one authenticated account.
    /// </summary>
    internal VendorImportJob[] ListOwned(
        string projectId,
        int userId,
        string userUniqueId
    )
    {
        using SqliteConnection db = Open();
        // Filters on fields inside the stored JSON and returns at most the 20 rows with the
        // highest `[ID]`. UserId is compared as a number against the JSON integer.
        return db.Query<string>(
            """
            SELECT [Value] FROM [Values]
            WHERE [Name] GLOB @Pattern AND json_extract([Value], '$.ProjectId')=@ProjectId
                AND json_extract([Value], '$.UserId')=@UserId AND json_extract([Value], '$.UserUniqueId')=@UserUniqueId
            ORDER BY [ID] DESC LIMIT 20
            """,
            new
            {
                Pattern = (
                    JobPrefix
                    + "*"
                ),
                ProjectId = projectId,
                UserId = userId,
                UserUniqueId = userUniqueId
            }
        )
        .Select(
            ReadJson<VendorImportJob>
        )
        .ToArray();
    }

    /// <summary>
    /// Reads a job only for the authenticated owner.
    /// </summary>
    internal VendorImportJob GetOwned(
        string id,
        string projectId,
        int userId,
        string userUniqueId
    )
    {
        using SqliteConnection db = Open();
        VendorImportJob? job =
            Read<VendorImportJob>(
                db,
                JobKey(id)
            );
        // Returns null both when the job is missing and when another account owns it, so callers
        // cannot tell the two cases apart.
        return job != null
            && job.ProjectId == projectId
            && job.UserId == userId
            && job.UserUniqueId == userUniqueId
            ? job
            : null;
    }

    /// <summary>
    /// Claims the oldest queued job for execution.
    /// </summary>
    internal VendorImportJob Claim()
    {
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction();
        // Picks the Queued job with the lowest `[ID]`. The select and the state write share one
        // transaction.
        string json =
            db.QuerySingleOrDefault<string>(
                """
                SELECT [Value] FROM [Values] WHERE [Name] GLOB @Pattern AND json_extract([Value], '$.State')='Queued'
                ORDER BY [ID] LIMIT 1
                """,
                new
                {
                    Pattern = (
                        JobPrefix
                        + "*"
                    )
                },
                tx
            );
        // When nothing is queued, the commit writes nothing and null is returned.
        VendorImportJob? job = json == null ? null : ReadJson<VendorImportJob>(json);
        if (job != null)
        {
            job.State = "Running";
            Write(
                db,
                tx,
                JobKey(job.Id),
                job
            );
        }

        tx.Commit();
        return job;
    }

    /// <summary>
    /// Reads the saved input needed for execution.
    /// </summary>
    internal VendorImportJobInput ReadInput(string id)
    {
        using SqliteConnection db = Open();
        VendorImportJobInput input = Read<VendorImportJobInput>(
            db,
            InputKey(id)
        ) ?? throw new InvalidDataException(
            "Import input missing."
        );
        // The record `with` expressions return a new input whose package carries the separately
        // stored history. That history is null if none was saved.
        return input with
        {
            Package = input.Package with
            {
                ExecutionHistory = Read<VendorMigrationExecutionHistoryRow[]>(
                    db,
                    HistoryKey(id)
                )
            }
        };
    }

    /// <summary>
    /// Reads retained source execution history.
    /// </summary>
    internal VendorMigrationExecutionHistoryRow[] ReadExecutionHistory(
        string id
    )
    {
        using SqliteConnection db = Open();
        return Read<VendorMigrationExecutionHistoryRow[]>(
            db,
            HistoryKey(id)
        );
    }

    /// <summary>
    /// Cancels queued work or requests cancellation for running work.
    /// </summary>
    internal bool Cancel(
        VendorImportJob owned
    )
    {
        // Any state other than Queued or Running maps to null, and ChangeState then returns false
        // without writing.
        return ChangeState(
            owned,
            state => state switch
            {
                "Queued" => "Canceled",
                "Running" => "CancelRequested",
                _ => null
            }
        );
    }

    /// <summary>
    /// Returns a failed or canceled job to the queue.
    /// </summary>
    internal bool Resume(
        VendorImportJob owned
    )
    {
        // Only Canceled and Failed jobs can go back to Queued. NextBatch is left as it is.
        return ChangeState(
            owned,
            state =>
                state == "Canceled"
                || state == "Failed"
                    ? "Queued"
                    : null
        );
    }

    /// <summary>
    /// Applies an owner-authorized state transition in one database transaction.
    /// </summary>
    private bool ChangeState(
        VendorImportJob owned,
        Func<string, string> change
    )
    {
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction();
        // Re-reads the job inside the transaction instead of trusting the state on the passed-in
        // copy, and checks the owner fields against that fresh record.
        VendorImportJob job = Read<VendorImportJob>(
            db,
            JobKey(owned.Id),
            tx
        );
        if (job == null
            || job.ProjectId != owned.ProjectId
            || job.UserId != owned.UserId
            || job.UserUniqueId != owned.UserUniqueId)
            return false;
        // A null result means the transition is not allowed. The transaction is then disposed
        // without a commit, so nothing is written.
        string state = change(job.State);
        if (state == null)
            return false;
        job.State = state;
        // Every successful transition clears the stored error.
        job.Error = null;
        Write(
            db,
            tx,
            JobKey(job.Id),
            job
        );
        tx.Commit();
        return true;
    }

    /// <summary>
    /// Recovers host-restart interruption without guessing source completion.
    /// </summary>
    internal void RecoverInterrupted()
    {
        using SqliteConnection db = Open();
        // A single statement moves Running jobs to Queued and CancelRequested jobs to Canceled. It
        // rewrites only State inside the JSON and leaves Error and NextBatch untouched.
        db.Execute(
            """
            UPDATE [Values] SET [Value]=json_set([Value], '$.State',
                CASE WHEN json_extract([Value], '$.State')='Running' THEN 'Queued' ELSE 'Canceled' END)
            WHERE [Name] GLOB @Pattern AND json_extract([Value], '$.State') IN ('Running','CancelRequested')
            """,
            new
            {
                Pattern = (
                    JobPrefix
                    + "*"
                )
            }
        );
    }

    /// <summary>
    /// Determines whether execution should continue to another source batch.
    /// </summary>
    internal bool CanContinue(string id)
    {
        using SqliteConnection db = Open();
        // Returns false for a missing job or for any state other than Running, including
        // CancelRequested.
        return Read<VendorImportJob>(
            db,
            JobKey(id)
        )?.State == "Running";
    }

    /// <summary>
    /// Reads a retained batch command for restart recovery.
    /// </summary>
    internal VendorImportBatchCommand GetBatch(
        string id,
        int ordinal
    )
    {
        using SqliteConnection db = Open();
        // Returns null when no batch row exists for this ordinal.
        return Read<StoredBatch>(
            db,
            BatchKey(id, ordinal)
        )?.Command;
    }

    /// <summary>
    /// Persists identity before source commit ambiguity.
    /// </summary>
    internal VendorImportBatchCommand PrepareBatch(
        string id,
        int ordinal,
        string fingerprint
    )
    {
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction();
        VendorImportJob? job =
            Read<VendorImportJob>(
                db,
                JobKey(id),
                tx
            );
        // Only a Running job whose NextBatch equals this ordinal gets a command; otherwise null is
        // returned and nothing is written.
        if (job?.State != "Running"
            || job.NextBatch != ordinal)
            return null;
        string key = BatchKey(
            id,
            ordinal
        );
        StoredBatch? stored = Read<StoredBatch>(
            db,
            key,
            tx
        );
        // An existing row is reused as it is, so a retry for the same ordinal gets the first
        // OperationId and the fingerprint argument is ignored. Only the first call creates a new
        // GUID.
        if (stored == null)
        {
            stored = new StoredBatch(
                new VendorImportBatchCommand(
                    Guid.NewGuid().ToString("D"),
                    fingerprint
                ),
                null
            );
            Insert(
                db,
                tx,
                key,
                stored
            );
        }
        tx.Commit();
        return stored.Command;
    }

    /// <summary>
    /// Saves one confirmed source batch and advances the job.
    /// </summary>
    internal void SaveReceipt(
        string id,
        int ordinal,
        VendorImportBatchCommand command,
        VendorMigrationReceipt receipt
    )
    {
        // This check runs before any database work. Guid.Parse throws if OperationId is not a
        // valid GUID string.
        if (receipt.OperationId
            != Guid.Parse(
                command.OperationId
            ))
            throw new InvalidOperationException(
                "Import receipt does not match the batch command."
            );
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction();
        VendorImportJob job = Read<VendorImportJob>(
            db,
            JobKey(id),
            tx
        );
        string key = BatchKey(
            id,
            ordinal
        );
        StoredBatch stored = Read<StoredBatch>(
            db,
            key,
            tx
        );
        // CancelRequested is accepted so that a batch already in flight can still be recorded.
        // `stored.Command != command` uses record value equality over OperationId and Fingerprint.
        // A receipt that is already present blocks a second save.
        if (job == null
            || job.NextBatch != ordinal
            || (
                job.State != "Running"
                && job.State != "CancelRequested"
            )
            || stored == null
            || stored.Command != command
            || stored.Receipt != null)
            throw new InvalidOperationException(
                "Import progress changed before saving the receipt."
            );
        // Writes a copy of the stored batch with the receipt attached.
        Write(
            db,
            tx,
            key,
            stored with { Receipt = receipt }
        );
        job.NextBatch++;
        // Keeps the previous ImportedResultRunId when this receipt has none.
        if (receipt.ImportedResultRunId != null)
            job.ImportedResultRunId =
                receipt.ImportedResultRunId;
        // For example, with TotalBatches 3, saving ordinal 2 brings NextBatch to 3 and completes
        // the job, even from CancelRequested. The input row is deleted, while the history and
        // batch rows remain.
        if (job.NextBatch == job.TotalBatches)
        {
            job.State = "Completed";
            db.Execute(
                "DELETE FROM [Values] WHERE [Name]=@Name",
                new
                {
                    Name = InputKey(
                        id
                    )
                },
                tx
            );
        }

        Write(
            db,
            tx,
            JobKey(id),
            job
        );
        tx.Commit();
    }

    /// <summary>
    /// Reads confirmed receipts in source-ordinal order.
    /// </summary>
    internal VendorMigrationReceipt[] ReadReceipts(
        string id
    )
    {
        using SqliteConnection db = Open();
        // Binary collation over the zero-padded names gives ordinal order. Prepared batches
        // without a receipt yield null and are dropped by OfType.
        return db.Query<string>(
            "SELECT [Value] FROM [Values] WHERE [Name] GLOB @Pattern ORDER BY [Name] COLLATE BINARY",
            new
            {
                Pattern = (
                    BatchPrefix(
                        id
                    )
                    + "*"
                )
            }
        )
        .Select(
            ReadJson<StoredBatch>
        )
        .Select(
            batch => batch.Receipt
        )
        .OfType<VendorMigrationReceipt>()
        .ToArray();
    }

    /// <summary>
    /// Stores an ambiguity message after a process stops mid-execution.
    /// </summary>
    internal void FinishInterrupted(
        string id,
        string error = null
    )
    {
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction();
        VendorImportJob job = Read<VendorImportJob>(
            db,
            JobKey(id),
            tx
        );
        // Jobs in any other state, or missing jobs, are left untouched.
        if (job?.State
            is not "Running"
            and not "CancelRequested")
            return;
        // CancelRequested always becomes Canceled. Running becomes Queued when no error is given
        // and Failed when one is.
        job.State =
            job.State == "CancelRequested"
                ? "Canceled"
                : (
                    error == null
                        ? "Queued"
                        : "Failed"
                );
        // The error is kept only on Failed, so a Canceled or re-queued job has it cleared.
        job.Error =
            job.State == "Failed"
                ? error
                : null;
        Write(
            db,
            tx,
            JobKey(id),
            job
        );
        tx.Commit();
    }

    private static T ReadJson<T>(
        string json
    )
        where T : class
    {
        // JSON that deserializes to null, such as the literal "null", throws instead of returning
        // null.
        return JsonConvert.DeserializeObject<T>(json)
            ?? throw new InvalidDataException(
                "Invalid saved import job."
            );
    }

    private static T Read<T>(
        SqliteConnection db,
        string name,
        SqliteTransaction tx = null
    )
        where T : class
    {
        // QuerySingleOrDefault returns null when no row has this name and throws if more than one
        // does.
        string json = db.QuerySingleOrDefault<string>(
            "SELECT [Value] FROM [Values] WHERE [Name]=@Name",
            new { Name = name },
            tx
        );
        return json == null ? null : ReadJson<T>(json);
    }

    /// <summary>
    /// Used only for new keys, and always after a read in the same transaction has found no
    /// existing row.
    /// </summary>
    private static void Insert(
        SqliteConnection db,
        SqliteTransaction tx,
        string name,
        object value
    )
    {
        db.Execute(
            "INSERT INTO [Values] ([Name], [Value]) VALUES (@Name, @Value)",
            new
            {
                Name = name,
                Value = JsonConvert.SerializeObject(
                    value
                )
            },
            tx
        );
    }

    /// <summary>
    /// Updates an existing row; if the name is missing, zero rows change and no error is raised.
    /// </summary>
    private static void Write(
        SqliteConnection db,
        SqliteTransaction tx,
        string name,
        object value
    )
    {
        db.Execute(
            "UPDATE [Values] SET [Value]=@Value WHERE [Name]=@Name",
            new
            {
                Name = name,
                Value = JsonConvert.SerializeObject(
                    value
                )
            },
            tx
        );
    }

    private SqliteConnection Open()
    {
        // Each call gets a connection from the factory, and every caller disposes it through
        // `using`.
        SqliteConnection db = (connection ?? AdminDatabaseStorageHelper.GetConnection)();
        try
        {
            // The factory may hand back a connection that is already open, so Open is called only
            // when it is not.
            if (db.State
                != ConnectionState.Open)
                db.Open();
            return db;
        }
        catch
        {
            // Disposes the connection if opening fails, so nothing leaks, and rethrows the
            // original exception.
            db.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Receipt stays null from PrepareBatch until SaveReceipt fills it in.
    /// </summary>
    private sealed record StoredBatch(
        VendorImportBatchCommand Command,
        VendorMigrationReceipt Receipt
    );
}

/// <summary>
/// Per-batch identity retained before an ambiguous source operation.
/// </summary>
internal sealed record VendorImportBatchCommand(
    string OperationId,
    string Fingerprint
);
