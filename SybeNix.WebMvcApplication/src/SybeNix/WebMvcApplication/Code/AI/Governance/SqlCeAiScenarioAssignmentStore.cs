/*
 * Persists AI scenario assignments in the AiProfileAssignments table through Dapper. Each method
 * checks cancellation, opens its own connection from the factory and returns a task that has
 * already completed. UpsertAsync validates first and then decides between insert and update by
 * probing for the assignment id, keeping the stored creation time. Rows are mapped back to
 * AiScenarioAssignment by ToAssignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Governance
{
	/// <summary>
	/// SQLite-Store für Szenariozuweisungen.
	/// </summary>
	public sealed class SqlCeAiScenarioAssignmentStore : IAiScenarioAssignmentStore
	{
		private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
		/// <summary>
		/// Supplies the UTC timestamps for CreatedUtc on insert and ModifiedUtc on every write.
		/// </summary>
		private readonly TimeProvider timeProvider;
		/// <summary>
		/// Initialisiert den Store.
		/// </summary>
		public SqlCeAiScenarioAssignmentStore(IAiAdminDatabaseConnectionFactory connectionFactory, TimeProvider timeProvider)
		{
			this.connectionFactory = connectionFactory;
			this.timeProvider = timeProvider;
		}
		/// <summary>
		/// Method ListAsync.
		/// </summary>
		public Task<IReadOnlyList<AiScenarioAssignment>> ListAsync(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			// Returns every assignment, disabled ones included, sorted by scenario, then project,
			// then profile.
			var rows = db.Query<AiScenarioAssignmentRow>("SELECT * FROM [AiProfileAssignments] ORDER BY [ScenarioId], [ProjectReference], [ProfileId]");
			return Task.FromResult<IReadOnlyList<AiScenarioAssignment>>(rows.Select(ToAssignment).ToArray());
		}
		/// <summary>
		/// Method GetAsync.
		/// </summary>
		public Task<AiScenarioAssignment?> GetAsync(Guid assignmentId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			var row = db.QuerySingleOrDefault<AiScenarioAssignmentRow>("SELECT * FROM [AiProfileAssignments] WHERE [AssignmentId] = @AssignmentId", new { AssignmentId = assignmentId });
			// Returns null when no row has the id.
			return Task.FromResult(row is null ? null : ToAssignment(row));
		}
		/// <summary>
		/// Method UpsertAsync.
		/// </summary>
		public Task UpsertAsync(AiScenarioAssignment assignment, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Validation runs before the clock is read or a connection is opened, so an invalid
			// assignment never reaches the database.
			AiScenarioAssignmentValidator.Validate(assignment);
			var now = timeProvider.GetUtcNow().UtcDateTime;
			using var db = connectionFactory.CreateConnection();
			// Unlike the policy store, upserts here are keyed by AssignmentId only. Guid.Empty
			// always leads to a new id and therefore to an insert, even if an equal scenario and
			// profile pairing already exists.
			var assignmentId = assignment.AssignmentId == Guid.Empty ? Guid.NewGuid() : assignment.AssignmentId;
			// A null result from this probe means no row exists yet; an existing row supplies its
			// original CreatedUtc.
			var createdUtc = db.QuerySingleOrDefault<DateTime?>("SELECT [CreatedUtc] FROM [AiProfileAssignments] WHERE [AssignmentId] = @AssignmentId", new { AssignmentId = assignmentId });
			var parameters = new
			{
				AssignmentId = assignmentId,
				ScopeKind = (int)assignment.ScopeKind,
				ProjectReference = assignment.ScopeKind == AiAssignmentScopeKind.Installation ? null : assignment.ProjectReference?.Trim(),
				ScenarioId = assignment.ScenarioId.Trim(),
				ProfileId = assignment.ProfileId.Trim(),
				assignment.IsEnabled,
				MaximumSensitivity = (int)assignment.MaximumSensitivity,
				CreatedUtc = createdUtc ?? now,
				ModifiedUtc = now
			};
			if (createdUtc is null)
			{
				db.Execute(@"INSERT INTO [AiProfileAssignments]
(
	[AssignmentId], [ScopeKind], [ProjectReference], [ScenarioId], [ProfileId],
	[IsEnabled], [MaximumSensitivity], [CreatedUtc], [ModifiedUtc]
)
VALUES
(
	@AssignmentId, @ScopeKind, @ProjectReference, @ScenarioId, @ProfileId,
	@IsEnabled, @MaximumSensitivity, @CreatedUtc, @ModifiedUtc
)", parameters);
			}
			else
			{
				// Every field except CreatedUtc is overwritten, so an update can move an
				// assignment to another scope, scenario or profile.
				db.Execute(@"UPDATE [AiProfileAssignments] SET
	[ScopeKind] = @ScopeKind, [ProjectReference] = @ProjectReference,
	[ScenarioId] = @ScenarioId, [ProfileId] = @ProfileId, [IsEnabled] = @IsEnabled,
	[MaximumSensitivity] = @MaximumSensitivity, [ModifiedUtc] = @ModifiedUtc
WHERE [AssignmentId] = @AssignmentId", parameters);
			}
			return Task.CompletedTask;
		}
		/// <summary>
		/// Method DeleteAsync.
		/// </summary>
		public Task DeleteAsync(Guid assignmentId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			db.Execute("DELETE FROM [AiProfileAssignments] WHERE [AssignmentId] = @AssignmentId", new { AssignmentId = assignmentId });
			return Task.CompletedTask;
		}
		/// <summary>
		/// The stored integers are cast to the enums without checking that they are defined.
		/// </summary>
		private static AiScenarioAssignment ToAssignment(AiScenarioAssignmentRow row) => new()
		{
			AssignmentId = row.AssignmentId,
			ScopeKind = (AiAssignmentScopeKind)row.ScopeKind,
			ProjectReference = row.ProjectReference,
			ScenarioId = row.ScenarioId,
			ProfileId = row.ProfileId,
			IsEnabled = row.IsEnabled,
			MaximumSensitivity = (RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity)row.MaximumSensitivity,
			CreatedUtc = row.CreatedUtc,
			ModifiedUtc = row.ModifiedUtc
		};
	}

	/// <summary>
	/// Filled by SELECT *, so each property name must match a column of AiProfileAssignments.
	/// </summary>
	internal sealed class AiScenarioAssignmentRow
	{
		public Guid AssignmentId { get; set; }
		public string ScenarioId { get; set; } = string.Empty;
		public int ScopeKind { get; set; }
		public string? ProjectReference { get; set; }
		public string ProfileId { get; set; } = string.Empty;
		public bool IsEnabled { get; set; }
		public int MaximumSensitivity { get; set; }
		public DateTime CreatedUtc { get; set; }
		public DateTime ModifiedUtc { get; set; }
	}
}
