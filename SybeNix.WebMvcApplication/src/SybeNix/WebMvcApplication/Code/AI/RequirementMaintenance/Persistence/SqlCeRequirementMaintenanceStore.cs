/*
 * Persists requirement-maintenance baselines and the decisions made against them in two SQLite
 * tables through Dapper, scoped by project reference, user reference and requirement id. Each
 * baseline row keeps a revision counter for optimistic concurrency: saves and deletes name the
 * revision they expect and get a RequirementMaintenanceConcurrencyException when the stored row
 * differs. A decision may only be saved against the baseline revision it names, and reads return
 * only decisions for the baseline id and revision asked for. Full snapshots and decision records
 * are stored as JSON encrypted with ASP.NET Core Data Protection, beside plain columns used for
 * filtering. On each read the payload is decrypted, validated again and compared with those plain
 * columns before it is returned.
 */
using System.Data;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI.RequirementMaintenance;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;

/// <summary>
/// Value-equality record for one decision, tied to a specific baseline revision; SaveDecisionAsync
/// relies on record equality to tell an idempotent resend from a conflicting reuse of the same
/// DecisionId.
/// </summary>
public sealed record RequirementMaintenanceDecisionBinding(
	Guid DecisionId,
	Guid BaselineId,
	long BaselineRevision,
	string ProjectReference,
	string UserReference,
	int RequirementId,
	int TestCaseId,
	string CurrentObjectVersion,
	RequirementMaintenanceDecisionKind Decision,
	DateTime CreatedUtc);

/// <summary>
/// Signals that the stored revision or scope no longer matches what the caller expected; the store
/// creates it only through Conflict().
/// </summary>
public sealed class RequirementMaintenanceConcurrencyException : Exception
{
	public RequirementMaintenanceConcurrencyException(string message)
		: base(message)
	{
	}
}

public sealed class SqlCeRequirementMaintenanceStore : IRequirementMaintenanceStore
{
	/// <summary>
	/// Web defaults, used both to serialize and to deserialize, so stored payloads only round-trip
	/// while the same options are used on both sides.
	/// </summary>
	private static readonly JsonSerializerOptions JsonOptions =
		new(JsonSerializerDefaults.Web);

	private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
	private readonly IDataProtector baselineProtector;
	private readonly IDataProtector decisionProtector;

	public SqlCeRequirementMaintenanceStore(
		IAiAdminDatabaseConnectionFactory connectionFactory,
		IDataProtectionProvider dataProtectionProvider)
	{
		this.connectionFactory = connectionFactory;
		// Separate purpose strings isolate the two payload kinds: a baseline payload cannot be
		// unprotected by the decision protector, and changing either string makes already stored
		// rows unreadable.
		baselineProtector =
			dataProtectionProvider.CreateProtector(
				"SybeNixManagement.AI.RequirementMaintenance.Baselines.v1");
		decisionProtector =
			dataProtectionProvider.CreateProtector(
				"SybeNixManagement.AI.RequirementMaintenance.Decisions.v1");
	}

	/// <inheritdoc />
	public Task<RequirementMaintenanceBaselineBinding?> GetBaselineAsync(
		string projectReference,
		string userReference,
		int requirementId,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateScope(projectReference, userReference, requirementId);
		using SqliteConnection connection = connectionFactory.CreateConnection();
		RequirementMaintenanceBaselineRow? row =
			connection.QuerySingleOrDefault<RequirementMaintenanceBaselineRow>(
				"""
				SELECT * FROM [AiRequirementMaintenanceBaselines]
				WHERE [ProjectReference] = @ProjectReference
				  AND [UserReference] = @UserReference
				  AND [RequirementId] = @RequirementId
				""",
				new
				{
					ProjectReference = projectReference,
					UserReference = userReference,
					RequirementId = requirementId
				});
		// No row yields null; a row whose payload fails decryption or the scope checks throws
		// instead of being returned.
		return Task.FromResult(row is null ? null : Unprotect(row));
	}

