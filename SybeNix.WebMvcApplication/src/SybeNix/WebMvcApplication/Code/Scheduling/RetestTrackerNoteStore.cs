/*
 * Keeps retest tracker notes in a SQLite table and moves each one through a small delivery state
 * machine. Queue inserts Pending rows under a revision key. Due selects up to ten deliverable
 * rows, BeginSend claims one with a two-minute lease, and Finish records the outcome only if the
 * row is still in the state the caller expects. Each method opens and disposes its own connection
 * from the factory. Warnings reports which result links have notes that need attention.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

sealed class RetestTrackerNoteStore(Func<SqliteConnection>? connections = null) {
	/// <summary>
	/// The UNIQUE key includes RevisionKey, so queuing the same target again under the same
	/// revision is ignored. A new revision adds a second row for that target, and Due orders those
	/// rows by rowid.
	/// </summary>
	internal const string Schema = "CREATE TABLE IF NOT EXISTS [RetestTrackerNotes] (\r\n" +
		"    [Id] TEXT PRIMARY KEY NOT NULL,\r\n" +
		"    [ProjectUnique] TEXT NOT NULL,\r\n" +
		"    [ResultId] INTEGER NOT NULL,\r\n" +
		"    [SourceResultId] INTEGER NOT NULL,\r\n" +
		"    [SourceLinkId] INTEGER NOT NULL,\r\n" +
		"    [ResultLinkId] INTEGER NOT NULL,\r\n" +
		"    [TrackerType] INTEGER NOT NULL,\r\n" +
		"    [EndpointKey] TEXT NOT NULL,\r\n" +
		"    [TrackerProject] INTEGER NOT NULL,\r\n" +
		"    [IssueId] INTEGER NOT NULL,\r\n" +
		"    [Body] TEXT NOT NULL,\r\n" +
		"    [State] TEXT NOT NULL,\r\n" +
		"    [Attempts] INTEGER NOT NULL DEFAULT 0,\r\n" +
		"    [Due] INTEGER NOT NULL,\r\n" +
		"    [RevisionKey] TEXT NOT NULL,\r\n" +
		"    UNIQUE ([ProjectUnique], [ResultId], [EndpointKey], [TrackerType], [TrackerProject], [IssueId], [RevisionKey])\r\n" +
		");\r\n" +
		"CREATE INDEX IF NOT EXISTS [IX_RetestTrackerNotes_Due]\r\n" +
		"ON [RetestTrackerNotes] ([State], [Due]);\r\n" +
		"CREATE INDEX IF NOT EXISTS [IX_RetestTrackerNotes_ResultLink]\r\n" +
		"ON [RetestTrackerNotes] ([ProjectUnique], [ResultLinkId], [State]);";
	internal static RetestTrackerNoteStore Default { get; } = new();
	readonly Func<SqliteConnection> connectionFactory = connections ?? AdminDatabaseStorageHelper.GetConnection;
	/// <summary>
	/// Opens the connection only if the factory returned it closed. If opening throws, the
	/// connection is disposed here, because the caller's using never receives it.
	/// </summary>
	SqliteConnection Open() {
		var connection = connectionFactory();
		try {
			if (connection.State is not System.Data.ConnectionState.Open) connection.Open();
			return connection;
		}
		catch { connection.Dispose(); throw; }
	}
	/// <summary>
	/// All inserts share one transaction, so if any insert throws, the transaction is disposed
	/// uncommitted and none of the rows remain. Each note gets a new 32-hex-digit Id and a Due of
	/// now, which makes it eligible for the next Due call.
	/// </summary>
	internal void Queue(IEnumerable<RetestTrackerNoteTarget> notes, string revisionKey, DateTimeOffset now) {
		using var connection = Open();
		using var transaction = connection.BeginTransaction();
		const string sql = "INSERT INTO [RetestTrackerNotes] ([Id], [ProjectUnique], [ResultId], [SourceResultId],\r\n" +
			"    [SourceLinkId], [ResultLinkId], [TrackerType], [EndpointKey], [TrackerProject], [IssueId],\r\n" +
			"    [Body], [RevisionKey], [State], [Due])\r\n" +
			"VALUES (@Id, @ProjectUnique, @ResultId, @SourceResultId, @SourceLinkId, @ResultLinkId,\r\n" +
			"    @TrackerType, @EndpointKey, @TrackerProject, @IssueId, @Body, @RevisionKey, 'Pending', @Due)\r\n" +
			"ON CONFLICT DO NOTHING";
		foreach (var note in notes) connection.Execute(sql, new { Id = Guid.NewGuid().ToString("N"),
			note.ProjectUnique, note.ResultId, note.SourceResultId, note.SourceLinkId, note.ResultLinkId,
			note.TrackerType, EndpointKey = note.EndpointKey, note.TrackerProject, note.IssueId, note.Body,
			RevisionKey = revisionKey, Due = now.ToUnixTimeSeconds() }, transaction);
		transaction.Commit();
	}
	/// <summary>
	/// Returns Pending, Retrying or Sending rows whose Due has passed, earliest first and at most
	/// ten. A Sending row reappears once its lease expires: a note claimed at 12:00:00 gets Due
	/// 12:02:00, and any Due call at or after that time returns it again.
	/// </summary>
	internal IReadOnlyList<RetestTrackerNote> Due(DateTimeOffset now) {
		using var connection = Open();
		// A target with an active prior revision waits until that revision is terminal.
		return [.. connection.Query<RetestTrackerNote>("SELECT current.* FROM [RetestTrackerNotes] current\r\n" +
			"WHERE current.[State] IN ('Pending','Retrying','Sending') AND current.[Due] <= @Now\r\n" +
			"  AND NOT EXISTS (\r\n" +
			"      SELECT 1 FROM [RetestTrackerNotes] older\r\n" +
			"      WHERE older.[ProjectUnique] = current.[ProjectUnique] AND older.[ResultId] = current.[ResultId]\r\n" +
			"        AND older.[EndpointKey] = current.[EndpointKey] AND older.[TrackerType] = current.[TrackerType]\r\n" +
			"        AND older.[TrackerProject] = current.[TrackerProject] AND older.[IssueId] = current.[IssueId]\r\n" +
			"        AND older.rowid < current.rowid AND older.[State] IN ('Pending','Retrying','Sending'))\r\n" +
			"ORDER BY current.[Due], current.rowid LIMIT 10", new { Now = now.ToUnixTimeSeconds() })];
	}
	/// <summary>
	/// Sets the link only while ResultLinkId is still 0, so the first bound link wins and later
	/// calls change nothing.
	/// </summary>
	internal void BindResultLink(RetestTrackerNote note, int linkId) {
		using var connection = Open();
		connection.Execute("UPDATE [RetestTrackerNotes] SET [ResultLinkId]=@linkId WHERE [Id]=@Id AND [ResultLinkId]=0",
			new { linkId, note.Id });
	}
	internal bool BeginSend(RetestTrackerNote note, DateTimeOffset now) {
		// A lease is part of the claim, so a process that dies before persisting a terminal result
		// cannot leave the note claimed forever.
		using var connection = Open();
		// Returns true only when exactly one row matched the Id together with the State and
		// Attempts the caller read. A caller whose copy no longer matches the row gets false.
		return connection.Execute("UPDATE [RetestTrackerNotes] SET [State]='Sending', [Attempts]=0, [Due]=@Due\r\n" +
			"WHERE [Id]=@Id AND [State]=@State AND [Attempts]=@Attempts",
			new { note.Id, note.Attempts, note.State, Due = now.AddMinutes(2).ToUnixTimeSeconds() }) == 1;
	}
	internal void Finish(RetestTrackerNote note, string expectedState, string state, int attempts, DateTimeOffset due) {
		// The body is idempotency material, not a result artifact. Removing it after successful
		// delivery avoids keeping defect or issue-tracker text.
		using var connection = Open();
		// Changes nothing, and raises no error, when the row has left expectedState. Body is
		// cleared only when the new state is Sent; every other state keeps it.
		connection.Execute("UPDATE [RetestTrackerNotes] SET [State]=@State, [Attempts]=@Attempts, [Due]=@Due,\r\n" +
			"    [Body]=CASE WHEN @State='Sent' THEN '' ELSE [Body] END\r\n" +
			"WHERE [Id]=@Id AND [State]=@ExpectedState",
			new { note.Id, ExpectedState = expectedState, State = state, Attempts = attempts, Due = due.ToUnixTimeSeconds() });
	}
	internal IReadOnlySet<int> Warnings(string projectUnique, IEnumerable<int> resultLinkIds) {
		// Duplicates are removed first, so [5, 5, 7] becomes [5, 7]. An empty list returns an
		// empty set without opening a connection. Dapper expands the array into the IN list.
		var ids = resultLinkIds.Distinct().ToArray();
		if (ids.Length is 0) return new HashSet<int>();
		using var connection = Open();
		return connection.Query<int>("SELECT DISTINCT [ResultLinkId] FROM [RetestTrackerNotes]\r\n" +
			"WHERE [ProjectUnique]=@ProjectUnique AND [ResultLinkId] IN @Ids AND [State] IN ('Failed','Unconfirmed','Retrying')",
			new { ProjectUnique = projectUnique, Ids = ids }).ToHashSet();
	}
}
