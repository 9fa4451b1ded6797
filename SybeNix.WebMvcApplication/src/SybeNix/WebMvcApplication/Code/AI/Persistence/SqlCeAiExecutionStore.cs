/*
 * Stores AI executions in relational tables through Dapper. A submission writes three rows in one
 * serializable transaction: an idempotency row keyed by a scope hash, a Queued execution row
 * carrying a token reservation, and a payload row holding the request JSON encrypted by an ASP.NET
 * Core data protector. Workers claim rows under a lease, renew it, record when the provider call
 * starts, and finish through CompleteAsync, FailAsync or MarkCancelledAsync; each of these writes
 * only while the row is still Running and owned by that worker. Paths that need to be mutually
 * exclusive enter AiExecutionDatabaseLock before opening the connection and call its Acquire
 * inside the transaction. Cancellation, recovery, expiry and finishing also refresh the project
 * chat projection before they commit.
 */
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
	public sealed class SqlCeAiExecutionStore : IAiExecutionStore
	{
		/// <summary>
		/// Holds no connection of its own; every method creates a new connection from this factory
		/// and disposes it before returning.
		/// </summary>
		IAiAdminDatabaseConnectionFactory connectionFactory;
		/// <summary>
		/// The fixed purpose string ties every stored request, result and error to this protector.
		/// Data protected under it can only be unprotected by a protector created with the same
		/// purpose, so changing the string makes existing payloads unreadable.
		/// </summary>
		readonly IDataProtector payloadProtector;
		/// <summary>
		/// Built from the same provider and updated inside this store's transactions, so projection
		/// changes commit or roll back together with the execution row.
		/// </summary>
		readonly AiProjectChatExecutionProjection chatProjection;

		public SqlCeAiExecutionStore(IAiAdminDatabaseConnectionFactory connectionFactory, IDataProtectionProvider dataProtectionProvider)
		{
			this.connectionFactory = connectionFactory;
			payloadProtector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.ExecutionPayloads.v1");
			chatProjection = new AiProjectChatExecutionProjection(dataProtectionProvider);
		}

		/// <summary>
		/// Reads without the lock or a transaction. It returns null when no idempotency row exists
		/// for the caller, scenario and key, and throws AiIdempotencyConflictException when the row
		/// exists but was stored for a different request hash. The hash here always comes from the
		/// serialized request model.
		/// </summary>
		public Task<AiStoredExecution?> TryGetIdempotentAsync(AiExecutionRequestModel request, AiRequestContext context, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			ArgumentNullException.ThrowIfNull(request);
			ArgumentNullException.ThrowIfNull(context);
			string requestHash = Hash(AiContractJson.Serialize(request));
			using var db = connectionFactory.CreateConnection();
			var existing = db.QuerySingleOrDefault<AiIdempotencyRow>("SELECT [ExecutionId], [RequestHash] FROM [AiExecutionIdempotency] WHERE [ScopeHash] = @ScopeHash",
				new { ScopeHash = CreateScopeHash(request, context) });
			if (existing is null)
				return Task.FromResult<AiStoredExecution?>(null);
			EnsureSameRequest(existing, requestHash);
			// May still yield null if the idempotency row exists but its execution row cannot be
			// found.
			return Task.FromResult<AiStoredExecution?>(Get(existing.ExecutionId));
		}

		/// <summary>
		/// Either returns the execution already bound to this scope with WasCreated false, or runs
		/// governance admission and inserts a new execution with WasCreated true. Any exception
		/// before Commit leaves the transaction uncommitted, so none of the three inserts persist.
		/// </summary>
		public Task<AiExecutionSubmitResult> SubmitAsync(AiExecutionSubmission submission, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			ValidateSubmission(submission);
			string requestJson = AiContractJson.Serialize(submission.Request);
			// When the caller supplied its raw request JSON, the hash is taken from that text;
			// otherwise it is taken from the serialized model. Later EnsureSameRequest calls
			// compare against whichever hash was stored here.
			string requestHash = Hash(submission.OriginalRequestJson ?? requestJson);
			string scopeHash = CreateScopeHash(submission);
			using var executionLock = AiExecutionDatabaseLock.Enter(connectionFactory, cancellationToken);
			using var db = connectionFactory.CreateConnection();
			db.Open();
			using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
			AiExecutionDatabaseLock.Acquire(db, transaction);
			// The duplicate check runs inside the lock and the serializable transaction, so two
			// concurrent submissions with the same scope cannot both miss it and insert twice.
			var existing = FindByScopeHash(db, transaction, scopeHash);
			if (existing != null)
			{
				EnsureSameRequest(existing, requestHash);
				// Commits an unchanged transaction to end it cleanly before the existing execution
				// is re-read on a separate connection.
				transaction.Commit();
				return Task.FromResult(new AiExecutionSubmitResult { Execution = GetRequired(existing.ExecutionId), WasCreated = false });
			}
			// Admission is checked only for new executions, because replays return before reaching
			// this call. A rejected policy throws AiGatewayException, and no rows are written.
			EnsureGovernanceAdmission(db, transaction, submission);
			Guid executionId = Guid.NewGuid();
			db.Execute(
				"""
				INSERT INTO [AiExecutionIdempotency]
				(
					[ScopeHash], [ExecutionId], [IdempotencyKey], [RequestHash], [CreatedUtc], [ExpiresUtc]
				)
				VALUES
				(
					@ScopeHash, @ExecutionId, @IdempotencyKey, @RequestHash, @CreatedUtc, @ExpiresUtc
				)
				""",
				new
				{
					ScopeHash = scopeHash,
					ExecutionId = executionId,
					submission.Request.IdempotencyKey,
					RequestHash = requestHash,
					submission.CreatedUtc,
					submission.ExpiresUtc
				},
				transaction);
			// The payload row is inserted in the same transaction as the execution row.
			// ReadClaimRow later inner-joins the two tables, so an execution without a payload
			// could not be claimed.
			InsertExecution(db, transaction, executionId, requestHash, submission);
			InsertPayload(db, transaction, executionId, requestJson, submission);
			transaction.Commit();
			return Task.FromResult(new AiExecutionSubmitResult { Execution = GetRequired(executionId), WasCreated = true });
		}

		/// <summary>
		/// Every new execution starts Queued with AttemptCount 0. ReservedTokens holds the
		/// request's estimated maximum tokens, so later admission checks count this execution until
		/// it finishes, is cancelled or expires.
		/// </summary>
		private void InsertExecution(IDbConnection db, IDbTransaction transaction, Guid executionId, string requestHash, AiExecutionSubmission submission)
		{
			db.Execute(
				"""
				INSERT INTO [AiExecutions]
				(
					[ExecutionId], [IdempotencyKey], [ScenarioId], [ProfileId], [ProviderKind], [DataZone],
					[Status], [CallerKind], [UserReference], [ProjectReference], [CorrelationId], [RequestHash],
					[ConfigurationVersion], [ConfigurationSnapshotJson], [CreatedUtc], [ExpiresUtc], [AttemptCount], [ReservedTokens]
				)
				VALUES
				(
					@ExecutionId, @IdempotencyKey, @ScenarioId, @ProfileId, @ProviderKind, @DataZone,
					@Status, @CallerKind, @UserReference, @ProjectReference, @CorrelationId, @RequestHash,
					@ConfigurationVersion, @ConfigurationSnapshotJson, @CreatedUtc, @ExpiresUtc, 0, @ReservedTokens
				)
				""",
				new
				{
					ExecutionId = executionId,
					submission.Request.IdempotencyKey,
					submission.Request.ScenarioId,
					submission.Profile.ProfileId,
					ProviderKind = (int)submission.Profile.ProviderKind,
					DataZone = (int)submission.Profile.DataZone,
					Status = (int)AiExecutionStatus.Queued,
					CallerKind = (int)submission.Context.CallerKind,
					submission.Context.UserReference,
					submission.Context.ProjectReference,
					submission.Request.CorrelationId,
					RequestHash = requestHash,
					submission.ConfigurationVersion,
					ConfigurationSnapshotJson = SqlCeNTextParameter.Create(submission.ConfigurationSnapshotJson),
					submission.CreatedUtc,
					submission.ExpiresUtc,
					ReservedTokens = AiGovernanceAdmissionService.CalculateMetrics(submission.Request).EstimatedMaximumTokens
				},
				transaction);
		}

		/// <summary>
		/// Before any policy is evaluated, reservations are backfilled so that active rows with
		/// ReservedTokens 0 are counted. Each enabled policy is checked against consumption in a
		/// one-minute window and since the start of the UTC month, and the first failure throws.
		/// For example, a submission at 14:30:20 uses a window that starts at 14:29:20, and a month
		/// bound of midnight UTC on day 1 of the same month.
		/// </summary>
		private void EnsureGovernanceAdmission(IDbConnection db, IDbTransaction transaction,
			AiExecutionSubmission submission)
		{
			BackfillActiveReservations(db, transaction);
			DateTime now = submission.CreatedUtc;
			DateTime month = new(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
			var metrics = AiGovernanceAdmissionService.CalculateMetrics(submission.Request);
			foreach (var policy in submission.GovernancePolicies.Where(policy => policy.IsEnabled))
			{
				var consumption = SqlCeAiGovernanceStore.GetConsumption(db, transaction, policy, now.AddMinutes(-1), month);
				var error = AiGovernanceAdmissionService.EvaluateConsumptionLimits(policy, consumption, metrics);
				if (error != null)
					throw new AiGatewayException(error);
			}
		}

		/// <summary>
		/// Finds Queued or Running executions whose ReservedTokens is still 0 and writes each one's
		/// estimated maximum tokens, computed from its decrypted request. The LEFT JOIN keeps rows
		/// that have no payload, so the exception below fires for them and aborts the whole
		/// submission.
		/// </summary>
		private void BackfillActiveReservations(IDbConnection db, IDbTransaction transaction)
		{
			var rows = db.Query<AiExecutionRow>(
				"""
				SELECT e.[ExecutionId], p.[ProtectedRequest]
				FROM [AiExecutions] e
				LEFT JOIN [AiExecutionPayloads] p ON p.[ExecutionId] = e.[ExecutionId]
				WHERE e.[ReservedTokens] = 0 AND (e.[Status] = @Queued OR e.[Status] = @Running)
				""",
				new { Queued = (int)AiExecutionStatus.Queued, Running = (int)AiExecutionStatus.Running },
				transaction).ToArray();
			foreach (AiExecutionRow row in rows)
			{
				AiExecutionRequestModel request = Unprotect<AiExecutionRequestModel>(row.ProtectedRequest)
					?? throw new InvalidOperationException(
						"An active legacy AI execution has no request for its token reservation.");
				db.Execute(
					"UPDATE [AiExecutions] SET [ReservedTokens] = @Tokens WHERE [ExecutionId] = @ExecutionId",
					new { row.ExecutionId, Tokens = AiGovernanceAdmissionService.CalculateMetrics(request).EstimatedMaximumTokens },
					transaction);
			}
		}

		/// <summary>
		/// The request and the result share one expiry, PayloadExpiresUtc. DeleteExpiredAsync
		/// removes the whole payload row once ResultExpiresUtc has passed, which drops the request
		/// along with the result and error.
		/// </summary>
		private void InsertPayload(IDbConnection db, IDbTransaction transaction, Guid executionId, string requestJson, AiExecutionSubmission submission)
		{
			db.Execute(
				"""
				INSERT INTO [AiExecutionPayloads]
				(
					[ExecutionId], [ProtectedRequest], [RequestExpiresUtc], [ResultExpiresUtc]
				)
				VALUES
				(
					@ExecutionId, @ProtectedRequest, @RequestExpiresUtc, @ResultExpiresUtc
				)
				""",
				new
				{
					ExecutionId = executionId,
					ProtectedRequest = SqlCeNTextParameter.Create(payloadProtector.Protect(requestJson)),
					RequestExpiresUtc = submission.PayloadExpiresUtc,
					ResultExpiresUtc = submission.PayloadExpiresUtc
				},
				transaction);
		}

		private static string CreateScopeHash(AiExecutionSubmission submission)
		{
			return CreateScopeHash(submission.Request, submission.Context);
		}

		/// <summary>
		/// Joins caller kind, trimmed user reference, trimmed project reference, scenario and
		/// idempotency key with line feeds, treating null references as empty. For example, caller
		/// kind 1, user " u1 ", no project, scenario "s" and key "k" give "1\nu1\n\ns\nk". Reusing
		/// a key under a different user, project or scenario therefore produces a new scope and
		/// never a conflict.
		/// </summary>
		private static string CreateScopeHash(AiExecutionRequestModel request, AiRequestContext context)
		{
			const char separator = (char)10;
			string value = string.Join(separator,
				((int)context.CallerKind).ToString(CultureInfo.InvariantCulture),
				context.UserReference?.Trim() ?? string.Empty,
				context.ProjectReference?.Trim() ?? string.Empty,
				request.ScenarioId,
				request.IdempotencyKey);
			return Hash(value);
		}

		/// <summary>
		/// Produces 64 uppercase hex characters of the SHA-256 of the UTF-8 bytes. Both the scope
		/// hash and the request hash come from here, so the ordinal comparison in EnsureSameRequest
		/// stays consistent.
		/// </summary>
		private static string Hash(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));

		/// <summary>
		/// A Queued execution becomes Cancelled at once: its error is stored and its reservation is
		/// released. A Running execution is only flagged, and after that RenewLeaseAsync and
		/// MarkProviderCallStartedAsync return false for the worker, because both require
		/// CancellationRequestedUtc to be null. The method returns false for unknown ids and for
		/// executions that have already finished. A repeated request on a Running row overwrites
		/// the timestamp and still returns true.
		/// </summary>
		public Task<bool> RequestCancellationAsync(Guid executionId, DateTime requestedUtc, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (executionId == Guid.Empty || requestedUtc == default)
				throw new ArgumentException("Die Abbruchanforderung ist ungültig.");
			using var executionLock = AiExecutionDatabaseLock.Enter(connectionFactory, cancellationToken);
			using var db = connectionFactory.CreateConnection();
			db.Open();
			using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
			AiExecutionDatabaseLock.Acquire(db, transaction);
			int updated = db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [CancellationRequestedUtc] = @RequestedUtc, [Status] = @Cancelled,
					[CompletedUtc] = @RequestedUtc, [ErrorCode] = @CancelledError, [ReservedTokens] = 0
				WHERE [ExecutionId] = @ExecutionId AND [Status] = @Queued
				""",
				new { ExecutionId = executionId, RequestedUtc = requestedUtc, Queued = (int)AiExecutionStatus.Queued, Cancelled = (int)AiExecutionStatus.Cancelled, CancelledError = (int)AiErrorCode.Cancelled },
				transaction);
			if (updated == 1)
			{
				AiErrorModel error = new()
				{
					Code = AiErrorCode.Cancelled,
					Message = AiWebLocalization.ExecutionCancelled
				};
				// The cancellation error goes into the payload row so that Get returns it as
				// Error; if that row has already been deleted, this update affects nothing.
				db.Execute("UPDATE [AiExecutionPayloads] SET [ProtectedError] = @ProtectedError WHERE [ExecutionId] = @ExecutionId",
					new { ExecutionId = executionId, ProtectedError = SqlCeNTextParameter.Create(Protect(error)) }, transaction);
			}
			else
			{
				updated = db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [CancellationRequestedUtc] = @RequestedUtc
				WHERE [ExecutionId] = @ExecutionId AND [Status] = @Running
				""",
				new { ExecutionId = executionId, RequestedUtc = requestedUtc, Running = (int)AiExecutionStatus.Running },
				transaction);
			}
			// Runs whether or not either update matched a row.
			chatProjection.Synchronize(db, transaction, executionId);
			transaction.Commit();
			return Task.FromResult(updated == 1);
		}

		/// <summary>
		/// Expires overdue Queued and Running rows, removes expired payloads and idempotency rows,
		/// and returns only the number of payload rows deleted. Once an idempotency row is gone,
		/// the same key and scope can create a new execution.
		/// </summary>
		public Task<int> DeleteExpiredAsync(DateTime nowUtc, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (nowUtc == default)
				throw new ArgumentException("Der Bereinigungszeitpunkt ist ungültig.", nameof(nowUtc));
			using var executionLock = AiExecutionDatabaseLock.Enter(connectionFactory, cancellationToken);
			using var db = connectionFactory.CreateConnection();
			db.Open();
			using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
			AiExecutionDatabaseLock.Acquire(db, transaction);
			// Interrupted or queued work must not remain active forever after its
			// execution deadline. A concurrent worker may already have acquired the
			// lease; its next guarded status transition fails and discards its result.
			db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [Status] = @Expired, [CompletedUtc] = @NowUtc,
					[LeaseOwner] = NULL, [LeaseExpiresUtc] = NULL, [LastHeartbeatUtc] = NULL,
					[ReservedTokens] = CASE WHEN [ProviderCallStartedUtc] IS NULL THEN 0 ELSE [ReservedTokens] END
				WHERE [ExpiresUtc] <= @NowUtc AND ([Status] = @Queued OR [Status] = @Running)
				""",
				new { NowUtc = nowUtc, Expired = (int)AiExecutionStatus.Expired,
					Queued = (int)AiExecutionStatus.Queued, Running = (int)AiExecutionStatus.Running },
				transaction);
			// Runs after the expiry update in the same transaction and before any payload is
			// deleted.
			chatProjection.SynchronizePending(db, transaction);
			// Filters on ResultExpiresUtc only; because both expiries were written with the same
			// value, this also covers the request.
			int payloadDeletions = db.Execute(
				"DELETE FROM [AiExecutionPayloads] WHERE [ResultExpiresUtc] <= @NowUtc",
				new { NowUtc = nowUtc },
				transaction);
			db.Execute(
				"DELETE FROM [AiExecutionIdempotency] WHERE [ExpiresUtc] <= @NowUtc",
				new { NowUtc = nowUtc },
				transaction);
			transaction.Commit();
			return Task.FromResult(payloadDeletions);
		}

		/// <summary>
		/// Handles Running executions whose provider call started but whose lease is missing or has
		/// lapsed. TryClaimNextAsync never reclaims such rows, so this is the only path shown that
		/// ends them: each becomes OutcomeUnknown with a stored error. ReservedTokens is left
		/// unchanged because the provider may have consumed tokens. The method returns the number
		/// of ids selected.
		/// </summary>
		public Task<int> RecoverAbandonedProviderCallsAsync(DateTime nowUtc, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (nowUtc == default)
				throw new ArgumentException("Der Wiederherstellungszeitpunkt ist ungültig.", nameof(nowUtc));
			using var executionLock = AiExecutionDatabaseLock.Enter(connectionFactory, cancellationToken);
			using var db = connectionFactory.CreateConnection();
			db.Open();
			using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
			AiExecutionDatabaseLock.Acquire(db, transaction);
			Guid[] ids = db.Query<Guid>(
				"""
				SELECT [ExecutionId] FROM [AiExecutions]
				WHERE [Status] = @Running AND [ProviderCallStartedUtc] IS NOT NULL
				AND ([LeaseExpiresUtc] IS NULL OR [LeaseExpiresUtc] < @NowUtc)
				""",
				new { Running = (int)AiExecutionStatus.Running, NowUtc = nowUtc }, transaction)
				.ToArray();
			AiErrorModel error = new AiErrorModel
			{
				Code = AiErrorCode.OutcomeUnknown,
				Message = AiWebLocalization.ExecutionInterrupted
			};
			// One protected error value is written to every recovered row.
			string protectedError = Protect(error);
			foreach (Guid id in ids)
			{
				db.Execute(
					"""
					UPDATE [AiExecutions]
					SET [Status] = @OutcomeUnknown, [CompletedUtc] = @NowUtc, [ErrorCode] = @ErrorCode,
						[LeaseOwner] = NULL, [LeaseExpiresUtc] = NULL, [LastHeartbeatUtc] = NULL
					WHERE [ExecutionId] = @ExecutionId AND [Status] = @Running
					""",
					new
					{
						ExecutionId = id,
						Running = (int)AiExecutionStatus.Running,
						OutcomeUnknown = (int)AiExecutionStatus.OutcomeUnknown,
						ErrorCode = (int)AiErrorCode.OutcomeUnknown,
						NowUtc = nowUtc
					}, transaction);
				db.Execute("UPDATE [AiExecutionPayloads] SET [ProtectedError] = @ProtectedError WHERE [ExecutionId] = @ExecutionId",
					new { ExecutionId = id, ProtectedError = SqlCeNTextParameter.Create(protectedError) }, transaction);
				chatProjection.Synchronize(db, transaction, id);
			}
			transaction.Commit();
			return Task.FromResult(ids.Length);
		}

		public Task<AiStoredExecution?> GetAsync(Guid executionId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.FromResult(Get(executionId));
		}

		/// <summary>
		/// Returns null when the payload row is missing, for example after DeleteExpiredAsync, or
		/// when the stored request is blank.
		/// </summary>
		public Task<AiExecutionRequestModel?> GetRequestAsync(Guid executionId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			var protectedRequest = db.QuerySingleOrDefault<string?>(
				"SELECT [ProtectedRequest] FROM [AiExecutionPayloads] WHERE [ExecutionId] = @ExecutionId",
				new { ExecutionId = executionId });
			return Task.FromResult(Unprotect<AiExecutionRequestModel>(protectedRequest));
		}

		/// <summary>
		/// Used right after a write on the same call path, where the row is expected to exist; a
		/// missing row here is an invariant failure.
		/// </summary>
		private AiStoredExecution GetRequired(Guid executionId)
			=> Get(executionId) ?? throw new InvalidOperationException("Die gespeicherte KI-Ausführung wurde nicht gefunden.");

		/// <summary>
		/// Returns null for Guid.Empty without querying. The LEFT JOIN lets executions whose
		/// payload has expired still load, with Result and Error left null.
		/// </summary>
		private AiStoredExecution? Get(Guid executionId)
		{
			if (executionId == Guid.Empty)
				return null;
			using var db = connectionFactory.CreateConnection();
			var row = db.QuerySingleOrDefault<AiExecutionRow>(
				"""
				SELECT e.*, p.[ProtectedRequest], p.[ProtectedResult], p.[ProtectedError]
				FROM [AiExecutions] e
				LEFT JOIN [AiExecutionPayloads] p ON p.[ExecutionId] = e.[ExecutionId]
				WHERE e.[ExecutionId] = @ExecutionId
				""",
				new { ExecutionId = executionId });
			return row is null ? null : ToStoredExecution(row);
		}

		/// <summary>
		/// Casts the stored integer columns back to their enums and decrypts the result and error.
		/// A payload that cannot be unprotected makes this throw rather than return a partial
		/// execution.
		/// </summary>
		private AiStoredExecution ToStoredExecution(AiExecutionRow row)
			=> new()
			{
				ExecutionId = row.ExecutionId,
				ScenarioId = row.ScenarioId,
				ProfileId = row.ProfileId,
				ProviderKind = (AiProviderKind)row.ProviderKind,
				DataZone = (AiDataZone)row.DataZone,
				Status = (AiExecutionStatus)row.Status,
				CallerKind = (AiCallerKind)row.CallerKind,
				UserReference = row.UserReference,
				ProjectReference = row.ProjectReference,
				CorrelationId = row.CorrelationId,
				RequestHash = row.RequestHash,
				ConfigurationVersion = row.ConfigurationVersion,
				CreatedUtc = row.CreatedUtc,
				StartedUtc = row.StartedUtc,
				CompletedUtc = row.CompletedUtc,
				ExpiresUtc = row.ExpiresUtc,
				CancellationRequestedUtc = row.CancellationRequestedUtc,
				ProviderCallStartedUtc = row.ProviderCallStartedUtc,
				AttemptCount = row.AttemptCount,
				Result = Unprotect<AiExecutionResultModel>(row.ProtectedResult),
				Error = Unprotect<AiErrorModel>(row.ProtectedError)
			};

		/// <summary>
		/// Null or whitespace input gives null. Otherwise the text is unprotected and then
		/// deserialized, and IDataProtector.Unprotect throws a CryptographicException when the data
		/// cannot be unprotected.
		/// </summary>
		private T? Unprotect<T>(string? protectedJson)
			where T : class
			=> string.IsNullOrWhiteSpace(protectedJson)
				? null
				: AiContractJson.Deserialize<T>(payloadProtector.Unprotect(protectedJson));

		private static AiIdempotencyRow? FindByScopeHash(IDbConnection db, IDbTransaction transaction, string scopeHash)
			=> db.QuerySingleOrDefault<AiIdempotencyRow>("SELECT * FROM [AiExecutionIdempotency] WHERE [ScopeHash] = @ScopeHash",
				new { ScopeHash = scopeHash }, transaction);

		/// <summary>
		/// The comparison is ordinal, so only an identical hash string counts as the same request.
		/// </summary>
		private static void EnsureSameRequest(AiIdempotencyRow existing, string requestHash)
		{
			if (!string.Equals(existing.RequestHash, requestHash, StringComparison.Ordinal))
				throw new AiIdempotencyConflictException("Der Idempotency-Key wurde bereits für eine andere KI-Anfrage verwendet.");
		}

		/// <summary>
		/// A null CorrelationId passes the length check, because a null length never compares
		/// greater than 200. Both expiries must lie strictly after CreatedUtc, and CreatedUtc must
		/// be set.
		/// </summary>
		private static void ValidateSubmission(AiExecutionSubmission submission)
		{
			ArgumentNullException.ThrowIfNull(submission);
			ArgumentNullException.ThrowIfNull(submission.Request);
			ArgumentNullException.ThrowIfNull(submission.Context);
			ArgumentNullException.ThrowIfNull(submission.Profile);
			if (submission.Request.CorrelationId?.Length > 200)
				throw new ArgumentOutOfRangeException(nameof(submission.Request.CorrelationId));
			if (submission.ConfigurationVersion == Guid.Empty || submission.CreatedUtc == default
				|| submission.ExpiresUtc <= submission.CreatedUtc || submission.PayloadExpiresUtc <= submission.CreatedUtc
				|| string.IsNullOrWhiteSpace(submission.ConfigurationSnapshotJson))
				throw new ArgumentException("Die persistierbare KI-Ausführung ist unvollständig.", nameof(submission));
		}

		/// <summary>
		/// Writes one usage row per successful finish. When the result has no Cost, the cost
		/// columns are stored as null.
		/// </summary>
		private static void InsertUsage(IDbConnection db, IDbTransaction transaction, Guid executionId, AiExecutionResultModel result, DateTime recordedUtc)
		{
			db.Execute(
				"""
				INSERT INTO [AiExecutionUsage]
				(
					[ExecutionId], [InputTokens], [OutputTokens], [TotalTokens], [ReasoningTokens],
					[CacheReadTokens], [CacheWriteTokens], [CostAmount], [CostCurrency], [CostSource], [RecordedUtc]
				)
				VALUES
				(
					@ExecutionId, @InputTokens, @OutputTokens, @TotalTokens, @ReasoningTokens,
					@CacheReadTokens, @CacheWriteTokens, @CostAmount, @CostCurrency, @CostSource, @RecordedUtc
				)
				""",
				new
				{
					ExecutionId = executionId,
					result.Usage.InputTokens,
					result.Usage.OutputTokens,
					result.Usage.TotalTokens,
					result.Usage.ReasoningTokens,
					result.Usage.CacheReadTokens,
					result.Usage.CacheWriteTokens,
					CostAmount = result.Cost?.Amount,
					CostCurrency = result.Cost?.Currency,
					CostSource = (int?)result.Cost?.Source,
					RecordedUtc = recordedUtc
				},
				transaction);
		}

		/// <summary>
		/// A row can be claimed if it is Queued, or if it is Running with no provider call yet and
		/// a missing or lapsed lease; in both cases it must also be uncancelled and unexpired. The
		/// oldest CreatedUtc is claimed first, with ExecutionId breaking ties. The method returns
		/// null when no row qualifies or when another worker won the row first.
		/// </summary>
		public Task<AiExecutionClaim?> TryClaimNextAsync(string workerId, DateTime nowUtc, TimeSpan leaseDuration, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			ValidateLease(workerId, nowUtc, leaseDuration);
			// The same expiry is written to the row and returned in the claim, so the worker knows
			// exactly when it must renew. For example, a nowUtc of 10:00:00 with a 30-second lease
			// gives 10:00:30.
			DateTime leaseExpiresUtc = nowUtc.Add(leaseDuration);
			using var db = connectionFactory.CreateConnection();
			db.Open();
			using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
			var candidate = db.QuerySingleOrDefault<AiClaimCandidate>(
				"""
				SELECT [ExecutionId], [StartedUtc]
				FROM [AiExecutions]
				WHERE
				(
					[Status] = @Queued OR
					([Status] = @Running AND [ProviderCallStartedUtc] IS NULL AND
						([LeaseExpiresUtc] IS NULL OR [LeaseExpiresUtc] < @NowUtc))
				)
				AND [CancellationRequestedUtc] IS NULL
				AND [ExpiresUtc] > @NowUtc
				ORDER BY [CreatedUtc], [ExecutionId] LIMIT 1
				""",
				new { Queued = (int)AiExecutionStatus.Queued, Running = (int)AiExecutionStatus.Running, NowUtc = nowUtc }, transaction);
			if (candidate is null)
			{
				transaction.Commit();
				return Task.FromResult<AiExecutionClaim?>(null);
			}
			// The guarded UPDATE is the actual lease arbiter. Every executing row
			// stays visible while its provider call runs, and the pre-provider guard
			// prevents a stale worker from calling the provider after lease loss.
			int updated = db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [Status] = @Running,
					[StartedUtc] = @StartedUtc,
					[LeaseOwner] = @WorkerId,
					[LeaseExpiresUtc] = @LeaseExpiresUtc,
					[LastHeartbeatUtc] = @NowUtc,
					[AttemptCount] = [AttemptCount] + 1
				WHERE [ExecutionId] = @ExecutionId
				AND
				(
					[Status] = @Queued OR
					([Status] = @Running AND [ProviderCallStartedUtc] IS NULL AND
						([LeaseExpiresUtc] IS NULL OR [LeaseExpiresUtc] < @NowUtc))
				)
				AND [CancellationRequestedUtc] IS NULL
				AND [ExpiresUtc] > @NowUtc
				""",
				new
				{
					candidate.ExecutionId,
					Queued = (int)AiExecutionStatus.Queued,
					Running = (int)AiExecutionStatus.Running,
					WorkerId = workerId,
					NowUtc = nowUtc,
					StartedUtc = candidate.StartedUtc ?? nowUtc,
					LeaseExpiresUtc = leaseExpiresUtc
				}, transaction);
			// The guard no longer matched, meaning another worker or a cancellation got there
			// first. Rolling back undoes nothing else, because nothing else was written.
			if (updated != 1)
			{
				transaction.Rollback();
				return Task.FromResult<AiExecutionClaim?>(null);
			}
			// Reads the row through the same transaction so the claim reflects the lease just
			// written. This read requires a payload row.
			var row = ReadClaimRow(db, transaction, candidate.ExecutionId);
			transaction.Commit();
			// StartedUtc keeps the time of the first claim when a row is reclaimed, while
			// AttemptCount has already been incremented for this attempt.
			return Task.FromResult<AiExecutionClaim?>(new AiExecutionClaim
			{
				Execution = ToStoredExecution(row),
				Request = Unprotect<AiExecutionRequestModel>(row.ProtectedRequest)
					?? throw new InvalidOperationException("Der geschützte KI-Request fehlt."),
				ConfigurationSnapshotJson = row.ConfigurationSnapshotJson,
				WorkerId = workerId,
				LeaseExpiresUtc = leaseExpiresUtc
			});
		}

		/// <summary>
		/// Extends the lease to nowUtc plus leaseDuration only while the row is Running, owned by
		/// this worker and not flagged for cancellation. A false result tells the worker it has
		/// lost the lease or must stop.
		/// </summary>
		public Task<bool> RenewLeaseAsync(Guid executionId, string workerId, DateTime nowUtc, TimeSpan leaseDuration, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			ValidateLease(workerId, nowUtc, leaseDuration);
			using var db = connectionFactory.CreateConnection();
			int updated = db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [LeaseExpiresUtc] = @LeaseExpiresUtc, [LastHeartbeatUtc] = @NowUtc
				WHERE [ExecutionId] = @ExecutionId AND [Status] = @Running
				AND [LeaseOwner] = @WorkerId AND [CancellationRequestedUtc] IS NULL
				""",
				new
				{
					ExecutionId = executionId,
					WorkerId = workerId,
					Running = (int)AiExecutionStatus.Running,
					NowUtc = nowUtc,
					LeaseExpiresUtc = nowUtc.Add(leaseDuration)
				});
			return Task.FromResult(updated == 1);
		}

		/// <summary>
		/// Succeeds once per execution, for the worker that owns the lease and only before
		/// cancellation is requested. After it is set, the row can no longer be reclaimed, and its
		/// only ways out are a finish by this worker, expiry, or recovery as OutcomeUnknown.
		/// </summary>
		public Task<bool> MarkProviderCallStartedAsync(Guid executionId, string workerId, DateTime startedUtc, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			int updated = db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [ProviderCallStartedUtc] = @StartedUtc
				WHERE [ExecutionId] = @ExecutionId AND [Status] = @Running
				AND [LeaseOwner] = @WorkerId AND [ProviderCallStartedUtc] IS NULL
				AND [CancellationRequestedUtc] IS NULL
				""",
				new { ExecutionId = executionId, WorkerId = workerId, StartedUtc = startedUtc, Running = (int)AiExecutionStatus.Running });
			return Task.FromResult(updated == 1);
		}

		public Task<bool> CompleteAsync(Guid executionId, string workerId, AiExecutionResultModel result, DateTime completedUtc, CancellationToken cancellationToken)
			=> FinishAsync(executionId, workerId, AiExecutionStatus.Succeeded, result, null, completedUtc, cancellationToken);

		/// <summary>
		/// Only the OutcomeUnknown error code maps to the OutcomeUnknown status; every other code
		/// records Failed.
		/// </summary>
		public Task<bool> FailAsync(Guid executionId, string workerId, AiErrorModel error, DateTime completedUtc, CancellationToken cancellationToken)
			=> FinishAsync(executionId, workerId,
				error.Code == AiErrorCode.OutcomeUnknown ? AiExecutionStatus.OutcomeUnknown : AiExecutionStatus.Failed,
				null, error, completedUtc, cancellationToken);

		public Task<bool> MarkCancelledAsync(Guid executionId, string workerId, DateTime completedUtc, CancellationToken cancellationToken)
			=> FinishAsync(executionId, workerId, AiExecutionStatus.Cancelled, null,
				new() { Code = AiErrorCode.Cancelled, Message = AiWebLocalization.ExecutionCancelled }, completedUtc, cancellationToken);

		/// <summary>
		/// Shared end of a lease. The status update succeeds only while the row is Running and
		/// owned by workerId. On success, the result and error are written to the payload, usage is
		/// recorded for results, and the chat projection is refreshed. The method returns false
		/// otherwise, though the transaction still commits.
		/// </summary>
		private Task<bool> FinishAsync(Guid executionId, string workerId, AiExecutionStatus status, AiExecutionResultModel? result, AiErrorModel? error, DateTime completedUtc, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (executionId == Guid.Empty || string.IsNullOrWhiteSpace(workerId) || completedUtc == default)
				throw new ArgumentException("Der Abschluss der KI-Ausführung ist unvollständig.");
			using var executionLock = AiExecutionDatabaseLock.Enter(connectionFactory, cancellationToken);
			using var db = connectionFactory.CreateConnection();
			db.Open();
			using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
			AiExecutionDatabaseLock.Acquire(db, transaction);
			// Usage counts as known when TotalTokens is present, or when both InputTokens and
			// OutputTokens are present, but never for an OutcomeUnknown error.
			bool usageKnown = error?.Code == AiErrorCode.OutcomeUnknown
				? false
				: result?.Usage.TotalTokens.HasValue == true
					|| (result?.Usage.InputTokens.HasValue == true && result?.Usage.OutputTokens.HasValue == true);
			// Prefers TotalTokens and otherwise adds input and output, treating a missing value as
			// 0. For example, with only InputTokens 700 this gives 700, and a 4000-token
			// reservation is reduced to 3300. With TotalTokens 1500, usage is known and the
			// reservation is cleared to 0. If the provider never started, the reservation becomes
			// 0.
			long reportedUsage = result?.Usage.TotalTokens ?? (result?.Usage.InputTokens ?? 0) + (result?.Usage.OutputTokens ?? 0);
			int updated = db.Execute(
				"""
				UPDATE [AiExecutions]
				SET [Status] = @Status, [CompletedUtc] = @CompletedUtc, [ErrorCode] = @ErrorCode,
					[LeaseOwner] = NULL, [LeaseExpiresUtc] = NULL, [LastHeartbeatUtc] = NULL,
					[ReservedTokens] = CASE WHEN @UsageKnown = 1 OR [ProviderCallStartedUtc] IS NULL THEN 0
						WHEN [ReservedTokens] > @ReportedTokens THEN [ReservedTokens] - @ReportedTokens ELSE 0 END
				WHERE [ExecutionId] = @ExecutionId AND [Status] = @Running AND [LeaseOwner] = @WorkerId
				""",
				new
				{
					ExecutionId = executionId,
					WorkerId = workerId,
					Running = (int)AiExecutionStatus.Running,
					Status = (int)status,
					CompletedUtc = completedUtc,
					ErrorCode = (int?)error?.Code,
					UsageKnown = usageKnown,
					ReportedTokens = reportedUsage
				},
				transaction);
			if (updated == 1)
			{
				// Protect returns null for a missing value, so this update also clears whichever
				// of result or error does not apply.
				db.Execute(
				"""
				UPDATE [AiExecutionPayloads]
				SET [ProtectedResult] = @ProtectedResult, [ProtectedError] = @ProtectedError
				WHERE [ExecutionId] = @ExecutionId
				""",
				new
				{
					ExecutionId = executionId,
					ProtectedResult = SqlCeNTextParameter.Create(Protect(result)),
					ProtectedError = SqlCeNTextParameter.Create(Protect(error))
				}, transaction);
				if (result is not null)
					InsertUsage(db, transaction, executionId, result, completedUtc);
				chatProjection.Synchronize(db, transaction, executionId);
			}
			transaction.Commit();
			return Task.FromResult(updated == 1);
		}

		private string? Protect<T>(T? value)
			where T : class
			=> value is null ? null : payloadProtector.Protect(AiContractJson.Serialize(value));

		/// <summary>
		/// Uses QuerySingle over an inner join, so it throws if the execution has no payload row.
		/// </summary>
		private static AiExecutionRow ReadClaimRow(IDbConnection db, IDbTransaction transaction, Guid executionId)
			=> db.QuerySingle<AiExecutionRow>(
				"""
				SELECT e.*, p.[ProtectedRequest], p.[ProtectedResult], p.[ProtectedError]
				FROM [AiExecutions] e
				INNER JOIN [AiExecutionPayloads] p ON p.[ExecutionId] = e.[ExecutionId]
				WHERE e.[ExecutionId] = @ExecutionId
				""",
				new { ExecutionId = executionId }, transaction);

		/// <summary>
		/// Requires a non-blank worker id of at most 200 characters, a set nowUtc, and a lease
		/// between 5 seconds and 1 hour inclusive.
		/// </summary>
		private static void ValidateLease(string workerId, DateTime nowUtc, TimeSpan leaseDuration)
		{
			if (string.IsNullOrWhiteSpace(workerId) || workerId.Length > 200
				|| nowUtc == default || leaseDuration < TimeSpan.FromSeconds(5) || leaseDuration > TimeSpan.FromHours(1))
				throw new ArgumentException("Die KI-Worker-Lease ist ungültig.");
		}
	}
}