	/// <inheritdoc />
	public Task<RequirementMaintenanceBaselineBinding> SaveBaselineAsync(
		string projectReference,
		string userReference,
		RequirementMaintenanceSnapshot snapshot,
		long expectedRevision,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateScope(projectReference, userReference, snapshot.RequirementId);
		// Checks the snapshot itself before anything is encrypted or written.
		RequirementMaintenanceAnalyzer.Validate(snapshot, nameof(snapshot));
		if (expectedRevision < 0)
			throw new ArgumentOutOfRangeException(nameof(expectedRevision));
		DateTime now = DateTime.UtcNow;
		string protectedSnapshot =
			baselineProtector.Protect(JsonSerializer.Serialize(snapshot, JsonOptions));
		using SqliteConnection connection = connectionFactory.CreateConnection();
		// The connection must be open before BeginTransaction, and the lookup and write below
		// share that transaction so the revision check and the change are applied together.
		connection.Open();
		using SqliteTransaction transaction = connection.BeginTransaction();
		RequirementMaintenanceBaselineRow? existing =
			connection.QuerySingleOrDefault<RequirementMaintenanceBaselineRow>(
				"""
				SELECT * FROM [AiRequirementMaintenanceBaselines]
				WHERE [ProjectReference] = @ProjectReference
				  AND [UserReference] = @UserReference
				  AND [RequirementId] = @RequirementId
				""",
				new
				{
					ProjectReference = projectReference,
					UserReference = userReference,
					snapshot.RequirementId
				},
				transaction);
		RequirementMaintenanceBaselineBinding result;
		if (existing is null)
		{
			// Creating a baseline requires expectedRevision 0, and the new row starts at revision
			// 1; a caller that believes a baseline exists (expectedRevision 3) but finds none gets
			// a conflict.
			if (expectedRevision != 0)
				throw Conflict();
			result = new RequirementMaintenanceBaselineBinding(
				Guid.NewGuid(),
				projectReference,
				userReference,
				snapshot.RequirementId,
				1,
				snapshot,
				now,
				now);
			connection.Execute(
				"""
				INSERT INTO [AiRequirementMaintenanceBaselines]
				([BaselineId], [ProjectReference], [UserReference], [RequirementId], [Revision],
				 [ProtectedSnapshot], [CreatedUtc], [ModifiedUtc])
				VALUES
				(@BaselineId, @ProjectReference, @UserReference, @RequirementId, @Revision,
				 @ProtectedSnapshot, @CreatedUtc, @ModifiedUtc)
				""",
				new
				{
					result.BaselineId,
					result.ProjectReference,
					result.UserReference,
					result.RequirementId,
					result.Revision,
					ProtectedSnapshot = protectedSnapshot,
					result.CreatedUtc,
					result.ModifiedUtc
				},
				transaction);
		}
		else
		{
			// Rejects early when the loaded revision differs; the UPDATE below repeats the
			// revision in its WHERE clause, and updated != 1 catches a row changed in between.
			if (existing.Revision != expectedRevision)
				throw Conflict();
			// checked turns an increment past long.MaxValue into an OverflowException instead of
			// wrapping to a negative revision; e.g. expected 4 writes 5.
			long nextRevision = checked(expectedRevision + 1);
			int updated = connection.Execute(
				"""
				UPDATE [AiRequirementMaintenanceBaselines]
				SET [Revision] = @Revision, [ProtectedSnapshot] = @ProtectedSnapshot, [ModifiedUtc] = @ModifiedUtc
				WHERE [BaselineId] = @BaselineId AND [Revision] = @ExpectedRevision
				""",
				new
				{
					existing.BaselineId,
					Revision = nextRevision,
					ProtectedSnapshot = protectedSnapshot,
					ModifiedUtc = now,
					ExpectedRevision = expectedRevision
				},
				transaction);
			if (updated != 1)
				throw Conflict();
			// The baseline id and original creation time are kept from the existing row, while
			// revision and modification time come from this save.
			result = new RequirementMaintenanceBaselineBinding(
				existing.BaselineId,
				projectReference,
				userReference,
				snapshot.RequirementId,
				nextRevision,
				snapshot,
				Utc(existing.CreatedUtc),
				now);
		}
		// Disposing the transaction without this commit would discard the write.
		transaction.Commit();
		return Task.FromResult(result);
	}

