/*
 * Opens one database transaction per project and lets nested instances on the same async flow join
 * it rather than open their own. A root instance opens the database in one of two ways. For
 * VistaDB it opens the database exclusively, optionally on a staged copy of the file. Otherwise it
 * opens a fresh connection of the querier's own type. Either way it then locks row ID 1 of
 * ReleaseReviewGuard before any work. Joined instances share the root's connection, transaction
 * and Querier, and forward every callback registration to the root. Commit acts only on a root.
 * Dispose restores the previous ambient instance; on a root it also runs rollback callbacks when
 * uncommitted, releases locks in reverse order, and then runs invalidation, refresh and
 * after-close callbacks.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

using System.Threading;
using System.Data;
using System.Data.Common;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

// A VistaDB ADO.NET connection can only have one active transaction at a time. This is an
// ambient transaction owner: tightly nested writes join it and cannot persist separately.
internal sealed class ReleaseReviewTransaction : IDisposable
{
  /// <summary>
  /// Holds the innermost live instance for the current async flow; AsyncLocal makes it follow
  /// awaits into continuations.
  /// </summary>
  private static readonly AsyncLocal<ReleaseReviewTransaction> ambient = new();
  private readonly Project project;
  /// <summary>
  /// Ambient value seen at construction, put back by Dispose so an inner instance's end re-exposes
  /// the outer one.
  /// </summary>
  private readonly ReleaseReviewTransaction previous;
  /// <summary>
  /// Instance this one joined, or null for a root; registration calls follow this chain until they
  /// reach the root, which owns every list below.
  /// </summary>
  private readonly ReleaseReviewTransaction joined;
  private readonly List<Action> commitActions = [];
  private readonly List<Action> afterCloseActions = [];
  private readonly List<Action> rollbackActions = [];
  /// <summary>
  /// Keyed by reference identity, so each owner keeps one refresh action and a later registration
  /// replaces the earlier one.
  /// </summary>
  private readonly Dictionary<object, Action> rollbackRefresh =
    new(ReferenceEqualityComparer.Instance);
  private readonly List<IVistaDBTable> vistaTables = [];
  /// <summary>
  /// Case-insensitive, so "Rules" and "rules" lock the table once.
  /// </summary>
  private readonly HashSet<string> lockedVistaTables =
    new(StringComparer.OrdinalIgnoreCase);
  private readonly HashSet<IAdoNetQuerier> invalidationTargets = [];
  private bool committed;
  private readonly IVistaDBDDA vistaDda;
  private readonly IVistaDBDatabase vistaDatabase;
  private IVistaDBTable vistaGuard;
  private long? vistaGuardRowId;
  private bool vistaDatabaseLocked;
  private readonly DbConnection connection;
  private readonly DbTransaction transaction;
  private readonly ReleaseReviewVistaAtomicFile vistaAtomicFile;
  /// <summary>
  /// Set on the first CloseDatabaseResources call, because Commit (for a staged file) and Dispose
  /// may both reach it.
  /// </summary>
  private bool databaseClosed;

  /// <summary>
  /// Returns the ambient instance only when it was opened for this same Project object; for any
  /// other project it returns null, so the caller opens a separate root.
  /// </summary>
  internal static ReleaseReviewTransaction Current(Project project)
  {
    ReleaseReviewTransaction current = ambient.Value;
    return !ReferenceEquals(current?.project, project) ? null : current;
  }

  // Mutations commit atomically, but refreshing before that outer commit would expose other
  // connections to rows that may still roll back during database/control-file cleanup.
  internal void InvalidateAfterCompletion(IAdoNetQuerier querier)
  {
    if (joined != null)
    {
      joined.InvalidateAfterCompletion(querier);
      return;
    }
    invalidationTargets.Add(querier);
  }

  internal void OnCommitted(Action action)
  {
    if (joined != null)
    {
      joined.OnCommitted(action);
      return;
    }
    commitActions.Add(action);
  }

  internal void OnCommittedAfterClose(Action action)
  {
    if (joined != null)
    {
      joined.OnCommittedAfterClose(action);
      return;
    }
    afterCloseActions.Add(action);
  }

  internal void OnRollback(Action action)
  {
    if (joined != null)
    {
      joined.OnRollback(action);
      return;
    }
    rollbackActions.Add(action);
  }

  // A local DataTable can be mutated before its SqlDataAdapter materializes SQL state; restoring
  // a boolean is not equivalent to reloading the cached projection after Update throws.
  internal void OnRollbackRefresh(object owner, Action action)
  {
    if (joined != null)
    {
      joined.OnRollbackRefresh(owner, action);
      return;
    }
    // Indexer assignment: registering the same owner twice keeps only the newest action.
    rollbackRefresh[owner] = action;
  }

  internal IAdoNetQuerier Querier { get; }

  /// <summary>
  /// Chains to the (Project, bool) constructor with atomicVistaFile false; writable keeps its field
  /// default of true.
  /// </summary>
  public ReleaseReviewTransaction(Project project)
    : this(project, false)
  {
  }

  /// <summary>
  /// A transaction in other callers' words: writable, that it may write (one that may not refuses to commit);
  /// quad, that it opens on the staged copy of a VistaDB file, as atomicVistaFile does.
  /// </summary>
  public ReleaseReviewTransaction(Project project, bool writable = true, bool quad = false)
    : this(project, quad)
  {
    this.writable = writable;
  }

  /// <summary>
  /// Assigned only by the three-argument constructor; Commit refuses when it is false.
  /// </summary>
  private readonly bool writable = true;

  public ReleaseReviewTransaction(Project project, bool atomicVistaFile)
  {
    this.project = project;
    // Captured before any exit path, so even a joined instance restores the right ambient value on
    // Dispose.
    previous = ambient.Value;
    joined = Current(project);
    if (joined != null)
    {
      // A caller asking for a staged file cannot ride on an outer VistaDB transaction that writes
      // the live file; joining a non-VistaDB root is still allowed.
      if (atomicVistaFile && joined.HasNonAtomicVistaRoot)
        throw new InvalidOperationException(
          "Standards requires an atomic VistaDB outer transaction.");
      connection = joined.connection;
      transaction = joined.transaction;
      Querier = joined.Querier;
      ambient.Value = this;
      return;
    }

    IAdoNetQuerier base_querier = project.DataQuerier;
    try
    {
      if (base_querier.ConnectionString.IsVistaDB())
      {
        VistaDBConnectionStringBuilder share_exclusive =
          new(base_querier.ConnectionString.ConnectionString);
        // Redirects the open to the staged copy, so every write lands there until Publish replaces
        // the original.
        if (atomicVistaFile)
        {
          vistaAtomicFile = new(share_exclusive.DataSource);
          share_exclusive.DataSource = vistaAtomicFile.StagedPath;
        }
        vistaDda = VistaDBEngine.Connections.OpenDDA();
        // ExclusiveReadWrite keeps other connections off the file for the transaction's life; an
        // empty password is passed as null.
        vistaDatabase = vistaDda.OpenDatabase(
          share_exclusive.DataSource,
          VistaDBDatabaseOpenMode.ExclusiveReadWrite,
          string.IsNullOrEmpty(share_exclusive.Password)
            ? null
            : share_exclusive.Password);
        connection = new VistaDBConnection(vistaDatabase);
      }
      else
      {
        // The querier's connection only supplies a concrete type: a new instance of that type gets
        // the same connection string, so this transaction never shares the querier's connection.
        IDbConnection original = base_querier.GetConnection(out bool mustClose);
        Exception initialization_error = null;
        try
        {
          connection = (DbConnection)Activator.CreateInstance(original.GetType());
          connection.ConnectionString = base_querier.ConnectionString.ConnectionString;
        }
        catch (Exception error)
        {
          initialization_error = error;
          throw;
        }
        finally
        {
          // Runs on success and failure alike; an error from the original's disposal is combined
          // with any initialization error.
          CloseOriginalConnection(original, mustClose, initialization_error);
        }
      }
    }
    catch (Exception original_cleanup_error)
    {
      // Releases whatever was opened so far (staged file, DDA, database) before rethrowing.
      CloseAfterFailure(original_cleanup_error);
      throw;
    }

    try
    {
      connection.Open();
      if (vistaDatabase == null)
      {
        // For a non-VistaDB provider the guard row update itself is the lock, held by the
        // serializable transaction.
        transaction = AcquireSqlGuard();
      }
      else
      {
        // Order: whole-database lock, then the guard row lock, then the ReadCommitted transaction;
        // cleanup undoes these in reverse.
        vistaDatabase.Lock(0);
        vistaDatabaseLocked = true;
        AcquireVistaGuard();
        transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
      }
      // Querier and ambient are set last, so a failed open never becomes visible to nested
      // callers.
      Querier = ReleaseReviewQuerier.Create(base_querier, this);
      ambient.Value = this;
    }
    catch (Exception original_error)
    {
      CloseAfterFailure(original_error);
      throw;
    }
  }

  /// <summary>
  /// Disposes the original only when GetConnection reported that the caller must close it. With no
  /// initialization error, the filter does not match and a close error propagates unwrapped.
  /// </summary>
  private static void CloseOriginalConnection(
    IDbConnection original,
    bool mustClose,
    Exception initializationError)
  {
    if (!mustClose)
      return;
    try
    {
      original.Dispose();
    }
    catch (Exception closeError) when (initializationError != null)
    {
      throw new AggregateException(
        "Release connection initialization and original connection cleanup failed.",
        initializationError,
        closeError);
    }
  }

  private void AcquireVistaGuard()
  {
    // Scans ReleaseReviewGuard row by row for ID 1 and locks only that row. If no such row exists,
    // or its RowId is not positive, it throws without holding a row lock.
    vistaGuard = vistaDatabase.OpenTable("ReleaseReviewGuard", false, false);
    vistaGuard.First();
    while (!vistaGuard.EndOfTable)
    {
      IVistaDBRow row = vistaGuard.CurrentRow;
      if (Convert.ToInt32(row["ID"].Value) == 1)
      {
        long rowId = row.RowId;
        if (rowId <= 0)
          throw new InvalidOperationException("ReleaseReviewGuardRowMissing");
        vistaGuard.Lock(rowId);
        vistaGuardRowId = rowId;
        return;
      }
      vistaGuard.Next();
    }
    throw new InvalidOperationException("ReleaseReviewGuardMissing");
  }

  private DbTransaction AcquireSqlGuard()
  {
    // The UPDATE flips Revision between 0 and 1 on row ID 1, so it always writes and holds that
    // row's lock until the transaction ends. A second transaction running the same statement waits
    // on it. An affected count other than 1 means the guard row is missing.
    DbTransaction attempt = connection.BeginTransaction(IsolationLevel.Serializable);
    try
    {
      using DbCommand guard = connection.CreateCommand();
      guard.Transaction = attempt;
      guard.CommandText =
        "UPDATE [ReleaseReviewGuard] SET [Revision]=CASE WHEN [Revision]=0 THEN 1 ELSE 0 END WHERE [ID]=1";
      if (guard.ExecuteNonQuery() != 1)
        throw new InvalidOperationException("ReleaseReviewGuardMissing");
      return attempt;
    }
    catch (Exception error)
    {
      DisposeFailedAttempt(attempt, error);
      throw;
    }
  }

  /// <summary>
  /// Disposing the uncommitted attempt ends it; if that also fails, both errors are reported
  /// together.
  /// </summary>
  private static void DisposeFailedAttempt(DbTransaction attempt, Exception original)
  {
    try
    {
      attempt.Dispose();
    }
    catch (Exception rollbackError)
    {
      throw new AggregateException(
        "Release guard acquisition and rollback failed.",
        original,
        rollbackError);
    }
  }

  /// <summary>
  /// Returns false on non-VistaDB databases, where the table is not locked. Otherwise it locks the
  /// whole table once per name for the root's lifetime. The table stays open in vistaTables until
  /// CloseDatabaseResources unlocks and disposes it. A failed lock disposes the just-opened table.
  /// </summary>
  internal bool TryLockVistaTable(string name)
  {
    if (joined != null)
      return joined.TryLockVistaTable(name);
    if (vistaDatabase == null)
      return false;
    if (lockedVistaTables.Contains(name))
      return true;
    IVistaDBTable table = vistaDatabase.OpenTable(name, false, false);
    try
    {
      table.Lock(0);
      vistaTables.Add(table);
      lockedVistaTables.Add(name);
    }
    catch (Exception original)
    {
      try
      {
        table.Dispose();
      }
      catch (Exception cleanup)
      {
        throw new AggregateException(
          "Release source lock acquisition and cleanup failed.", original, cleanup);
      }
      throw;
    }
    return true;
  }

  /// <summary>
  /// Every command is bound to the shared transaction, and a null value becomes DBNull.Value. The
  /// caller owns and must dispose the returned command; Value and Execute below do so.
  /// </summary>
  public DbCommand Command(string sql, params (string Name, object Value)[] parameters)
  {
    DbCommand command = connection.CreateCommand();
    command.Transaction = transaction;
    command.CommandText = sql;
    foreach (var item in parameters)
    {
      DbParameter parameter = command.CreateParameter();
      parameter.ParameterName = item.Name;
      parameter.Value = item.Value ?? DBNull.Value;
      command.Parameters.Add(parameter);
    }
    return command;
  }

  public object Value(string sql, params (string Name, object Value)[] parameters)
  {
    using DbCommand command = Command(sql, parameters);
    return command.ExecuteScalar();
  }

  public void Execute(string sql, params (string Name, object Value)[] parameters)
  {
    using DbCommand command = Command(sql, parameters);
    command.ExecuteNonQuery();
  }

  /// <summary>
  /// TOP 1 picks a single row when both a Project-scoped and a RuntimeType-scoped setting match.
  /// Rows tied to a user or computer are excluded. The project argument, not the transaction's own
  /// project, supplies the ID.
  /// </summary>
  public object ReadGlobalSetting(Project project, string name)
  {
    return Value(
      "SELECT TOP 1 [Value] FROM [Settings] WHERE [Name]=@Name AND [ScopeElementID]=@Project " +
        "AND ([Scope]='Project' OR [Scope]='RuntimeType') " +
        "AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')",
      ("@Name", name),
      ("@Project", project.ID));
  }

  public ProjectReleaseContextDecodeResult ReadContexts(Project project)
  {
    // A stored value that is not a string, such as DBNull or no row at all, reaches Decode as
    // null.
    return new ProjectReleaseContextDocumentCodec().Decode(
      ReadGlobalSetting(project, "Ai.ReleaseContexts.v1") as string);
  }

  /// <summary>
  /// A joined instance returns without committing, as does a second call on a committed root. Only
  /// the root's Commit ends the database transaction.
  /// </summary>
  public void Commit()
  {
    if (!writable)
      throw new InvalidOperationException("A read-only transaction does not commit.");
    if (joined != null || committed)
      return;
    transaction.Commit();
    // A staged file is published only after the transaction commits and every handle on the copy
    // is closed.
    if (vistaAtomicFile != null)
    {
      CloseDatabaseResources();
      vistaAtomicFile.Publish();
    }
    // committed is set before the callbacks run, so a throwing callback does not make Dispose run
    // rollback actions.
    committed = true;
    foreach (Action action in commitActions)
      action();
    commitActions.Clear();
  }

  private void CloseAfterFailure(Exception original)
  {
    try
    {
      CloseResources();
    }
    catch (Exception cleanup)
    {
      throw new AggregateException(
        "Release review initialization and cleanup failed.", original, cleanup);
    }
  }

  /// <summary>
  /// Tries every step even after failures and reports all errors at the end. The order is: database
  /// resources and rollback actions, staged file, cache invalidation, and then refreshes when
  /// uncommitted.
  /// </summary>
  private void CloseResources()
  {
    List<Exception> errors = null;
    static void Cleanup(Action action, ref List<Exception> errors)
    {
      try
      {
        action();
      }
      catch (Exception error)
      {
        // Continue closing every resource so partial cleanup does not keep VistaDB's BLOB
        // handles, discovery DDA objects, and lock table exclusively open.
        LogCentral.Current.Warn(error,
          "Release review resource cleanup failed; continuing remaining cleanup.");
        (errors ??= []).Add(error);
      }
    }
    // Rollback actions run newest first and only when uncommitted; they are cleared either way so
    // they never run twice.
    void RollbackDatabase()
    {
      if (!committed)
        foreach (Action rollback in rollbackActions.AsEnumerable().Reverse())
          Cleanup(rollback, ref errors);
      rollbackActions.Clear();
    }
    // CloseDatabaseResources runs RollbackDatabase right after disposing the transaction, before
    // table and guard locks are released.
    Cleanup(() => CloseDatabaseResources(RollbackDatabase), ref errors);
    if (vistaAtomicFile != null)
      Cleanup(vistaAtomicFile.Dispose, ref errors);
    // Invalidation happens only after the connection is closed, whether or not the transaction
    // committed.
    foreach (IAdoNetQuerier querier in invalidationTargets)
      Cleanup(querier.InvalidateData, ref errors);
    invalidationTargets.Clear();
    // A failed VistaDB transaction commit leaves the DataTable dirty; reload cached rows so the
    // next retry cannot resend a rolled back-but-still-modified row and report a false success.
    if (!committed)
      foreach (Action refresh in rollbackRefresh.Values)
        Cleanup(refresh, ref errors);
    rollbackRefresh.Clear();
    if (errors != null)
      throw new AggregateException(
        "Release review cleanup failed.", errors);
  }

  /// <summary>
  /// A joined instance only restores the ambient value. A root closes everything, and only after a
  /// successful close does it run the after-close callbacks, and only if committed.
  /// </summary>
  public void Dispose()
  {
    ambient.Value = previous;
    if (joined != null)
      return;
    CloseResources();
    if (committed)
    {
      foreach (Action action in afterCloseActions)
        action();
    }
    afterCloseActions.Clear();
  }

  /// <summary>
  /// Follows the joined chain to the root; true when the root opened the live VistaDB file rather
  /// than a staged copy.
  /// </summary>
  private bool HasNonAtomicVistaRoot =>
    joined?.HasNonAtomicVistaRoot ??
    (vistaDatabase != null && vistaAtomicFile == null);

  /// <summary>
  /// Runs the full release once. A later call only invokes afterTransaction, which is how Dispose
  /// still runs RollbackDatabase after Commit closed the resources.
  /// </summary>
  private void CloseDatabaseResources(Action afterTransaction = null)
  {
    if (databaseClosed)
    {
      afterTransaction?.Invoke();
      return;
    }
    databaseClosed = true;
    List<Exception> errors = null;
    static void Cleanup(Action action, ref List<Exception> errors)
    {
      try
      {
        action();
      }
      catch (Exception error)
      {
        LogCentral.Current.Warn(error,
          "Release review database cleanup failed; continuing remaining cleanup.");
        (errors ??= []).Add(error);
      }
    }
    if (transaction != null)
      Cleanup(transaction.Dispose, ref errors);
    if (afterTransaction != null)
      Cleanup(afterTransaction, ref errors);
    // Tables are unlocked and disposed in reverse order of locking, before the guard and database
    // locks they were taken under.
    for (int i = vistaTables.Count - 1; i >= 0; i--)
    {
      IVistaDBTable table = vistaTables[i];
      Cleanup(() => table.Unlock(0), ref errors);
      Cleanup(table.Dispose, ref errors);
    }
    vistaTables.Clear();
    lockedVistaTables.Clear();
    if (vistaGuard != null)
    {
      if (vistaGuardRowId.HasValue)
        Cleanup(() => vistaGuard.Unlock(vistaGuardRowId.Value), ref errors);
      Cleanup(vistaGuard.Dispose, ref errors);
      vistaGuard = null;
      vistaGuardRowId = null;
    }
    if (vistaDatabaseLocked)
    {
      Cleanup(() => vistaDatabase.Unlock(0), ref errors);
      vistaDatabaseLocked = false;
    }
    // The connection is disposed before the database and DDA it was built on.
    if (connection != null)
      Cleanup(connection.Dispose, ref errors);
    if (vistaDatabase != null)
      Cleanup(vistaDatabase.Dispose, ref errors);
    if (vistaDda != null)
      Cleanup(vistaDda.Dispose, ref errors);
    if (errors != null)
      throw new AggregateException(
        "Release review database cleanup failed.", errors);
  }
}