	/// <inheritdoc />
	public Task<RequirementMaintenanceDecisionBinding> SaveDecisionAsync(
		RequirementMaintenanceDecisionBinding decision,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateDecision(decision);
		// Despite its name this is still plain JSON; it is encrypted only where the INSERT
		// parameters are built.
		string protectedDecision =
			JsonSerializer.Serialize(decision, JsonOptions);
		using SqliteConnection connection = connectionFactory.CreateConnection();
		connection.Open();
		using SqliteTransaction transaction = connection.BeginTransaction();
		RequirementMaintenanceDecisionRow? duplicate =
			connection.QuerySingleOrDefault<RequirementMaintenanceDecisionRow>(
				"SELECT * FROM [AiRequirementMaintenanceDecisions] WHERE [DecisionId] = @DecisionId",
				new { decision.DecisionId },
				transaction);
		// Resending an identical decision returns the stored one without inserting again; the same
		// DecisionId with any differing field, CreatedUtc included, throws.
		if (duplicate is not null)
		{
			RequirementMaintenanceDecisionBinding result = Unprotect(duplicate);
			if (result != decision)
				throw new InvalidOperationException("Die Entscheidungs-ID ist bereits anders gebunden.");
			return Task.FromResult(result);
		}
		// Null when no baseline matches this id and scope, which never equals the decision's
		// revision, so a missing baseline is reported as a conflict too.
		long? revision = connection.ExecuteScalar<long?>(
			"""
			SELECT [Revision] FROM [AiRequirementMaintenanceBaselines]
			WHERE [BaselineId] = @BaselineId AND [ProjectReference] = @ProjectReference
			  AND [UserReference] = @UserReference AND [RequirementId] = @RequirementId
			""",
			new
			{
				decision.BaselineId,
				decision.ProjectReference,
				decision.UserReference,
				decision.RequirementId
			},
			transaction);
		// A decision made against revision 2 is refused once the baseline has moved to revision 3.
		if (revision != decision.BaselineRevision)
			throw Conflict();
		// Only filter columns are stored in plain form; CurrentObjectVersion and everything else
		// live only inside the protected payload.
		connection.Execute(
			"""
			INSERT INTO [AiRequirementMaintenanceDecisions]
			([DecisionId], [BaselineId], [BaselineRevision], [ProjectReference], [UserReference],
			 [RequirementId], [TestCaseId], [Decision], [ProtectedPayload], [CreatedUtc])
			VALUES
			(@DecisionId, @BaselineId, @BaselineRevision, @ProjectReference, @UserReference,
			 @RequirementId, @TestCaseId, @Decision, @ProtectedPayload, @CreatedUtc)
			""",
			new
			{
				decision.DecisionId,
				decision.BaselineId,
				decision.BaselineRevision,
				decision.ProjectReference,
				decision.UserReference,
				decision.RequirementId,
				decision.TestCaseId,
				Decision = (int)decision.Decision,
				ProtectedPayload = decisionProtector.Protect(protectedDecision),
				decision.CreatedUtc
			},
			transaction);
		transaction.Commit();
		return Task.FromResult(decision);
	}

	/// <inheritdoc />
	public Task DeleteBaselineAsync(
		Guid baselineId,
		long expectedRevision,
		string projectReference,
		string userReference,
		int requirementId,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateScope(projectReference, userReference, requirementId);
		// An empty id or non-positive revision cannot match a stored baseline, so it is reported
		// as a conflict rather than an argument error.
		if (baselineId == Guid.Empty || expectedRevision <= 0)
			throw Conflict();
		using SqliteConnection connection = connectionFactory.CreateConnection();
		connection.Open();
		using SqliteTransaction transaction = connection.BeginTransaction();
		// Confirms exactly one row matches id, revision and full scope before anything is deleted.
		int count = connection.ExecuteScalar<int>(
			"""
			SELECT COUNT(*) FROM [AiRequirementMaintenanceBaselines]
			WHERE [BaselineId] = @BaselineId AND [Revision] = @ExpectedRevision
			  AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference
			  AND [RequirementId] = @RequirementId
			""",
			new { BaselineId = baselineId, ExpectedRevision = expectedRevision, ProjectReference = projectReference, UserReference = userReference, RequirementId = requirementId },
			transaction);
		if (count != 1)
			throw Conflict();
		// Decisions are removed for every revision of this baseline, not just expectedRevision,
		// and before the baseline row itself.
		connection.Execute(
			"DELETE FROM [AiRequirementMaintenanceDecisions] WHERE [BaselineId] = @BaselineId",
			new { BaselineId = baselineId },
			transaction);
		int deleted = connection.Execute(
			"""
			DELETE FROM [AiRequirementMaintenanceBaselines]
			WHERE [BaselineId] = @BaselineId AND [Revision] = @ExpectedRevision
			  AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference
			  AND [RequirementId] = @RequirementId
			""",
			new { BaselineId = baselineId, ExpectedRevision = expectedRevision, ProjectReference = projectReference, UserReference = userReference, RequirementId = requirementId },
			transaction);
		// Repeats the guard in case the row changed after the count; throwing here leaves the
		// uncommitted transaction, including the decision deletion, to be discarded.
		if (deleted != 1)
			throw Conflict();
		transaction.Commit();
		return Task.CompletedTask;
	}

	/// <inheritdoc />
	public Task<IReadOnlyList<RequirementMaintenanceDecisionBinding>> GetDecisionsAsync(
		Guid baselineId,
		long baselineRevision,
		string projectReference,
		string userReference,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// The constant 1 satisfies the requirement-id check, so only project and user references
		// are validated; the query below does not filter by requirement.
		ValidateScope(projectReference, userReference, 1);
		// A baseline that was never saved (empty id or revision 0) has no decisions, so no query
		// is run.
		if (baselineId == Guid.Empty || baselineRevision <= 0)
			return Task.FromResult<IReadOnlyList<RequirementMaintenanceDecisionBinding>>(
				Array.Empty<RequirementMaintenanceDecisionBinding>());
		using SqliteConnection connection = connectionFactory.CreateConnection();
		// Ordering by creation time and then DecisionId gives a stable order even when two
		// decisions share a timestamp.
		IEnumerable<RequirementMaintenanceDecisionRow> rows =
			connection.Query<RequirementMaintenanceDecisionRow>(
				"""
				SELECT * FROM [AiRequirementMaintenanceDecisions]
				WHERE [BaselineId] = @BaselineId AND [BaselineRevision] = @BaselineRevision
				  AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference
				ORDER BY [CreatedUtc], [DecisionId]
				""",
				new
				{
					BaselineId = baselineId,
					BaselineRevision = baselineRevision,
					ProjectReference = projectReference,
					UserReference = userReference
				});
		return Task.FromResult<IReadOnlyList<RequirementMaintenanceDecisionBinding>>(
			rows.Select(Unprotect).ToArray());
	}

	/// <summary>
	/// Builds a new exception on each call so every throw site gets its own stack trace.
	/// </summary>
	private static RequirementMaintenanceConcurrencyException Conflict()
	{
		return new RequirementMaintenanceConcurrencyException(
			"Der Wartungsstand wurde inzwischen geändert.");
	}

	/// <summary>
	/// Relabels the value as UTC without shifting it, so 10:00 read from the database stays 10:00.
	/// </summary>
	private static DateTime Utc(DateTime value)
	{
		return DateTime.SpecifyKind(value, DateTimeKind.Utc);
	}

	/// <summary>
	/// Decrypts and deserializes the snapshot, validates it, and checks it against the row's own
	/// columns, so a payload copied into another row's scope or a row with default timestamps is
	/// rejected.
	/// </summary>
	private RequirementMaintenanceBaselineBinding Unprotect(RequirementMaintenanceBaselineRow row)
	{
		RequirementMaintenanceSnapshot snapshot =
			JsonSerializer.Deserialize<RequirementMaintenanceSnapshot>(
				baselineProtector.Unprotect(row.ProtectedSnapshot),
				JsonOptions)
			?? throw new InvalidDataException("Der geschützte Wartungsstand ist nicht lesbar.");
		RequirementMaintenanceAnalyzer.Validate(snapshot, nameof(snapshot));
		// A snapshot for requirement 7 stored in a row keyed to requirement 8 fails here.
		if (row.BaselineId == Guid.Empty || row.Revision <= 0 ||
			snapshot.RequirementId != row.RequirementId ||
			row.CreatedUtc == default || row.ModifiedUtc == default)
		{
			throw new InvalidDataException(
				"Der Wartungsstand stimmt nicht mit seinem Datenbankscope überein.");
		}
		ValidateScope(row.ProjectReference, row.UserReference, row.RequirementId);
		return new RequirementMaintenanceBaselineBinding(
			row.BaselineId,
			row.ProjectReference,
			row.UserReference,
			row.RequirementId,
			row.Revision,
			snapshot,
			Utc(row.CreatedUtc),
			Utc(row.ModifiedUtc));
	}

	/// <summary>
	/// Decrypts the full decision record and requires every plain column to agree with it, so
	/// edited columns or a payload moved between rows are rejected.
	/// </summary>
	private RequirementMaintenanceDecisionBinding Unprotect(
		RequirementMaintenanceDecisionRow row)
	{
		RequirementMaintenanceDecisionBinding decision =
			JsonSerializer.Deserialize<RequirementMaintenanceDecisionBinding>(
				decisionProtector.Unprotect(row.ProtectedPayload),
				JsonOptions)
			?? throw new InvalidDataException(
				"Die geschützte Wartungsentscheidung ist nicht lesbar.");
		ValidateDecision(decision);
		if (decision.DecisionId != row.DecisionId ||
			decision.BaselineId != row.BaselineId ||
			decision.BaselineRevision != row.BaselineRevision ||
			decision.RequirementId != row.RequirementId ||
			decision.TestCaseId != row.TestCaseId ||
			(int)decision.Decision != row.Decision ||
			!string.Equals(decision.ProjectReference, row.ProjectReference, StringComparison.Ordinal) ||
			!string.Equals(decision.UserReference, row.UserReference, StringComparison.Ordinal) ||
			!SameSqlDateTime(decision.CreatedUtc, Utc(row.CreatedUtc)))
		{
			throw new InvalidDataException(
				"Die Wartungsentscheidung stimmt nicht mit ihrem Datenbankscope überein.");
		}
		return decision;
	}

	/// <summary>
	/// Accepts up to 10 ms difference between the payload timestamp and the column timestamp:
	/// values 8 ms apart match, 11 ms apart do not.
	/// </summary>
	private static bool SameSqlDateTime(DateTime protectedValue, DateTime databaseValue)
	{
		return Math.Abs((protectedValue - databaseValue).TotalMilliseconds) <= 10;
	}

	/// <summary>
	/// Shared by save and read, so a stored payload must meet the same rules as a newly saved
	/// decision.
	/// </summary>
	private static void ValidateDecision(RequirementMaintenanceDecisionBinding? decision)
	{
		ArgumentNullException.ThrowIfNull(decision);
		ValidateScope(
			decision.ProjectReference,
			decision.UserReference,
			decision.RequirementId);
		// Ids must be non-empty, revision and test case positive, CurrentObjectVersion 1 to 160
		// non-blank characters, the kind a defined enum member and CreatedUtc a non-default UTC
		// value.
		if (decision.DecisionId == Guid.Empty ||
			decision.BaselineId == Guid.Empty ||
			decision.BaselineRevision <= 0 ||
			decision.TestCaseId <= 0 ||
			string.IsNullOrWhiteSpace(decision.CurrentObjectVersion) ||
			decision.CurrentObjectVersion.Length > 160 ||
			!Enum.IsDefined(decision.Decision) ||
			decision.CreatedUtc == default ||
			decision.CreatedUtc.Kind != DateTimeKind.Utc)
		{
			throw new ArgumentException(
				"Die Wartungsentscheidung ist ungültig.",
				nameof(decision));
		}
	}

	/// <summary>
	/// Both references must be non-blank and at most 300 characters, and the requirement id
	/// positive; any breach throws one ArgumentException without naming the parameter.
	/// </summary>
	private static void ValidateScope(
		string? projectReference,
		string? userReference,
		int requirementId)
	{
		if (string.IsNullOrWhiteSpace(projectReference) || projectReference.Length > 300 ||
			string.IsNullOrWhiteSpace(userReference) || userReference.Length > 300 ||
			requirementId <= 0)
		{
			throw new ArgumentException("Der Wartungsscope ist ungültig.");
		}
	}
}

/// <summary>
/// Dapper fills these properties by matching column names from SELECT *, so a renamed column leaves
/// its property at the default and fails the checks in Unprotect.
/// </summary>
internal sealed class RequirementMaintenanceBaselineRow
{
	public Guid BaselineId { get; set; }

	public string ProjectReference { get; set; } = string.Empty;

	public string UserReference { get; set; } = string.Empty;

	public int RequirementId { get; set; }

	public long Revision { get; set; }

	public string ProtectedSnapshot { get; set; } = string.Empty;

	public DateTime CreatedUtc { get; set; }

	public DateTime ModifiedUtc { get; set; }
}

/// <summary>
/// Decision holds the enum's integer value, compared in Unprotect against the cast kind from the
/// payload.
/// </summary>
internal sealed class RequirementMaintenanceDecisionRow
{
	public Guid DecisionId { get; set; }

	public Guid BaselineId { get; set; }

	public long BaselineRevision { get; set; }

	public string ProjectReference { get; set; } = string.Empty;

	public string UserReference { get; set; } = string.Empty;

	public int RequirementId { get; set; }

	public int TestCaseId { get; set; }

	public int Decision { get; set; }

	public string ProtectedPayload { get; set; } = string.Empty;

	public DateTime CreatedUtc { get; set; }
}
